/*
 * Checks retail profiles both through the RetailProfile store and through the Retail settings page
 * run on the GUI thread. A private subclass of StoreSettingsPage exposes the page's inherited
 * grid-width spin, info combo and Remove button. The tests set these and call SaveSettings as the
 * page would. Each value is then read back through a fresh RetailProfile, so it comes from what
 * was saved, not from the page.
 */
using System.Collections.Generic;
using AccessRestrictions;
using Gtk;
using ValtaTro.Tests.Presentation;
using Xunit;

namespace ValtaTro.Tests.Sales
{
	/// <summary>013's retail profiles: one created is listed and loads, flags saved in the active one load again.</summary>
	public class RetailProfileTests : DatabaseTest
	{
		/// <summary>Tools > Settings' Retail page as its grid size and Remove reach it.</summary>
		private class RetailSettings : StoreSettingsPage
		{
			public SpinButton GridWidth => spbItemsGridWidth;

			public void Remove () => btnRemove.Click ();

			public ComboBoxText InfoOnItemButton => cmbInfoToShowOnItemButton;
		}

		[Fact]
		public void ProfileSavedInTheSettingsIsReadBackAndOneRemovedLeavesAnExistingOneActive ()
		{
			RetailProfile profiles = new RetailProfile ();
			profiles.CreateProfile ("Bar counter");
			profiles.CreateProfile ("Shop");
			ActiveProfile active = ActiveProfile.Default;
			// Bar counter is made the active profile, so the page's SaveSettings and Remove act on
			// it.
			active.DBProfileName = "Bar counter";
			active.CommitChanges ();

			RetailSettings page = Gui.Get (() => new RetailSettings ());
			Gui.Run (() => {
				page.GridWidth.Value = 5;
				page.SaveSettings ();
			});
			Assert.Equal (5, new RetailProfile ().LoadProfile ("Bar counter").ItemsGridWidth);

			// Removing the active Bar counter leaves only Shop, which becomes active.
			Gui.Run (page.Remove);
			Assert.Equal (new [] { "Shop" }, profiles.GetProfileNames ());
			Assert.Equal ("Shop", ActiveProfile.Default.DBProfileName);
		}

		[Fact]
		public void ProfileCreatedIsListedAndItsSavedFlagsLoadAgain ()
		{
			RetailProfile profiles = new RetailProfile ();
			profiles.CreateProfile ("Bar counter");
			Assert.Contains ("Bar counter", profiles.GetProfileNames ());
			Assert.Equal ("Bar counter", new RetailProfile ().LoadProfile ("Bar counter").Name);

			RetailProfile current = new RetailProfile ();
			current.LoadCurrentProfile ();
			// The arguments are positional. This test checks only the hidden group 3, the grid
			// width 4 and the AutoLogout and CheckAvailability flags.
			current.SaveProfile (new List<long> { 3 }, new KeyValuePair<long, string> (1, "Shop"), new KeyValuePair<long, string> (1, "Customers"),
				new KeyValuePair<long, string> (1, "Customers"), 4, 6, 0, 1, true, false, true, false, true, false, false, false);

			RetailProfile loaded = new RetailProfile ().LoadCurrentProfile ();
			Assert.True (loaded.AutoLogout);
			Assert.True (loaded.CheckAvailability);
			Assert.Equal (4, loaded.ItemsGridWidth);
			Assert.Equal (new List<long> { 3 }, loaded.ItemsGroupsToHide);
		}

		[Fact]
		public void InfoChosenForTheItemButtonIsShownAgainWhenTheSettingsReopen ()
		{
			RetailSettings page = Gui.Get (() => new RetailSettings ());
			// The second entry, Prices
			Gui.Run (() => {
				// Index 1 is saved as 1, and a newly built page shows the same index again.
				page.InfoOnItemButton.Active = 1;
				page.SaveSettings ();
			});
			Assert.Equal (1, new RetailProfile ().LoadCurrentProfile ().InfoToShowOnItemButton);
			Assert.Equal (1, Gui.Get (() => new RetailSettings ().InfoOnItemButton.Active));
		}
	}
}
