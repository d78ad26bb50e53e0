/*
 * Collects a date, an output directory and a location for an export. Directory and location are
 * prefilled from two config entries and written back to them on OK. The constructor loads the
 * Glade layout, restores the stored directory (or the user's documents folder) and the stored
 * location, then calls Initialize. The three text fields are read-only. Each pick handler sets
 * both the visible text and the matching public field (Date, Directory, Location), and the caller
 * reads those fields afterwards. OK refuses an empty date, and only after that check does it store
 * the directory and location.
 */
using System;
using App.Text;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
    public class ExportParamsDialog : DialogBase
    {
        /// <summary>
        /// These are config key names, public static fields rather than constants, so other code
        /// can read or reassign them.
        /// </summary>
        public static string LAST_DIRECTORY = "PeldevioExport_LastDirectory";
        public static string LAST_LOCATION = "PeldevioExport_LastLocation";
        private ConfigEntry lastDirectory;
        private ConfigEntry lastLocation;

        /// <summary>
        /// Date stays DateTime.MinValue until a date is picked. BtnPickDate_Clicked relies on that
        /// value to decide whether to preset the chooser.
        /// </summary>
        public DateTime Date;
        public string Directory;
        public string Location;

        [Gtk.Builder.Object]
        protected Dialog dlgExportParam;
        [Gtk.Builder.Object]
        protected Label lblDate;
        [Gtk.Builder.Object]
        protected Entry txtDate;
        [Gtk.Builder.Object]
        protected Button btnPickDate;
        [Gtk.Builder.Object]
        protected Label lblDirectory;
        [Gtk.Builder.Object]
        protected Entry txtDirectory;
        [Gtk.Builder.Object]
        protected Button btnPickDirectory;
        [Gtk.Builder.Object]
        protected Label lblLocation;
        [Gtk.Builder.Object]
        protected Entry txtLocation;
        [Gtk.Builder.Object]
        protected Button btnPickLocation;
        [Gtk.Builder.Object]
        protected Button btnOK;
        [Gtk.Builder.Object]
        protected Button btnCancel;

        public ExportParamsDialog()
        {
            ComponentHelper.LoadLocalGlade(this, "A.N.glade", StringTable.GetString365());


            // A missing entry or an empty stored value falls back to the documents folder, so both
            // branches set Directory and the text field to the same string.
            lastDirectory = ConfigEntry.GetByName(LAST_DIRECTORY, 1);

            if (lastDirectory != null && !string.IsNullOrEmpty(lastDirectory.Value))
            {
                txtDirectory.Text = lastDirectory.Value;
                Directory = lastDirectory.Value;
            }
            else
            {
                txtDirectory.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                Directory = txtDirectory.Text;
            }


            lastLocation = ConfigEntry.GetByName(LAST_LOCATION, 1);
            // Unlike the directory, the location has no fallback. Without an entry, Location stays
            // null and the field stays empty, while an entry with an empty value is copied as it
            // is.
            if (lastLocation != null)
            {
                Location = lastLocation.Value;
                txtLocation.Text = lastLocation.Value;
            }

            btnOK.SetChildImage(Warehouse.Presentation.FormHelper.LoadImage(StringTable.GetString60(), 24, 24));
            btnCancel.SetChildImage(Warehouse.Presentation.FormHelper.LoadImage(StringTable.GetString61(), 24, 24));


            Initialize();

            dlgExportParam.SetSizeRequest(300, 120);
        }

        public override Dialog DialogControl
        {
            get
            {
                return dlgExportParam;
            }
        }

        protected override void InitializeForm()
        {
            btnPickDate.Clicked += BtnPickDate_Clicked;
            btnPickDirectory.Clicked += BtnPickDirectory_Clicked;
            btnPickLocation.Clicked += BtnPickLocation_Clicked;

            base.InitializeForm();

            InitializeFormStrings();
        }

        private void BtnPickDate_Clicked(object sender, EventArgs e)
        {
            // Opens the chooser preset to the last picked date, or with no preset while Date is
            // still MinValue. A cancelled chooser leaves both the field and Date unchanged.
            ChooseDate ds =
                Date == DateTime.MinValue ?
                    new ChooseDate() :
                    new ChooseDate(Date);

            if (ds.Run() == ResponseType.Ok)
            {
                // The field shows the date formatted by BusinessDomain, while Date keeps
                // Selection.Date, which is the date part without a time of day.
                txtDate.Text = BusinessDomain.GetFormattedDate(ds.Selection.Date);
                Date = ds.Selection.Date;
            }
        }
        private void BtnPickDirectory_Clicked(object sender, EventArgs e)
        {
            using (FileChooserDialog diag = new FileChooserDialog(Translator.GetString("Export to directory"), null, FileChooserAction.SelectFolder,
                Translator.GetString("Cancel"), ResponseType.Cancel, Translator.GetString("Select"), ResponseType.Ok))
            {
                // The folder chooser opens in the current Directory, so a second pick starts where
                // the previous one ended.
                FileChooserCompat.SetCurrentFolder(diag, Directory);

                if (WidgetCompat.Run(diag) == (int)ResponseType.Ok)
                {
                    Directory = FileChooserCompat.GetFilename(diag);
                    txtDirectory.Text = Directory;
                }

                // Destroy removes the GTK dialog window; the using block then disposes the managed
                // wrapper.
                diag.Destroy();
            }
        }

        private void BtnPickLocation_Clicked(object sender, EventArgs e)
        {
            using (ChooseEditLocation cel = new ChooseEditLocation())
            {
                // Only the first selected location's name is kept. Pressing OK with nothing
                // selected changes neither the field nor Location.
                if (cel.Run() == ResponseType.Ok && cel.SelectedItems.Length != 0)
                {
                    txtLocation.Text = cel.SelectedItems[0].Name;
                    Location = cel.SelectedItems[0].Name;
                }
            }
        }

        protected override void InitializeFormStrings()
        {
            dlgExportParam.Title = Translator.GetString("Peldevio export parameters");

            lblDate.Text = Translator.GetString("Date:");
            lblDirectory.Text = Translator.GetString("Directory:");
            lblLocation.Text = Translator.GetString("Location:");

            btnOK.SetChildLabelText(Translator.GetString("Ok"));
            btnCancel.SetChildLabelText(Translator.GetString("Cancel"));

            // The entries are non-editable so their text can only come from the pick handlers,
            // which keeps the shown text and the public fields in step.
            txtDate.IsEditable = false;
            txtDirectory.IsEditable = false;
            txtLocation.IsEditable = false;
        }

        protected void btnOK_Clicked(object o, EventArgs args)
        {
            // Only the date is required; directory and location are saved whatever they hold.
            if (string.IsNullOrEmpty(txtDate.Text))
            {
                Warehouse.Presentation.Dialogs.MessageError.ShowDialog(Translator.GetString("Date field is empty. Please select a date."),
                    ErrorSeverity.Error, null, MessageButtons.OK);

                return;
            }

            // The loaded entries (null if none existed) are passed along with their keys and new
            // values. This runs only after the date check, so a rejected OK stores nothing.
            ExportSettings.SaveConfigEntry(lastDirectory, LAST_DIRECTORY, Directory);
            ExportSettings.SaveConfigEntry(lastLocation, LAST_LOCATION, Location);

            dlgExportParam.Respond(ResponseType.Ok);
        }
        protected void btnCancel_Clicked(object o, EventArgs args)
        {
            dlgExportParam.Respond(ResponseType.Cancel);
        }
    }
}
