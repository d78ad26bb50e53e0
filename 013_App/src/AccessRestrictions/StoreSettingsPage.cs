/*
 * Edits named retail profiles and chooses which one is active. The constructor reads the profile
 * names, writes defaults when there are none, loads the current profile and builds the page from a
 * builder file. UpdatePage copies a profile into the controls. The dialog buttons write groups,
 * discount location and partner group straight into retailProfile, while the spin, combo and check
 * controls are read back only in SaveSettings. Picking another name in the profile combo replaces
 * retailProfile with that stored profile, so unsaved edits to the previous one are dropped. Saving
 * commits the profile under its own name and makes the combo's selection the active profile.
 */
using App.ItemImages;
using App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.AxisWidgets;
using Gtk;

namespace AccessRestrictions
{
	/// <summary>
	/// Settings page for front-office store profiles; each profile is saved under its own name in
	/// the section the retail profiles are read from.
	/// </summary>
	[ValtaTro.Addins.Extension("/Warehouse/Presentation/Settings")]
	public class StoreSettingsPage : Warehouse.Presentation.SettingsPage
	{
		#region Fields

		/// <summary>
		/// The profile being edited. It is replaced whenever the combo selects another profile or a
		/// new one is created.
		/// </summary>
		private  RetailProfile      retailProfile;
		/// <summary>
		/// The names last read from storage. The combo holds these followed by one "&lt;New&gt;"
		/// entry at index profilesList.Length.
		/// </summary>
		private  string[    ] profilesList;
		/// <summary>
		/// One location dialog, shown and hidden on demand. Its Response handler is attached once
		/// in CreateUI.
		/// </summary>
		private  ChooseEditLocation locations;
		/// <summary>
		/// Built in code rather than from the builder file. Its value is kept in PosConfigAddin
		/// rather than in the profile, so it is not per profile.
		/// </summary>
		private CheckButton chbTouchKeyboard;

		#pragma warning disable 649, 169
		[Builder.Object] protected Box        vboxParent                 ;
		[Builder.Object] protected Label      lblSettingsProfile         ;
		[Builder.Object] protected ComboBoxText      cmbProfiles                ;
		[Builder.Object] protected Button     btnRemove                  ;
		[Builder.Object] protected Label      lblItemsGroupsToShow       ;
		[Builder.Object] protected Label      lblDiscountFormLocation    ;
		[Builder.Object] protected Label      lblPartnersGroupToShow     ;
		[Builder.Object] protected Label      lblItemsGridDimensions     ;
		[Builder.Object] protected Label      lblInfoToShowOnItemButton  ;
		[Builder.Object] protected Button     btnItemsGroupsToShow       ;
		[Builder.Object] protected Label      lblItemsGroupsShowed       ;
		[Builder.Object] protected Button     btnDiscountFromLocation    ;
		[Builder.Object] protected Label      lblDiscountLocation        ;
		[Builder.Object] protected Button     btnPartnersGroupToShow     ;
		[Builder.Object] protected Label      lblPartnersGroupShowed     ;
		[Builder.Object] protected SpinButton spbItemsGridWidth          ;
		[Builder.Object] protected SpinButton spbItemsGridHeight         ;
		[Builder.Object] protected ComboBoxText      cmbInfoToShowOnItemButton  ;
		[Builder.Object] protected CheckButton chbAutoLogout              ;
		[Builder.Object] protected CheckButton chbCombineOperDetFinish    ;
		[Builder.Object] protected CheckButton chbCheckAvailability       ;
		[Builder.Object] protected CheckButton chbPrintPartialReceipts    ;
		[Builder.Object] protected CheckButton chbAskBeforeSaving         ;
		[Builder.Object] protected CheckButton chbAskDateBeforeSaving     ;
		[Builder.Object] protected CheckButton chbOpenSelectPartnerDialog ;
		[Builder.Object] protected CheckButton btnShowChooseEditItem      ;
		[Builder.Object] protected CheckButton btnHideItemsPanel          ;
		[Builder.Object] protected CheckButton btnDisableAutoComplete	 ;
		#pragma warning restore 649, 169

