/*
 * Lets the user edit a list of ProductionConfig rows, each pairing a location with a set of item
 * group ids, and saves the whole list through CustomConfig when OK is pressed. InitializeForm
 * loads the saved rows into invertedProductionConfig. RedrawInvertedConfigurationWidgets then
 * builds one horizontal row per entry, holding a location combo, a groups button and a remove
 * button. Adding, removing and picking groups change the list in memory. Only btnOK_Clicked writes
 * the list back, so Cancel discards every edit made since the dialog opened.
 */
using System;
using System.Collections.Generic;

using Gtk;

using App.Text;
using ProductionSetup;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
	public partial class PrintServerDialog3 : Warehouse.Presentation.Dialogs.DialogBase
	{
		[Builder.Object]
		protected Dialog dlgPrintServer;
		[Builder.Object]
		protected Button btnOK;
		[Builder.Object]
		protected Button btnCancel;
		[Builder.Object]
		protected Button btnTransferNow;
		[Builder.Object]
		protected Box vboxConfigs;
		[Builder.Object]
		protected Box vboxMain;

        /// <summary>
        /// Working copy of the configuration rows. Every widget row reads from and writes back to
        /// this list by position, and OK persists it as a whole, replacing the stored set.
        /// </summary>
        private List<ProductionConfig> invertedProductionConfig = new List<ProductionConfig>();
		
		public PrintServerDialog3()
		{
			// The [Builder.Object] fields stay unbound until this load, so it has to come before
			// any use of the buttons or boxes below.
			ComponentHelper.LoadLocalGlade(this, StringTable.GetString568(), StringTable.GetString59());
			btnOK.SetChildImage(FormHelper.LoadImage (StringTable.GetString60(), 24, 24));
			btnCancel.SetChildImage(FormHelper.LoadImage (StringTable.GetString61(), 24, 24));
			this.Initialize();
			
			dlgPrintServer.SetSizeRequest(550, 350);
		}
		
		public override Dialog DialogControl
		{
			get {
				return this.dlgPrintServer;
			}
		}
		
		protected override void InitializeForm()
		{	
			btnTransferNow.SetChildLabelText(btnTransferNow.Label);
			btnTransferNow.SetChildImage(FormHelper.LoadImage ("Risorse/Transfer.png", 32, 32));
			btnTransferNow.Clicked += TransferNowClicked;

            try {
                // The load happens only while the list is empty, so a repeated InitializeForm does
                // not append the saved rows a second time.
                if (invertedProductionConfig.Count == 0)
                {
                    // An empty result leaves the list empty, and the dialog then starts with no
                    // rows.
                    ProductionConfig[] confs = CustomConfig.Get<ProductionConfig>(StringTable.GetString569(), StringTable.GetString29(), StringTable.GetString29());
                    if (confs.Length > 0)
                    {
                        invertedProductionConfig.AddRange(confs);
                    }
                }


            } catch {
                // Without the saved rows, committing the list would replace them with an empty set.
                btnOK.Sensitive = false;
            }

            btnAddNew.Clicked += BtnAddNew_Clicked;
            btnAddNew.SetChildImage(FormHelper.LoadImage("Risorse/Actions/list-add.png", 16, 16));
            

            vboxMain.ShowAll();

			base.InitializeForm();
			
            this.InitializeFormStrings ();
            
            // Called after the strings are set so the first set of rows appears when the dialog
            // opens.
            RedrawInvertedConfigurationWidgets();

        }

        [Builder.Object]
        protected Button btnAddNew;

        /// <summary>
        /// Appends a default config, which reports LocationID 1 while unset and has no groups, then
        /// redraws so its row appears at the end.
        /// </summary>
        void BtnAddNew_Clicked(object sender, EventArgs e)
        {
            ProductionConfig newConfig = new ProductionConfig();
            invertedProductionConfig.Add(newConfig);
            RedrawInvertedConfigurationWidgets();
        }

        /// <summary>
        /// Throws away every row widget and builds them again from the list. Each row's handlers
        /// capture that row's current index, so any change in the list's length must be followed by
        /// another redraw.
        /// </summary>
        private void RedrawInvertedConfigurationWidgets()
        {
            // Maps each location id to its name, as the key and value columns the combo loads. The
            // map is rebuilt from Location.GetAll on every redraw.
            Dictionary<long, string> Locations = new Dictionary<long, string>();

            var locs = Location.GetAll(null);
            
            foreach (var l in locs)
            {
                Locations.Add(l.Id, l.Name);
            }


            // Without this clear, each redraw would pack a second copy of all rows under the old
            // ones.
            vboxConfigs.DestroyChildren();

            for (int i = 0; i < invertedProductionConfig.Count; i++ )
            {   

                Box aBox = new Box(Orientation.Horizontal, 0);

                aBox.PackStart(new Label(Translator.GetString("COMMON_FOR")), true, true, 0);

                ComboBox fromCombo = new ComboBox();
                fromCombo.Load(Locations, "Key", "Value");


                // A stored id of 0 reads as 1 through the LocationID getter, so a new row
                // preselects location 1.
                fromCombo.SetSelection(invertedProductionConfig[i].LocationID);

                aBox.PackStart(fromCombo, true, true, 0);


                // Data slot 0 holds the row index that the Changed handler reads back, and slot 1
                // records the value selected when the row was built.
                fromCombo.Data.Add(0, i);
                fromCombo.Data.Add(1, (long)fromCombo.GetSelectedValue());



                // Writes the newly chosen location straight into the list entry. The change is
                // persisted only if OK is pressed later.
                fromCombo.Changed += delegate
                {
                    int index = (int)fromCombo.Data[0];

                    long newValue = (long) fromCombo.GetSelectedValue();

                    invertedProductionConfig[index].LocationID = newValue;
                };


                aBox.PackStart(new Label(Translator.GetString("COMMON_ITEM_GROUPS")), true, true, 0);

                Gtk.Button groupsBtn = new Button(){ Child = FormHelper.LoadImage("Risorse/Groups_Add.png", 16, 16) } ;

                groupsBtn.Data.Add(0, i);

                // Builds the tooltip as one group name per line. An id the cache cannot resolve is
                // skipped by the empty catch, so it just does not appear.
                foreach (var togColId in invertedProductionConfig[i].ItemsGroups)
                {
                    try
                    {
                        groupsBtn.TooltipText = groupsBtn.TooltipText + ItemsGroup.Cache.GetById(togColId).Name + "\n";
                    } catch { }
                }
                

                groupsBtn.Clicked += delegate
                {
                    int index = (int)groupsBtn.Data[0];

                    OpenGroupSelectionBox(index);

                };


                aBox.PackStart(groupsBtn, true, true, 0);
                
                Gtk.Button removeBtn = new Gtk.Button(){ Child = FormHelper.LoadImage("Risorse/Actions/list-remove.png", 16, 16) };

                // Copies i for the lambda. A C# for-loop variable is shared across iterations, so
                // capturing i directly would make every remove button see the final count.
                int index2 = i;

                removeBtn.Clicked += (object sender, EventArgs e) => {
                    
                    invertedProductionConfig.RemoveAt(index2);
                    // The redraw is required because RemoveAt shifts later entries. For example,
                    // with rows 0, 1 and 2, removing 0 moves old row 2 to index 1, and its old
                    // button would otherwise still point at index 2, which is now out of range.
                    RedrawInvertedConfigurationWidgets();
                };
 

                aBox.PackStart(removeBtn, true, true, 0);

                // Packed without expand or fill, with 2 pixels of padding, so rows stack at their
                // natural height.
                vboxConfigs.PackStartClassic(aBox, false, false, 2);
            }


            vboxConfigs.ShowAll();

        }

        /// <summary>
        /// Shows the row's current group ids in a selection box. Only an Ok response replaces the
        /// row's ItemsGroups with the box's saved list. The button tooltip built in the redraw
        /// shows the new groups only after the next redraw.
        /// </summary>
        private void OpenGroupSelectionBox(int invertedProductionConfigIndex)
        {
            StringListSelectionBox selBox = new StringListSelectionBox(null);
            
            try
            {
                selBox.Load(invertedProductionConfig[invertedProductionConfigIndex].ItemsGroups);

                ResponseType response = selBox.Run();

                if (response == Gtk.ResponseType.Ok)
                {
                    invertedProductionConfig[invertedProductionConfigIndex].ItemsGroups = selBox.Save();

                }

            } finally{
                // The finally block disposes the box even if Load or Run throws.
                selBox.Dispose();
            }
            
        }

		
		protected override void InitializeFormStrings()
		{
			this.dlgPrintServer.Title = Translator.GetString("COST_RECIPE_DAY_OVER_DAY_CONFIGURATION");
			
			btnTransferNow.SetChildLabelText(Translator.GetString("ITEM_CUSTOM_COST_RECIPE_TRANSFER"));

			btnAddNew.SetChildLabelText(Translator.GetString("DAY_OVER_DAY_MODE_ADD_NEW"));

			
			btnOK.SetChildLabelText(Translator.GetString ("COMMON_OK"));
			btnCancel.SetChildLabelText(Translator.GetString ("COMMON_CANCEL"));
		}

        protected void btnOK_Clicked(object o, EventArgs args)
        {

            // Stores the full in-memory list, including rows added or removed in this session.
            CustomConfig.CommitChanges(invertedProductionConfig.ToArray(), StringTable.GetString569(), StringTable.GetString29(), null);

            this.dlgPrintServer.Respond(ResponseType.Ok);
        }

        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            // Closes without calling CommitChanges, so the stored rows stay as they were.
            this.dlgPrintServer.Respond(ResponseType.Cancel);
        }

        private static string LAST_TO_RAW_MATERIAL = "ITEMS_MASSIVE_COST_RECIPE_CONFIGURATION";
		
	}
}
