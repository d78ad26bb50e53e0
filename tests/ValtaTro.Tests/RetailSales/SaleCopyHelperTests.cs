/*
 * Drives the refund of a committed sale and the recent-sales picker. The return is built through
 * the private CreateReturn by reflection and then committed. LoadQuantities reads back how much of
 * each item has already been returned. The lines dialog and the picker run on the GUI thread
 * through Gui.Run. Each GUI step reads a private window field and queues a click for when the loop
 * is idle. It also sets a five-second timeout that kills the window, so a modal run that never
 * gets answered still ends.
 */
using System.Collections.Generic;
using System.Reflection;
using Retail.Sales;
using ValtaTro.Tests.Presentation;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Xunit;

namespace ValtaTro.Tests.RetailSales
{
	/// <summary>019's return of a recent sale: the picker of recent sales, the return built and saved, and what of the sale is still returnable after it.</summary>
	public class SaleCopyHelperTests : DatabaseTest
	{
		[Fact]
		public void ASavedReturnLeavesOnlyTheRestReturnable ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			Item bread = new Item { Code = "B", Name = "Bread", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
			Sale sale = new Sale { LocationId = 1, PartnerId = 1 };
			SaleDetail line = sale.AddNewDetail ();
			line.SetItem (bread);
			line.Quantity = 3;
			sale.Commit ();
			// Before any return nothing has been returned, so the map is empty.
			Assert.Empty (SaleCopyHelper.LoadQuantities (sale));

			// The return as the refund button builds it once the user picked 1 of the 3 in the lines dialog.
			MethodInfo create = typeof (SaleCopyHelper).GetMethod ("CreateReturn", BindingFlags.NonPublic | BindingFlags.Static);
			var picked = new List<KeyValuePair<SaleDetail, double>> { new (sale.Details [0], 1) };
			SaleReturn ret = (SaleReturn) create.Invoke (null, new object [] { new Sale { LocationId = 1 }, sale, picked, PriceGroup.Retail });
			ret.Commit ();

			// LoadQuantities is keyed by item id. The committed return has taken 1 bread.
			Assert.Equal (1, SaleCopyHelper.LoadQuantities (sale) [bread.Id]);

			// The lines dialog of the next return offers only the 2 still returnable, and OK takes them.
			List<KeyValuePair<SaleDetail, double>> rest = null;
			Gui.Run (() => {
				SaleLinesDialog dialog = new SaleLinesDialog (sale, SaleCopyHelper.LoadQuantities (sale));
				AxisWindow window = (AxisWindow) typeof (SaleLinesDialog).GetField ("window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (dialog);
				// The timeout is a guard: if the dialog is still open after 5 s it is closed. The
				// guard is removed once GetSelectedLines returns.
				uint timeout = GLib.Timeout.Add (5000, () => { window.KillWindow (false); return false; });
				// The idle callback runs once the dialog's loop is going and clicks the options
				// button to take the offered lines.
				GLib.Idle.Add (() => { window.OptionsButton.Click (); return false; });
				rest = dialog.GetSelectedLines ();
				GLib.Timeout.Remove (timeout);
			});
			// Of the 3 sold, 1 was returned, so one line with 2 is offered.
			Assert.Equal (2, Assert.Single (rest).Value);
		}

		[Fact]
		public void TheRecentSalesPickerListsTheSaleOfTheShopAndATapPicksIt ()
		{
			Assert.True (BusinessDomain.LoginUser (BusinessDomain.DefaultAdminName, string.Empty));
			Item bread = new Item { Code = "B", Name = "Bread", PriceIn = 1, PriceOut = 2 }.CommitChanges ();
			Sale sale = new Sale { LocationId = 1, PartnerId = 1, Date = BusinessDomain.Today };
			SaleDetail line = sale.AddNewDetail ();
			line.SetItem (bread);
			line.Quantity = 1;
			sale.Commit ();
			// The shell's retail profile is set to location 1, the location the sale was committed
			// at.
			App.ItemImages.ShellState.RetailProfile = new AccessRestrictions.RetailProfile { DiscountFromLocation = new (1, "Shop") };

			Sale picked = null;
			Gui.Run (() => {
				RecentSalesChooser chooser = new RecentSalesChooser ();
				// parentWindow is a private field declared on the ElementPicker base, so it is
				// read through that type.
				AxisWindow window = (AxisWindow) typeof (App.ItemImages.ElementPicker<Sale>).GetField ("parentWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (chooser);
				uint timeout = GLib.Timeout.Add (5000, () => { window.KillWindow (false); return false; });
				GLib.Idle.Add (() => {
					// Picks the button whose CustomData is the committed sale. If the sale is not
					// listed, First throws and the test fails.
					System.Linq.Enumerable.First (System.Linq.Enumerable.OfType<AxisButton> (Gui.Descendants (window)), b => (b.CustomData as Sale)?.Id == sale.Id).Click (true);
					return false;
				});
				picked = chooser.ChooseElement ();
				GLib.Timeout.Remove (timeout);
			});
			Assert.Equal (sale.Id, picked.Id);
		}
	}
}