		#endregion

		#region Properties

		protected Widget Label = new Label(Translator.GetString("Retail#c002f0006")); 
		public override Widget PageLabel { get { return Label; } }

		public override int Priority { get { return 0; } }

		#endregion

		#region Constructors

		/// <summary>
		/// If no profile is stored yet, ResetToDefaults writes one, so the list and combo never
		/// start empty. CreateUI comes last because it needs both profilesList and the loaded
		/// profile.
		/// </summary>
		public StoreSettingsPage()
		{
			retailProfile = new  RetailProfile(	);
			locations     = new ChooseEditLocation(true, -1);
			profilesList  = retailProfile.GetProfileNames();
			if ( profilesList.Length == 0 ){ retailProfile.ResetToDefaults(); profilesList = retailProfile.GetProfileNames(); }
			retailProfile = retailProfile.LoadCurrentProfile();
			
			CreateUI();
		}

		#endregion

		#region Methods

		public override bool SaveSettings()
		{
			// The touch keyboard setting takes effect at once as well as being stored.
			PosConfigAddin.Addin.TouchKeyboard = chbTouchKeyboard.Active;
			AxisKeyboard.Enabled = chbTouchKeyboard.Active;
			
			retailProfile.ItemsGridWidth                 =               spbItemsGridWidth.ValueAsInt                 ;
			retailProfile.ItemsGridHeight                =               spbItemsGridHeight.ValueAsInt                ;
			retailProfile.InfoToShowOnItemButton         =               cmbInfoToShowOnItemButton.Active             ;
			retailProfile.AutoLogout                     =               chbAutoLogout.Active                         ;
			retailProfile.CombineOperationDetailsOnFinish=               chbCombineOperDetFinish.Active               ;
			retailProfile.CheckAvailability              =               chbCheckAvailability.Active                  ;
			retailProfile.PrintPartialCustomerReceipts   =               chbPrintPartialReceipts.Active               ;
			retailProfile.AskBeforeSaving                =               chbAskBeforeSaving.Active                    ;
			retailProfile.AskDateBeforeSaving            =               chbAskDateBeforeSaving.Active                ;
			retailProfile.ShowChooseItemOnWrongCode      =               btnShowChooseEditItem.Active                 ;
			retailProfile.HideItemPanel                  =               btnHideItemsPanel.Active                     ;
			retailProfile.DisableAutoComplete            =               btnDisableAutoComplete.Active                ;
			retailProfile.OpenPartnerDialog              =               chbOpenSelectPartnerDialog.Active            ;

			// The profile is stored under its own name in the section named by
			// StringTable.GetString468, the same section btnRemove_Clicked deletes from.
			CustomConfig.CommitChanges(new [] { retailProfile, null, null }, StringTable.GetString468(), retailProfile.Name);

			ActiveProfile conf = ActiveProfile.Default;
			// Saving also makes whatever profile the combo shows the active one.
			conf.DBProfileName         = cmbProfiles.GetSelectedText();
			conf.CommitChanges();

			return true;
		}

