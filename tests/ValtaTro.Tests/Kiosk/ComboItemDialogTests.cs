/*
 * Builds a one-group combo, registers it in the combo cache, and opens the kiosk's combo dialog on
 * the menu item. It then toggles the option chips to check the group's one-to-two limit and the
 * price quoted for the final selection. The chips are found by widget name, so their order follows
 * the options' order: Fries, Salad, Onion rings.
 */
using System.Linq;
using Gtk;
using Kiosk;
using ValtaTro.Tests.Presentation;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Combo;
using Xunit;

namespace ValtaTro.Tests.KioskScreens
{
	/// <summary>The kiosk's combo dialog over a combo of one group of sides (one or two of three).</summary>
	public class ComboItemDialogTests : DatabaseTest
	{
		[Fact]
		public void ComboDialogRefusesBreakingTheGroupRuleAndPricesTheExtras ()
		{
			Item menu = new Item { Name = "Burger menu", PriceOut = 8 }.CommitChanges ();
			ComboGroup sides = new ComboGroup { Name = "Sides", MinSelect = 1, MaxSelect = 2 };
			foreach (string name in new [] { "Fries", "Salad", "Onion rings" })
				sides.Options.Add (new ComboOption { Id = sides.Options.Count + 1, ItemId = new Item { Name = name, PriceOut = 2 }.CommitChanges ().Id, Extra = name == "Onion rings" ? 1.5 : 0 });
			var combo = new ComboDefinition { ItemId = menu.Id };
			combo.Groups.Add (sides);
			ComboDefinition.Cache.Set (combo);

			Gui.Run (() => {
				var dialog = new ComboItemDialog (menu, 8, new ScreenLayout (new KioskConfig ()), false);
				ToggleButton [] chips = Gui.Descendants (dialog.Window).OfType<ToggleButton> ().Where (b => b.Name == "ComboOption").ToArray ();
				Assert.Equal (3, chips.Length);
				// With nothing picked the group's minimum of one is unmet, so the button stays
				// insensitive.
				Assert.False (dialog.Window.OptionsButton.Sensitive);

				chips [0].Active = true;
				chips [2].Active = true;
				Assert.True (dialog.Window.OptionsButton.Sensitive);
				chips [1].Active = true;
				// A third pick would pass MaxSelect 2, so the dialog turns the chip back off.
				Assert.False (chips [1].Active);
				// Fries and Onion rings are picked: 8 + 0 + 1.5 extra = 9.5.
				Assert.Equal (9.5, ComboService.Quote (combo, dialog.Selection, PriceGroup.Public).UnitTotal);
				dialog.Window.Destroy ();
			});
		}
	}
}
