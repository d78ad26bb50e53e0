/*
 * Edits the automatic transfer settings: the enable switch, the interval and a list of rules that
 * each move stock from one location to another for chosen item groups. The saved rules are loaded
 * into automaticTransfers, and RefillConfigs rebuilds one row of controls per rule whenever the
 * list changes. Each row control stores its rule's index and writes edits straight into that rule.
 * On OK the license is checked, the switch and interval are written to AutoTransferSettings and
 * the whole list is committed. Transfer Now and Transfer at Date call
 * AutoTransferStatusWidget.TransferAt directly. AutoTransferConfig is the persisted rule.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

using Warehouse.Data.Model;
using Warehouse.Business.Operations;

using Warehouse.Business.Licensing;
using Warehouse.Presentation.Licensing;
using Warehouse.Data.ThreadPool;

using Warehouse.Presentation.Widgets;

using Warehouse.Data;
using Warehouse.Business.Manager;
using Warehouse.Presentation.ActionContexts;

using ValtaTro.Addins;
using App.Text;

namespace App.Export
{
	/// <summary>
	/// Automatic transfer configuration dialog
	/// </summary>
	public class PrintServerDialog2 : DialogBase
	{
	#region "Form controls"
		[Builder.Object]
		protected Dialog dlgPrintServer;
		[Builder.Object]
		protected Button btnOK;
		[Builder.Object]
		protected Button btnCancel;

        [Builder.Object]
        protected CheckButton chkEnable;
        [Builder.Object]
        protected SpinButton spnInterval;
        [Builder.Object]
        protected Label lblInterval;
        [Builder.Object]
        protected Button btnTransferNow;
        [Builder.Object]
        protected Button btnTransferAtDate;
        [Builder.Object]
        protected Button btnAddNew;
        [Builder.Object]
        protected Box vboxConfigs;
        
        [Builder.Object]
        protected Box vboxMain;
	#endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintServerDialog2"/> class.
        /// </summary>
        public PrintServerDialog2() : base()
		{
			// Loading the layout binds the Builder.Object fields before the controls are used.
			ComponentHelper.LoadLocalGlade(this,GlobalNorvivan.XmlConfiegurationDialogLocal,GlobalNorvivan.ConfigurationDialog);
			
			btnOK.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.OKGlade,24,24));
			btnCancel.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.CancelGlade,24,24));
            Initialize();
            dlgPrintServer.SetSizeRequest(550, 350);
		}

		public override Dialog DialogControl
		{
			get
			{
				return dlgPrintServer;
			}
		}

        /// <summary>
        /// The in-memory rule list. Rows are built from it, edits are written into it and OK
        /// commits all of it.
        /// </summary>
        List<AutoTransferConfig> automaticTransfers = new List<AutoTransferConfig>();
	#region "Initialization"

		protected override void InitializeForm()
		{
            chkEnable.Active = AutoTransferSettings.GetInstance().AutoTransferEnable;
			spnInterval.Value = AutoTransferSettings.GetInstance().AutoTransferInterval;
            // This label is replaced by the translated text when InitializeFormStrings runs later.
            btnTransferNow.SetChildLabelText(btnTransferNow.Label, false);
            btnTransferNow.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.LocationGlade,32,32));
            btnTransferAtDate.SetChildLabelText(Translator.GetString(GlobalNorvivan.TransferAtDate), false);
            btnTransferAtDate.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.LocationGlade, 32, 32));
            // The transfer runs directly in the click handler, not through the worker job.
            btnTransferNow.Clicked += delegate
            {
                AutoTransferStatusWidget.TransferAt(BusinessDomain.Now);
            };
            btnTransferAtDate.Clicked += delegate {

                DateSelectDialog frmChoose = new DateSelectDialog();
                // The transfer runs only when the date dialog returned Ok and a date was actually
                // picked.
                if (frmChoose.Run() == ResponseType.Ok &&
                    frmChoose.Date != DateTime.MinValue)
                {
                    AutoTransferStatusWidget.TransferAt(frmChoose.Date);
                    Message.ShowDialog(Translator.GetString(StringTable.GetString28()), GlobalNorvivan.InfoGlade,
                    Translator.GetString("Done."), StringTable.GetString29(), MessageButtons.OK);
                }
            };
            
            try
            {
                // Saved rules are loaded only into an empty list, so running this again cannot
                // duplicate them.
                if(automaticTransfers.Count == 0)
                {
                    // This local variable shadows the field. The loaded array is copied into
                    // this.automaticTransfers below.
                    var automaticTransfers = CustomConfig.Get<AutoTransferConfig>(StringTable.GetString43(), 
                        StringTable.GetString29(), StringTable.GetString29(), null);
                    if (automaticTransfers.Length > 0)
                    {
                        this.automaticTransfers.AddRange(automaticTransfers);
                    }
                }
            }
            catch
            {
                // Without the saved rules, committing the list would replace them with an empty set.
                btnOK.Sensitive = false;
            }
            btnAddNew.Clicked += new EventHandler(btnAddNew_Click);
            btnAddNew.SetChildImage(FormHelper.LoadImage(GlobalNorvivan.PlusGlade, 16, 16));
            vboxMain.ShowAll();
            base.InitializeForm();
            
			InitializeFormStrings();
            // The rows are built last, after the saved rules have been loaded.
            RefillConfigs();
		}

        void btnAddNew_Click(object sender, EventArgs e)
        {
            // A fresh rule starts with both locations reading as 1 and no item groups.
            AutoTransferConfig autoTransferRule = new AutoTransferConfig();
            automaticTransfers.Add(autoTransferRule);
            RefillConfigs();
        }

        private void RefillConfigs()
        {
            // Maps location id to name for both combos. Dictionary.Add throws if two locations
            // share an id.
            Dictionary<long, string> locationDic = new Dictionary<long, string>();
            foreach (Location location in Location.GetAll(null, false))
            {
                locationDic.Add(location.Id, location.Name);
            }

            // Every row is rebuilt from scratch. Indices stored in the controls therefore always
            // match the current list order.
            vboxConfigs.DestroyChildren();
            for (int i = 0; i < automaticTransfers.Count; i++)
            {
                Box hbox = new Box(Orientation.Horizontal, 0);
                hbox.PackStart(new Label(Translator.GetString("From:")), true, true, 0);

                ComboBox fromCombo = new ComboBox();
                fromCombo.Load(locationDic, "Name", "Key", true);
                // FromObject reads as 1 when it was never set, so an unset rule shows location 1.
                fromCombo.SetSelection(automaticTransfers[i].FromObject);
                hbox.PackStart(fromCombo, true, true, 0);
                // Data[0] holds the rule's index, which the Changed handlers use to find which
                // rule to update.
                fromCombo.Data.Add(0, i);
                fromCombo.Data.Add(1, (long) fromCombo.GetSelectedValue()); 
                fromCombo.Changed += delegate
                {
                    // Only a selection change writes back. A rule whose combo is left alone keeps
                    // its stored value, which may still be 0 internally.
                    automaticTransfers[(int)fromCombo.Data[0]].FromObject = (long)fromCombo.GetSelectedValue();
                };

                hbox.PackStart(new Label(Translator.GetString("To:")), true, true, 0);
                ComboBox toCombo = new ComboBox();
                toCombo.Load(locationDic, "Name", "Key", true);
                toCombo.SetSelection(automaticTransfers[i].ToObject);
                toCombo.Data.Add(0, i);
                toCombo.Data.Add(1, automaticTransfers[i].ToObject);
                hbox.PackStart(toCombo, true, true, 0);
                toCombo.Changed += delegate
                {
                    automaticTransfers[(int)toCombo.Data[0]].ToObject = (long) toCombo.GetSelectedValue();
                };
                hbox.PackStart(new Label(Translator.GetString("and:")), true, true, 0);

                Button categories = new Button();
                categories.Child = FormHelper.LoadImage(GlobalNorvivan.GreenMarkGlade, 16, 16);
                categories.Data.Add(0, i);
                // The tooltip lists each group's name followed by StringTable.GetString16().
                // Groups whose lookup throws are left out by the empty catch.
                foreach (var groupId in automaticTransfers[i].AutoTransferGroups)
                {
                    try
                    {
                        categories.TooltipText += ItemsGroup.Cache.GetById(groupId).Name + StringTable.GetString16();
                    }
                    catch
                    {

                    }
                }

                categories.Clicked += delegate
                {
                    ConfigureGroups((int)categories.Data[0]);
                };
                hbox.PackStart(categories, true, true, 0);

                Button btnRemove = new Button();
                btnRemove.Child = FormHelper.LoadImage(GlobalNorvivan.MinusGlade, 16, 16);
                BoxPacking.PackStartClassic(vboxConfigs, hbox, false, false, 2);
                btnRemove.Clicked += delegate
                {
                    // The index stored on the To combo picks the rule to remove. Rebuilding
                    // renumbers the rest: with three rules, removing row 1 makes the old row 2
                    // index 1.
                    automaticTransfers.Remove(automaticTransfers[(int)toCombo.Data[0]]);
                    RefillConfigs();
                };
                hbox.PackStart(btnRemove, true, true, 0);
                
                
            }
            vboxConfigs.ShowAll();
        }

        /// <summary>
        /// The selector starts with the rule's current groups. Only Ok replaces them, and the
        /// selector is disposed even if Refill or Run throws.
        /// </summary>
        private void ConfigureGroups(int index)
        {
            ItemsGroupsSelectorDialog frmSelector = new ItemsGroupsSelectorDialog(null);
            try
            {
                frmSelector.Refill(automaticTransfers[index].AutoTransferGroups);
                if (frmSelector.Run() == ResponseType.Ok)
                {
                    automaticTransfers[index].AutoTransferGroups = frmSelector.Selections;
                }
            }
            finally
            {
                frmSelector.Dispose();
            }
        }

		protected override void InitializeFormStrings()
		{
			dlgPrintServer.Title = Translator.GetString("Norvivan Configuration");
            chkEnable.SetChildLabelText(Translator.GetString("Enable Transfering Invoices"), false);
            lblInterval.Text = Translator.GetString("Transfer Interval:");
            btnTransferNow.SetChildLabelText(Translator.GetString("Transfer Now"), false);
            btnAddNew.SetChildLabelText(Translator.GetString("Add New Rule"), false);
			btnOK.SetChildLabelText(Translator.GetString("OK"), false);
			btnCancel.SetChildLabelText(Translator.GetString("Cancel"), false);

		}
	#endregion

	#region "Event Handling"

        /// <summary>
        /// Nothing is written while the license is invalid. The dialog answers None and the
        /// settings stay as they were.
        /// </summary>
        protected void btnOK_Clicked(object o, EventArgs args)
        {
            BackOfficeLicenseConsumer license = new BackOfficeLicenseConsumer();
            if (license.Status == LicenseConsumerStatus.Invalid)
            {
                MessageError.ShowDialog(Translator.GetString("FeatureNotAvailableMessage"),
                    ErrorSeverity.Error, null, MessageButtons.OK);
                dlgPrintServer.Respond(ResponseType.None);
                return;
            }
            // These set the shared settings in memory only. The menu launcher saves the
            // configuration after the dialog returns.
            AutoTransferSettings.GetInstance().AutoTransferEnable = chkEnable.Active;
            AutoTransferSettings.GetInstance().AutoTransferInterval = spnInterval.ValueAsInt;
            // The full array is committed, including new rules whose locations were never changed
            // and so still hold 0 internally.
            CustomConfig.CommitChanges(automaticTransfers.ToArray(), StringTable.GetString43(), StringTable.GetString29(), null, null);
            dlgPrintServer.Respond(ResponseType.Ok);
        }

		protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgPrintServer.Respond(ResponseType.Cancel);
        }

        
	#endregion

	}

    /// <summary>
    /// A transfer rule made of source and target location ids and a list of item group ids, stored
    /// through XmlEntityBase.
    /// </summary>
    public class AutoTransferConfig : XmlEntityBase<AutoTransferConfig>
    {
        long fromobject;
        long toobject;

        List<long> groupsList;

        Dictionary<long, long> fromvaluetokey;


        public AutoTransferConfig()
            : base()
        {
            // Both collections start empty, so a new rule can be enumerated in RefillConfigs
            // without null checks.
            groupsList = new List<long>();
            fromvaluetokey = new Dictionary<long, long>();
        }

        public List<long> AutoTransferGroups
        {
            get
            {
                return groupsList;
            }
            set
            {
                groupsList = value;
            }

        }

        /// <summary>
        /// A stored 0 reads as 1. A new rule therefore reports location 1 until a real location is
        /// set, while the field itself keeps 0.
        /// </summary>
        public long FromObject
        {
            get
            {
                if (fromobject == 0)
                {
                    return 1;
                }
                return fromobject;
            }
            set
            {
                fromobject = value;
            }
        }

        /// <summary>
        /// Same rule as FromObject: an unset target reads as location 1.
        /// </summary>
        public long ToObject
        {
            get
            {
                if (toobject == 0)
                {
                    return 1;
                }
                return toobject;
            }
            set
            {
                toobject = value;
            }
        }
    }
}