		private void CreateUI()
		{
			// The builder fields stay null until this load, so it has to precede Add and every
			// handler hookup.
			ComponentHelper.LoadLocalGlade(this, nameof(AccessRestrictions), nameof(vboxParent));

			Add(vboxParent);

			// The combo is filled before its Changed handler is attached, so setting the initial
			// selection does not run cmbProfiles_Changed.
			cmbProfiles .Load(profilesList, selection: retailProfile.GetActiveProfileName());
			AddComboBoxTextItems();
			cmbProfiles              .Changed              += cmbProfiles_Changed              ;
			btnRemove                .Clicked              += btnRemove_Clicked                ;
			btnItemsGroupsToShow     .Clicked              += btnItemsGroupsToShow_Clicked     ;
			btnDiscountFromLocation  .Clicked              += btnDiscountFromLocation_Clicked  ;
			locations                .Response             += locations_Response               ;
			btnPartnersGroupToShow   .Clicked              += btnPartnersGroupToShow_Clicked   ;
			// This must follow AddComboBoxTextItems, because SetSelection needs the three info
			// entries to exist.
			UpdatePage(retailProfile);

			UpdateUI();

			// The profile named "Default" cannot be removed. The same check is repeated after each
			// selection change.
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString("Default");

			chbTouchKeyboard = new CheckButton();			
			chbTouchKeyboard.Label  = Translator.GetString("Enable onscreen touch keyboard");
			chbTouchKeyboard.Name   = nameof(chbTouchKeyboard);
			chbTouchKeyboard.Active = PosConfigAddin.Addin.TouchKeyboard;
			vboxParent.PackStart(chbTouchKeyboard,false,false,0);

			vboxParent.ShowAll();
		}

		/// <summary>Adds static items after resources are loaded.</summary>
		private void AddComboBoxTextItems()
		{
			// "<New>" goes after the names; with three profiles it sits at index 3. The info
			// entries' order gives the stored index: 0 None, 1 Prices, 2 Barcodes.
			cmbProfiles           .InsertText(profilesList.Length, Translator.GetString("<New>"    	 ));
			cmbInfoToShowOnItemButton.AppendText(                  Translator.GetString("None"  		 ));
			cmbInfoToShowOnItemButton.AppendText(                  Translator.GetString("Prices"		 ));
			cmbInfoToShowOnItemButton.AppendText(                  Translator.GetString("Barcodes"		 ));
		}

		private void UpdateUI()
		{
			lblSettingsProfile       .Text = Translator.GetString("Settings profile:"								);
			btnRemove                .Label = Translator.GetString("&Remove"										);
			lblItemsGroupsToShow     .Text = Translator.GetString("Items groups to show:"							);
			lblDiscountFormLocation  .Text = Translator.GetString("Discount for items from:"						);
			lblPartnersGroupToShow   .Text = Translator.GetString("Partners group to show:"							);
			lblItemsGridDimensions   .Text = Translator.GetString("Items grid dimensions:"							);
			lblInfoToShowOnItemButton.Text = Translator.GetString("Displayed info on items:"						);
			chbAutoLogout			 .Label= Translator.GetString("Automatic logout on operation's completion"		);
			chbCombineOperDetFinish  .Label= Translator.GetString("For all items combine their detailsonclosequestion");
			chbCheckAvailability     .Label= Translator.GetString("Check availability when selecting items"			);
			chbPrintPartialReceipts  .Label= Translator.GetString("Print customer receipts for partial payments"	);
			chbAskBeforeSaving       .Label= Translator.GetString("Ask before saving operations"					);
			chbAskDateBeforeSaving   .Label= Translator.GetString("Request changing the operation date before save" );
			chbOpenSelectPartnerDialog.Label=Translator.GetString("Open select partner dialog on sale operations" 	);
			btnShowChooseEditItem	 .Label	= Translator.GetString("Show Choose/Edit item when code is wrong"		);
			btnHideItemsPanel	     .Label	= Translator.GetString("Hide items panel"								);
			btnDisableAutoComplete	 .Label	= Translator.GetString("Disable voice recognition autocomplete"         );
		}

		private void locations_Response(object sender, ResponseArgs e)
		{
			// On OK the first selected location's id and name are stored. Any response hides the
			// dialog rather than destroying it, so it can be shown again.
			if ( (int)e.ResponseId == (int)ResponseType.Ok )
			{
				Location storeLocation = locations.SelectedItems[0];
				retailProfile.DiscountFromLocation = new KeyValuePair<long, string>(storeLocation.Id, storeLocation.Name);
				lblDiscountLocation.Text = storeLocation.Name;
			}
			locations.Hide();
		}

