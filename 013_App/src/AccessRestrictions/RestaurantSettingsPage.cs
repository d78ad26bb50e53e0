/*
 * Provides a settings page for restaurant profiles, where the user can pick, create, remove and
 * edit profiles. The constructor reads the profile names, resetting to defaults if there are none,
 * and loads the current profile. Build then loads the layout, fills the combo boxes, wires the
 * handlers and copies the profile into the widgets through UpdateWidget. The group, location and
 * partner dialogs write their choices into restaurantProfile at once. The remaining widget values
 * are copied back only in SaveSettings, which commits the profile under its name and records the
 * selected profile name in RestaurantConfig. Switching profiles in the combo replaces
 * restaurantProfile and refreshes the widgets, which discards any unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;
using Gtk;
using Warehouse.Presentation;
using ValtaTro.Addins;
using App.ItemImages;
using App.Resources;

namespace AccessRestrictions
{
	/// <summary>
	/// Registers the page under this extension path, where the settings host looks for its pages.
	/// </summary>
	[Extension ("/Warehouse/Presentation/Settings")]
	public class RestaurantSettingsPage : SettingsPage
	{	
		/// <summary>
		/// Shared state for all handlers: the dialog handlers change it directly, and loading
		/// another profile replaces it.
		/// </summary>
		RestaurantProfile restaurantProfile;
		/// <summary>
		/// Profile names as last read. Its length is also the position where the extra create-new
		/// entry is inserted, after the real names.
		/// </summary>
		string[] profilesList;
		/// <summary>
		/// The caption is picked once, when the page is constructed, from DataHelper.SpaSaloonMode.
		/// </summary>
		protected Widget Label = new Label(DataHelper.SpaSaloonMode ? Translator.GetString ("Quick service mode") : Translator.GetString ("Cafe/Restaurant mode"));
		/// <summary>
		/// One chooser dialog is created here and reused. The button shows it and the response
		/// handler hides it; it is never disposed.
		/// </summary>
		ChooseEditLocation locations;
		/// <summary>
		/// Built in code inside Build rather than taken from the layout, so Build must run before
		/// SaveSettings reads it.
		/// </summary>
		CheckButton chbTouchKeyboard;

		#region Builder Widgets
		[Builder.Object] protected ScrolledWindow scrolledwindow;
		[Builder.Object] protected Box vboxParent;
		[Builder.Object] protected Label lblSettingsProfile;
		[Builder.Object] protected ComboBoxText cmbProfiles;
		[Builder.Object] protected Button btnRemove;
		[Builder.Object] protected Label lblLocationsStatusRefresh;
		[Builder.Object] protected Label lblDeleteReservations;
		[Builder.Object] protected Label lblMinutesBefore;
		[Builder.Object] protected Label lblMinutesAfter;
		[Builder.Object] protected Label lblItemsGroupsToShow;
		[Builder.Object] protected Label lblLocationsGroupToShow;
		[Builder.Object] protected Label lblDiscountFormLocation;
		[Builder.Object] protected Label lblPartnersGroupToShow;
		[Builder.Object] protected Label lblItemsGridDimensions;
		[Builder.Object] protected Label lblInfoToShowOnItemButton;		
		[Builder.Object] protected ComboBoxText cmbStatusRefresh;
		[Builder.Object] protected ComboBoxText cmbDeleteReserv;
		[Builder.Object] protected ComboBoxText cmbMinutesBefore;
		[Builder.Object] protected ComboBoxText cmbMinutesAfter;
		[Builder.Object] protected Button btnItemsGroupsToShow;
		[Builder.Object] protected Label lblItemsGroupsShowed;
		[Builder.Object] protected Button btnLocationsGroupToShow;
		[Builder.Object] protected Label lblLocationsGroupShowed;
		[Builder.Object] protected Button btnDiscountFromLocation;
		[Builder.Object] protected Label lblDiscountLocation;
		[Builder.Object] protected Button btnPartnersGroupToShow;
		[Builder.Object] protected Label lblPartnersGroupShowed;
		[Builder.Object] protected SpinButton spbItemsGridWidth;
		[Builder.Object] protected SpinButton spbItemsGridHeight;
		[Builder.Object] protected ComboBoxText cmbInfoToShowOnItemButton;
		[Builder.Object] protected CheckButton chbAutoLogout;
		[Builder.Object] protected CheckButton chbCombineOperDetOrdering;
		[Builder.Object] protected CheckButton chbCombineOperDetFinish;
		[Builder.Object] protected CheckButton chbCheckAvailability;
		[Builder.Object] protected CheckButton chbPrintPartialReceipts;
		[Builder.Object] protected CheckButton chbPrintOnlyNewItems;
		[Builder.Object] protected CheckButton chbAskBeforeSaving;
		[Builder.Object] protected CheckButton chbAskBeforePrinting;
		[Builder.Object] protected CheckButton chbPrintBillBeforePayment;
		[Builder.Object] protected CheckButton chbAutoSelectFirstTable;
		#endregion
		
		/// <summary>
		/// The order matters: names are read with the first instance, then that instance is
		/// replaced by the loaded current profile, and Build comes last because it reads both
		/// fields.
		/// </summary>
		public RestaurantSettingsPage ()
		{
			restaurantProfile = new RestaurantProfile ();
			locations = new ChooseEditLocation (true, -1);
			profilesList = restaurantProfile.GetProfileNames();
			
			// Make sure we have always at last one entry!
			if (profilesList.Length == 0)
			{
				// profilesList still holds the empty array, so the names must be read again after
				// the reset.
				restaurantProfile.ResetToDefaults();
				profilesList = restaurantProfile.GetProfileNames();
			}
			
			// LoadCurrentProfile returns the profile to edit; it replaces the instance used only
			// to query names.
			restaurantProfile = restaurantProfile.LoadCurrentProfile();
			
			this.Build();
		}

		public override Widget PageLabel {
			get {
				return Label;
			}
		}
		
		
		/// <summary>
		/// Fixed priority value reported to the settings host.
		/// </summary>
		public override int Priority {
			get {
				return 0;
			}
		}

		
		/// <summary>
		/// Writes every widget value into restaurantProfile, commits it, and then stores the
		/// combo's selection as the user's profile. It returns true on every path.
		/// </summary>
		public override bool SaveSettings ()
		{
            // The touch keyboard is a global addin setting, not a profile value, and
            // AxisKeyboard.Enabled applies it at once.
            PosConfigAddin.Addin.TouchKeyboard = chbTouchKeyboard.Active;
            AxisKeyboard.Enabled = chbTouchKeyboard.Active;
            
			// Combo values are stored as positions in the lists filled by PopulateComboBoxes. For
			// example, position 2 of cmbStatusRefresh is "00:01:00", so reordering those lists
			// changes what saved values mean. Active is -1 when nothing is selected.
			restaurantProfile.LocationsStatusRefresh = cmbStatusRefresh.Active;
			restaurantProfile.DeleteReservationsAfterOrder = cmbDeleteReserv.Active;
			restaurantProfile.MinutesBeforeReservation = cmbMinutesBefore.Active;
			restaurantProfile.MinutesAfterReservation = cmbMinutesAfter.Active;	
			restaurantProfile.ItemsGridWidth = spbItemsGridWidth.ValueAsInt;
			restaurantProfile.ItemsGridHeight = spbItemsGridHeight.ValueAsInt;
			restaurantProfile.InfoToShowOnItemButton = cmbInfoToShowOnItemButton.Active;
			restaurantProfile.AutoLogout = chbAutoLogout.Active;
			restaurantProfile.CombineOperationDetailsWhileOrdering = chbCombineOperDetOrdering.Active;
			restaurantProfile.CombineOperationDetailsOnFinish = chbCombineOperDetFinish.Active;
			restaurantProfile.CheckAvailability = chbCheckAvailability.Active;
			restaurantProfile.PrintPartialCustomerReceipts = chbPrintPartialReceipts.Active;
			restaurantProfile.PrintOnlyNewItems = chbPrintOnlyNewItems.Active;
			restaurantProfile.AskBeforeSaving = chbAskBeforeSaving.Active;
			restaurantProfile.AskBeforePrinting = chbAskBeforePrinting.Active;
			restaurantProfile.PrintBillBeforePayment = chbPrintBillBeforePayment.Active;
			restaurantProfile.AutoSelectDefaulTable = chbAutoSelectFirstTable.Active;
			// The profile is committed as a table named after the profile, so each profile keeps
			// separate values.
			CustomConfig.CommitChanges (new [] { restaurantProfile, null, null }, configName: StringTable.GetString413 (), tableName: restaurantProfile.Name);
			
			// Save selected profile for current user
			RestaurantConfig config = RestaurantConfig.DefaultName;
			// Whatever name the combo shows becomes the user's profile, even if it differs from
			// the profile just saved.
			config.DBProfileName = cmbProfiles.GetSelectedText ();
			config.CommitChanges ();
			return true;
		}
		
		/// <summary>
		/// Loads the layout, populates and wires the widgets, and adds the touch keyboard checkbox.
		/// </summary>
		void Build ()
		{
			// Fills the Builder.Object fields, so it must come before any access to them.
			ComponentHelper.LoadLocalGlade (this, StringTable.GetString417 (), StringTable.GetString418 ());
			Add (scrolledwindow);
			
			// Bind events
			cmbProfiles.Load (profilesList, selectedItem: restaurantProfile.GetCurrentProfileName());
            PopulateComboBoxes();
			// Handlers are attached only after the combos are filled and selected, so the initial
			// selection does not run OnCmbProfilesChanged.
			cmbProfiles.Changed += OnCmbProfilesChanged;
			btnRemove.Clicked += OnbtnRemoveClicked;
			btnItemsGroupsToShow.Clicked += OnBtnItemsGroupsToShowClicked;
			btnLocationsGroupToShow.Clicked += OnBtnLocationsGroupToShowClicked;
			btnDiscountFromLocation.Clicked += OnBtnDiscountFromLocationClicked;
			// Selections from the shared location dialog arrive through its Response event, not
			// from a Run call.
			locations.Response += OnChooseShowLocationsResponse;
			btnPartnersGroupToShow.Clicked += OnBtnPartnersGroupToShowClicked;
			// Subscribed before UpdateWidget, so setting the checkbox from the profile can also
			// update the dependent checkbox.
			chbPrintPartialReceipts.Toggled += HandlePrintPartialReceiptsToggled;

			// Update widget data
			UpdateWidget (this.restaurantProfile);
			UpdateDialogsText();
			// The default profile cannot be removed. It is recognised by comparing against its
			// translated name.
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString (StringTable.GetString411 ());
			
			// Add Touch keyboard checkbutton
			chbTouchKeyboard = new CheckButton { Label = Translator.GetString("Touch keyboard"), Name = StringTable.GetString420 () , Active = PosConfigAddin.Addin.TouchKeyboard };
			// Packed at the end of the layout after loading, so ShowAll is needed to make it
			// visible.
			vboxParent.PackStart (chbTouchKeyboard, false, false, 0);
			vboxParent.ShowAll ();
		}
		
		/// <summary>
		/// The order of the entries defines the stored indexes. For example, cmbMinutesAfter
		/// position 2 is "1 Hour" and cmbInfoToShowOnItemButton position 1 is "Name and Quantity".
		/// </summary>
		void PopulateComboBoxes ()
		{
			// The create-new entry goes after the existing names. OnCmbProfilesChanged recognises
			// it by its translated text.
			cmbProfiles.InsertText (profilesList.Length, Translator.GetString (StringTable.GetString421 ()));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:00:15"));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:00:30"));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:01:00"));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:02:00"));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:05:00"));
			cmbStatusRefresh.AppendText (Translator.GetString ("00:10:00"));
			cmbDeleteReserv.AppendText (Translator.GetString (StringTable.GetString428 ()));
			cmbDeleteReserv.AppendText (Translator.GetString (StringTable.GetString429 ()));
			cmbDeleteReserv.AppendText (Translator.GetString ("00:00:15"));
			cmbMinutesBefore.AppendText (Translator.GetString ("1 Hour"));
			cmbMinutesBefore.AppendText (Translator.GetString ("2 Hours"));
			cmbMinutesBefore.AppendText (Translator.GetString ("3 Hours"));
			cmbMinutesBefore.AppendText (Translator.GetString ("4 Hours"));
			cmbMinutesBefore.AppendText (Translator.GetString ("5 Hours"));
			cmbMinutesAfter.AppendText (Translator.GetString ("15 Minutes"));
			cmbMinutesAfter.AppendText (Translator.GetString ("30 Minutes"));
			cmbMinutesAfter.AppendText (Translator.GetString ("1 Hour"));
			cmbMinutesAfter.AppendText (Translator.GetString ("2 Hours"));
			cmbMinutesAfter.AppendText (Translator.GetString ("3 Hours"));
			cmbInfoToShowOnItemButton.AppendText (Translator.GetString ("Name"));
			cmbInfoToShowOnItemButton.AppendText (Translator.GetString ("Name and Quantity"));
			cmbInfoToShowOnItemButton.AppendText (Translator.GetString ("Name and Description"));
		}
		
		/// <summary>
		/// Sets translated texts at runtime over the ones in the layout.
		/// </summary>
		void UpdateDialogsText ()
		{
			lblSettingsProfile.Text = Translator.GetString("Settings profile:");
			btnRemove.Label = Translator.GetString("Remove");
			lblLocationsStatusRefresh.Text = Translator.GetString ("Locations status refresh period:");
			lblDeleteReservations.Text = Translator.GetString ("Delete customer reservations after:");
		 	// The same string fills the placeholder in both the before and the after label.
		 	lblMinutesBefore.Text = String.Format (Translator.GetString ("Minutes before {0} reservation time:"), StringTable.GetString444 ());
		 	lblMinutesAfter.Text = String.Format (Translator.GetString ("Minutes after {0} reservation time:"), StringTable.GetString444 ());
			lblItemsGroupsToShow.Text = Translator.GetString ("Items groups to show:");
			lblLocationsGroupToShow.Text = Translator.GetString ("Locations group to show items from:");
			lblDiscountFormLocation.Text = Translator.GetString ("Discount item from location:");			
			lblPartnersGroupToShow.Text = Translator.GetString ("Partners group to show:");			
			lblItemsGridDimensions.Text = Translator.GetString ("Items grid dimensions (Width x Height):");
			lblInfoToShowOnItemButton.Text = Translator.GetString ("Show information on item button:");
			chbAutoLogout.Label = Translator.GetString ("Automatically close session after inactive time defined in user profile");
			chbCombineOperDetOrdering.Label = Translator.GetString ("Combine same operation details while ordering");
			chbCombineOperDetFinish.Label = Translator.GetString ("Combine same operation details when request printings");
			chbCheckAvailability.Label = Translator.GetString ("Check availability when adding new order details");
			chbPrintPartialReceipts.Label = Translator.GetString ("Print selected Items");
			chbPrintOnlyNewItems.Label = Translator.GetString ("Print only new items since last printing");
			chbAskBeforeSaving.Label = Translator.GetString ("Ask before saving order");
			chbAskBeforePrinting.Label = Translator.GetString ("Ask before printing");  
			chbPrintBillBeforePayment.Label = Translator.GetString ("Print customer receipt automatically after selecting payment type");
			chbAutoSelectFirstTable.Label = Translator.GetString ("Hide the table selection dialog, if possible");
		}		
			
		#region WIDGET Events Handlers
		/// <summary>
		/// On Ok only the first selected location is used, stored as an id and name pair. The
		/// dialog is hidden on every response so it can be shown again.
		/// </summary>
		void OnChooseShowLocationsResponse(object sender, ResponseArgs e)
		{
			if (e.ResponseId == ResponseType.Ok)
			{
				Location selectedLocation = locations.SelectedItems[0];
				restaurantProfile.DiscountFromLocation = new KeyValuePair<long, string>(selectedLocation.Id, selectedLocation.Name);
				lblDiscountLocation.Text = selectedLocation.Name;
			}

			locations.Hide();
		}

		/// <summary>
		/// The profile stores hidden groups while the dialog works with selected ones, and the same
		/// helper converts in both directions. If the dialog is cancelled the profile is left
		/// unchanged.
		/// </summary>
		void ChooseItemsGroupsToShow()
		{
			ItemsGroupsSelectionDialog dialog = new ItemsGroupsSelectionDialog (null);
			dialog.SelectItems(ShellState.GetExcludedGroupIds (restaurantProfile.ItemsGroupsToHide));
			
			if (dialog.Run () != ResponseType.Ok)
				return;

			restaurantProfile.ItemsGroupsToHide = ShellState.GetExcludedGroupIds (dialog.GetSelectedItems ());
			// Ids equal to 1 are removed, so that group can never end up in the hidden list.
			restaurantProfile.ItemsGroupsToHide.RemoveAll(i => i == 1);
			lblItemsGroupsShowed.Text = GetItemsGroupNames ();
		}

		/// <summary>
		/// Opens the dialog with the current group preselected. A group with no locations shows an
		/// error and opens a new dialog by calling itself, so every rejected choice adds a nesting
		/// level until one is accepted or cancelled.
		/// </summary>
		void ChooseLocationsGroupToShow()
		{
			using (ChooseEditLocationsGroup dialog = new ChooseEditLocationsGroup (restaurantProfile.LocationsGroupToShow.Key))
			{
				if (dialog.Run () != ResponseType.Ok
				    || dialog.GetSelectedGroup () == null)
					return;
				
				// The group must contain locations, otherwise ask again
				if (Location.GetAll (defaultLocationGroup: dialog.GetSelectedGroup ().Id, showOnlyFavorites: false).Count.Equals (0))
				{					
					MessageError.ShowDialog (Translator.GetString (StringTable.GetString462 ()));
					ChooseLocationsGroupToShow ();
					return;
				}
				// Reached only on Ok with a non-empty group. The label and the profile both take
				// the group's current name.
				lblLocationsGroupShowed.Text = dialog.GetSelectedGroup ().Name;
					restaurantProfile.LocationsGroupToShow = new KeyValuePair<long, string>(dialog.GetSelectedGroup ().Id, dialog.GetSelectedGroup ().Name);
			}
		}

		/// <summary>
		/// Only shows the shared dialog; the choice is applied later in
		/// OnChooseShowLocationsResponse.
		/// </summary>
		void OnBtnDiscountFromLocationClicked(object sender, EventArgs e)
		{
			this.locations.Show ();
		}

		/// <summary>
		/// Follows the same pattern as the locations group: preselect, reject empty groups by
		/// asking again recursively, and store the id and name pair.
		/// </summary>
		void ChoosePartnersGroupToShow()
		{
			using (ChooseEditPartnersGroup dialog = new ChooseEditPartnersGroup (restaurantProfile.PartnersGroupToShow.Key))
			{
				if (dialog.Run () != ResponseType.Ok
				    || dialog.GetSelectedGroup () == null)
					return;
				
				// The group must contain partners, otherwise ask again
				if (Partner.GetAll (defaultPartnerGroup: dialog.GetSelectedGroup ().Id).Count.Equals (0))
				{					
					MessageError.ShowDialog (Translator.GetString (StringTable.GetString463 ()));
					ChoosePartnersGroupToShow ();
					return;
				}
				lblPartnersGroupShowed.Text = dialog.GetSelectedGroup ().Name;
				restaurantProfile.PartnersGroupToShow = new KeyValuePair<long, string>(dialog.GetSelectedGroup ().Id, dialog.GetSelectedGroup ().Name);
			}
		}

		/// <summary>
		/// Either creates a profile from the create-new entry or loads the chosen profile into the
		/// widgets. Both paths end by updating the Remove button.
		/// </summary>
		void OnCmbProfilesChanged (object sender, EventArgs e)
		{			
			// Create new profile
			if (cmbProfiles.ActiveText == Translator.GetString (StringTable.GetString421 ()))
			{
				using (AxisMessageEntry dialog = new AxisMessageEntry
				                               (message: Translator.GetString (StringTable.GetString464 ()), 
				                                defaultValue: StringTable.GetString200 (),
				                                title: Translator.GetString ("Profiles management"), 
				                                icon: StringTable.GetString80 (),
				                                isPassword: false
				                               ))
				{
					// The response is read first; the entered text is checked together with it
					// below.
					ResponseType response = dialog.Run ();
					
					// Save new profile
					if (dialog.Text.Length > 0 && response == ResponseType.Ok)
					{
						// A new profile is saved only for non-empty text on Ok. The profile
						// reloaded afterwards then becomes the one being edited.
						restaurantProfile.SaveNewProfile (dialog.Text);
						restaurantProfile = restaurantProfile.LoadCurrentProfile ();
					}					

					// Update and reload widget
					profilesList = restaurantProfile.GetProfileNames();
					// The names are read again and the list reloaded whatever the response,
					// selecting the entered text.
					cmbProfiles.Load (profilesList, selectedItem: dialog.Text);
					// The create-new entry is appended again after the reloaded names.
					cmbProfiles.InsertText (profilesList.Length, Translator.GetString (StringTable.GetString421 ()));
				}
			}
			// Load selected profile for edition
			else
			{
				// Replaces the edited profile, so changes not yet saved to the previous profile
				// are discarded.
				restaurantProfile = restaurantProfile.LoadProfile (cmbProfiles.ActiveText);
				UpdateWidget (this.restaurantProfile);
			}
			
			// Cannot remove the default profile
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString (StringTable.GetString411 ());
		}

		/// <summary>
		/// Deletes the selected profile's table. If it was the user's current profile, the user is
		/// pointed back to the default profile, and the list is reloaded with the default selected.
		/// </summary>
		void OnbtnRemoveClicked (object sender, EventArgs e)
		{
			// Delete it
			CustomConfig.Delete (configName: StringTable.GetString413 (), 
			                     tableName: cmbProfiles.GetSelectedText (), 
			                     valueName: null);
			
			// Was it the current selected profile?
			if (restaurantProfile.GetCurrentProfileName () == cmbProfiles.GetSelectedText ())
			{
				RestaurantConfig config = RestaurantConfig.DefaultName;
				config.DBProfileName = Translator.GetString (StringTable.GetString411 ());
				config.CommitChanges ();
			}
			
			// Load max profile
			cmbProfiles.Load (restaurantProfile.GetProfileNames(), selectedItem: Translator.GetString (StringTable.GetString411 ()));
			cmbProfiles.InsertText (profilesList.Length, Translator.GetString (StringTable.GetString421 ()));
		}
		#endregion

		#region Additional methods

		/// <summary>
		/// Copies each profile value into its widget. Combo values are set by index, so they must
		/// fall within the lists built by PopulateComboBoxes. The group labels show the stored
		/// names rather than querying them again.
		/// </summary>
		void UpdateWidget (RestaurantProfile settings)
		{
			cmbStatusRefresh.SetSelection (settings.LocationsStatusRefresh);
			cmbDeleteReserv.SetSelection (settings.DeleteReservationsAfterOrder);
			cmbMinutesBefore.SetSelection (settings.MinutesBeforeReservation);
			cmbMinutesAfter.SetSelection (settings.MinutesAfterReservation);
			// GetItemsGroupNames reads this.restaurantProfile rather than the settings argument;
			// the callers pass that same field.
			lblItemsGroupsShowed.Text = GetItemsGroupNames ();
			lblLocationsGroupShowed.Text = settings.LocationsGroupToShow.Value;
			lblDiscountLocation.Text = settings.DiscountFromLocation.Value;
			lblPartnersGroupShowed.Text = settings.PartnersGroupToShow.Value;
			spbItemsGridWidth.Value = settings.ItemsGridWidth;
			spbItemsGridHeight.Value = settings.ItemsGridHeight;
			cmbInfoToShowOnItemButton.SetSelection (settings.InfoToShowOnItemButton);
			chbAutoLogout.Active = settings.AutoLogout;
			chbCombineOperDetOrdering.Active = settings.CombineOperationDetailsWhileOrdering;
			chbCombineOperDetFinish.Active = settings.CombineOperationDetailsOnFinish;
			chbCheckAvailability.Active = settings.CheckAvailability;
			chbPrintPartialReceipts.Active = settings.PrintPartialCustomerReceipts;
			chbPrintOnlyNewItems.Active = settings.PrintOnlyNewItems;
			chbAskBeforeSaving.Active = settings.AskBeforeSaving;
			chbAskBeforePrinting.Active = settings.AskBeforePrinting;
			chbPrintBillBeforePayment.Active = settings.PrintBillBeforePayment;
			chbAutoSelectFirstTable.Active = settings.AutoSelectDefaulTable;
		}
		
		/// <summary>
		/// Builds the items-group legend from the flat group list and the hidden ids. With 10
		/// groups: 0 hidden gives "All", 9 hidden gives the one remaining group's name, and 3
		/// hidden gives "7/10 items group selected".
		/// </summary>
		string GetItemsGroupNames ()
		{
			string legend;
			List<ItemsGroup> items = ItemsGroup.GetAllFlat ();
			// Assumes every hidden id exists among the flat groups; otherwise the count of shown
			// groups is too low.
			int checkedItems = items.Count - restaurantProfile.ItemsGroupsToHide.Count;

			if (restaurantProfile.ItemsGroupsToHide.Count == 0)
				legend = Translator.GetString ("All");
			else if (checkedItems == 1)
				legend = items.Where (i => !restaurantProfile.ItemsGroupsToHide.Contains (i.Id)).ElementAt (0).Name;
			else
				legend = String.Format (Translator.GetString ("{0}/{1} items group selected"), checkedItems, items.Count);
			return legend;
		}

		#endregion

		#region GTK Handlers
		/// <summary>
		/// Button handlers only forward to the chooser methods in the region above.
		/// </summary>
		void OnBtnItemsGroupsToShowClicked(object sender, EventArgs e)
		{
			ChooseItemsGroupsToShow ();
		}

		void OnBtnLocationsGroupToShowClicked(object sender, EventArgs e)
		{
			ChooseLocationsGroupToShow ();
		}

		void OnBtnPartnersGroupToShowClicked(object sender, EventArgs e)
		{
			ChoosePartnersGroupToShow ();
		}
		
		/// <summary>
		/// The print-only-new option can be changed only while partial receipts are on; its stored
		/// value is kept while it is disabled.
		/// </summary>
		void HandlePrintPartialReceiptsToggled (object sender, EventArgs e)
		{
			chbPrintOnlyNewItems.Sensitive = chbPrintPartialReceipts.Active;
		}
		
		#endregion

	}
}