		private void btnItemsGroupsToShow_Clicked(object sender, EventArgs e)
		{
			ChooseEditItemsGroupsToHide dialog = new ChooseEditItemsGroupsToHide();
			// The stored ids and the dialog's selection are both passed through
			// ShellState.GetExcludedGroupIds on the way in and out.
			dialog.SetSelectedItems(ShellState.GetExcludedGroupIds(retailProfile.ItemsGroupsToHide));
			// Any response other than OK leaves the profile untouched.
			if ( (int)dialog.Run() != (int)ResponseType.Ok ) { return; }
			retailProfile.ItemsGroupsToHide = ShellState.GetExcludedGroupIds(dialog.GetSelectedItems());
			// The id 1 is taken out, so it never stays in the hidden list.
			retailProfile.ItemsGroupsToHide.RemoveAll(i => i == 1);
			lblItemsGroupsShowed.Text       = GetItemGroupsToShowDescription();
		}

		private void btnDiscountFromLocation_Clicked(object sender, EventArgs e)
		{
			locations.Show();
		}

		private void btnPartnersGroupToShow_Clicked(object sender, EventArgs e)
		{
			// The dialog opens with the current group's key and is disposed when the using block
			// ends.
			using ( var dialog = new ChooseEditPartnersGroup(retailProfile.PartnersGroupToShow.Key) )
			{
				if ( (int)dialog.Run() == (int)ResponseType.Ok && dialog.GetSelectedGroup() != null )
				{
					// A group with no partners is rejected. The error is shown and this method
					// calls itself to open a fresh dialog, and the return skips storing the
					// rejected group.
					if ( Partner.GetAll(dialog.GetSelectedGroup().Id).Count.Equals(0) )
					{
						MessageError.ShowDialog(Translator.GetString("Partners must exists to render this operation"), ErrorSeverity.Error);
						btnPartnersGroupToShow_Clicked(sender, e);
						return;	
					}
					lblPartnersGroupShowed.Text     = dialog.GetSelectedGroup().Name;
					retailProfile.PartnersGroupToShow	= new KeyValuePair<long, string>(dialog.GetSelectedGroup().Id, dialog.GetSelectedGroup().Name);
				}
			}
		}

		private void cmbProfiles_Changed(object sender, EventArgs e)
		{
			if ( cmbProfiles.ActiveText == Translator.GetString("<New>") )
			{
				// An empty name or a response other than OK creates nothing, but the combo is
				// still reloaded and "<New>" is re-added at the end.
				using ( AxisMessageEntry dialog = new AxisMessageEntry(Translator.GetString("Create new profile"),"default",Translator.GetString("Enter new profile name:"), "", false) )
				{
					ResponseType response = (ResponseType)dialog.Run();
					if ( dialog.Text.Length > 0 && response == ResponseType.Ok)
					{
						retailProfile.CreateProfile(dialog.Text);
						retailProfile = retailProfile.LoadCurrentProfile(	);
					}
					profilesList = retailProfile.GetProfileNames();
					cmbProfiles.Load(profilesList, selection: dialog.Text);
					cmbProfiles.InsertText(profilesList.Length, Translator.GetString("<New>") );
				}
			}
			else
			{
				// Loading by name replaces retailProfile, discarding unsaved changes, and
				// UpdatePage refreshes every control from it.
				retailProfile = retailProfile.LoadProfile(cmbProfiles.ActiveText);
				UpdatePage(retailProfile);
			}
			btnRemove.Sensitive = cmbProfiles.ActiveText != Translator.GetString("Default");
		}
		/// <summary>
		/// Deletes the selected profile. If it was the active one, the first profile left becomes
		/// active, so the active setting always names a stored profile. The combo is then reloaded
		/// with the active one selected.
		/// </summary>
		private void btnRemove_Clicked(object sender, EventArgs e)
		{
			// The entry for the name shown in the combo is deleted from the section SaveSettings
			// writes to.
			CustomConfig.Delete(StringTable.GetString468(), cmbProfiles.GetSelectedText());
			profilesList = retailProfile.GetProfileNames();
			// A profile left (none: the defaults written as one, as on opening) becomes the active one.
			if ( profilesList.Length == 0 ) { retailProfile.ResetToDefaults(); profilesList = retailProfile.GetProfileNames(); }
			// If the active profile was removed, the first remaining name becomes active. For
			// example, with Default and Bar stored and Bar active, removing Bar leaves Default
			// active.
			if ( Array.IndexOf(profilesList, retailProfile.GetActiveProfileName()) < 0 )
			{
				ActiveProfile conf = ActiveProfile.Default;
				conf.DBProfileName         = profilesList[0];
				conf.CommitChanges();
			}
			cmbProfiles.Load(profilesList, selection: retailProfile.GetActiveProfileName());
			cmbProfiles.InsertText(profilesList.Length, Translator.GetString("<New>") );
		}

		private void UpdatePage(RetailProfile ret)
		{
			// The groups description is computed from the retailProfile field; every other value
			// comes from ret.
			lblItemsGroupsShowed    .Text       =               GetItemGroupsToShowDescription(                   )    ;
			lblDiscountLocation     .Text       =               ret.DiscountFromLocation.Value                       ;
			lblPartnersGroupShowed  .Text		=				ret.PartnersGroupToShow.Value						 ;
			spbItemsGridWidth       .Value      =      (double) ret.ItemsGridWidth                                   ;
			spbItemsGridHeight      .Value      =      (double) ret.ItemsGridHeight                                  ;
			// The stored index selects None, Prices or Barcodes, in the order AddComboBoxTextItems
			// appended them.
			cmbInfoToShowOnItemButton.SetSelection(            ret.InfoToShowOnItemButton                           );
			chbAutoLogout           .Active     =              ret.AutoLogout                                        ;
			chbCombineOperDetFinish .Active     =              ret.CombineOperationDetailsOnFinish                   ;
			chbCheckAvailability    .Active     =              ret.CheckAvailability                                 ;
			chbPrintPartialReceipts .Active     =              ret.PrintPartialCustomerReceipts                      ;
			chbAskBeforeSaving      .Active     =              ret.AskBeforeSaving                                   ;
			chbAskDateBeforeSaving  .Active     =              ret.AskDateBeforeSaving                               ;
			chbOpenSelectPartnerDialog.Active   =              ret.OpenPartnerDialog                                 ;
			btnShowChooseEditItem   .Active		=				ret.ShowChooseItemOnWrongCode						 ;
			btnHideItemsPanel		.Active		=				ret.HideItemPanel									 ;
			btnDisableAutoComplete	.Active		=				ret.DisableAutoComplete								 ;
		}

		private string GetItemGroupsToShowDescription()
		{
			string toShow;
			List<ItemsGroup> all      = ItemsGroup.GetAllFlat();
			// Despite its name, total2Hide is the number of groups not hidden. For example, 10
			// groups with 7 hidden gives 3.
			int total2Hide = all.Count - retailProfile.ItemsGroupsToHide.Count;

			// With nothing hidden the text says all groups. With exactly one group left, it shows
			// that group's name, found through IsToShow. Otherwise it gives a count, such as "3
			// from 10".
			if (retailProfile.ItemsGroupsToHide.Count == 0)  
				toShow = Translator.GetString("All items' groups");
			else if (total2Hide == 1) 
				toShow = all.Where(x => IsToShow(x)).ElementAt(0).Name;
			else  
				toShow = string.Format(Translator.GetString("{0} from {1} items' groups"), total2Hide, all.Count);
			return toShow;
		}

		private bool IsToShow(ItemsGroup x)
		{
			// A group is shown unless its id is in the profile's hidden list.
			return !retailProfile.ItemsGroupsToHide.Contains(x.Id);
		}

		#endregion
	}
}
