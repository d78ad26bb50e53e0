/*
 * Builds a modal form that edits the shared customer-screen settings. The constructor loads each
 * control from the live settings object and lays the controls out under section headings in a
 * two-column grid inside a scrolled window. ShowModal snapshots the settings and lets the user
 * preview changes repeatedly, each time writing the controls into the live object and running a
 * demo. On Ok it saves the configuration, and any other response restores the snapshot. Preview is
 * the single place that maps controls back to settings, so it must stay the inverse of the loading
 * code in the constructor, above all for the monitor combo indexes.
 */
using System;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;
using Warehouse.Presentation.OS;
using ValtaTro.Addins;
using UI = App.Resources.StringTable;

namespace AccessRestrictions
{
    /// <summary>
    /// Configuration dialog for the customer-facing screen (consumer window + presentation screen).
    /// </summary>
    public sealed class CustomerScreenDialog : Dialog
    {
        /// <summary>
        /// Custom response id for the try button. Built-in GTK ResponseType values are negative, so
        /// this value cannot clash with them and ShowModal can tell it apart and loop.
        /// </summary>
        private const int ResponseTry = 100;

        /// <summary>
        /// Holds the live CustomerScreenConfig.Instance rather than a copy, so Preview changes what
        /// the rest of the program reads at once. It must not be null when the dialog is built,
        /// because the constructor reads from it.
        /// </summary>
        private readonly CustomerScreenConfig settings;
        private readonly ComboBoxText cboMonitor = new ComboBoxText { Name = UI.GetString487(), Hexpand = true };
        private readonly ComboBoxText cboTheme = new ComboBoxText { Name = UI.GetString488(), Hexpand = true };
        private readonly Entry txtImages = new Entry { Name = UI.GetString489(), Hexpand = true };
        /// <summary>
        /// Slide interval spinner limited to 3 to 600 seconds in steps of 1.
        /// </summary>
        private readonly SpinButton spnSlide = new SpinButton(3, 600, 1) { Name = UI.GetString490() };
        private readonly Entry txtLogo = new Entry { Name = UI.GetString491(), Hexpand = true };
        private readonly CheckButton chkFooter = new CheckButton { Name = UI.GetString492() };
        private readonly Entry txtFacebook = new Entry { Name = UI.GetString493(), Hexpand = true };
        private readonly Entry txtInstagram = new Entry { Name = UI.GetString494(), Hexpand = true };
        private readonly Entry txtWhatsApp = new Entry { Name = UI.GetString495(), Hexpand = true };
        private readonly Entry txtQrText = new Entry { Name = UI.GetString496(), Hexpand = true };
        private readonly Entry txtQrImage = new Entry { Name = UI.GetString497(), Hexpand = true };
        private readonly Entry txtQrCaption = new Entry { Name = UI.GetString498(), Hexpand = true };
        private readonly Entry txtWelcome = new Entry { Name = UI.GetString499(), Hexpand = true };
        private readonly Entry txtThanks = new Entry { Name = UI.GetString500(), Hexpand = true };
        /// <summary>
        /// Thank-you duration spinner limited to 2 to 120 seconds in steps of 1.
        /// </summary>
        private readonly SpinButton spnThanks = new SpinButton(2, 120, 1) { Name = UI.GetString501() };

        public CustomerScreenDialog()
        {
            settings = CustomerScreenConfig.Instance;

            Title = Translator.GetString(UI.GetString502());
            Modal = true;
            TransientFor = ComponentHelper.TopWindow;
            DefaultWidth = 620;

            var grid = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginStart = 12, MarginEnd = 12, MarginTop = 12, MarginBottom = 6 };
            int row = 0;

            AddSection(Translator.GetString(UI.GetString503()), ref grid, ref row);

            cboMonitor.AppendText(Translator.GetString(UI.GetString504()));
            cboMonitor.AppendText(Translator.GetString(UI.GetString505()));
            for (int i = 0; i < ScreenInfo.MonitorCount; i++)
            {
                var geo = ScreenInfo.MonitorGeometry(i);
                cboMonitor.AppendText(string.Format(Translator.GetString(UI.GetString506()), i + 1, geo.Width, geo.Height));
            }
            int monitorValue = settings.CustomerScreenMonitor;
            // Combo index 0 means off, 1 means window, and 2 onward are the monitors in order. For
            // example, a stored value of 1 with two monitors selects index 3. A stored value of 5
            // with only two monitors falls back to 0 (off), as does any negative value other than
            // -2.
            cboMonitor.Active = monitorValue == CustomerScreenConfig.MonitorWindow ? 1 : (monitorValue >= 0 && monitorValue < ScreenInfo.MonitorCount ? monitorValue + 2 : 0);
            AddRow(Translator.GetString(UI.GetString507()), cboMonitor, ref grid, ref row);

            cboTheme.AppendText(Translator.GetString(UI.GetString508()));
            cboTheme.AppendText(Translator.GetString(UI.GetString509()));
            // Index 0 is dark and 1 is light; Preview reads the theme back as dark for any index
            // other than 1.
            cboTheme.Active = settings.CustomerScreenDark ? 0 : 1;
            AddRow(Translator.GetString(UI.GetString510()), cboTheme, ref grid, ref row);

            AddSection(Translator.GetString(UI.GetString511()), ref grid, ref row);
            txtImages.Text = settings.CustomerScreenImagesFolder ?? string.Empty;
            txtImages.PlaceholderText = Translator.GetString(UI.GetString512());
            AddRow(Translator.GetString(UI.GetString513()), WithFileBrowse(txtImages, ChooseImagesFolder), ref grid, ref row);
            // Raises stored values below the spinner's minimum of 3 so the control starts in
            // range.
            spnSlide.Value = Math.Max(3, settings.CustomerScreenSlideSeconds);
            AddRow(Translator.GetString(UI.GetString514()), spnSlide, ref grid, ref row);

            AddSection(Translator.GetString(UI.GetString515()), ref grid, ref row);
            chkFooter.Label = Translator.GetString(UI.GetString516());
            chkFooter.Active = settings.CustomerScreenShowFooter;
            // The footer checkbox carries its own label, so it spans both grid columns instead of
            // going through AddRow.
            grid.Attach(chkFooter, 0, row++, 2, 1);
            txtLogo.Text = settings.CustomerScreenLogo ?? string.Empty;
            txtLogo.PlaceholderText = Translator.GetString(UI.GetString517());
            AddRow(Translator.GetString(UI.GetString518()), WithFileBrowse(txtLogo, ChooseLogo), ref grid, ref row);
            txtFacebook.Text = settings.CustomerScreenFacebook ?? string.Empty;
            AddRow(UI.GetString519(), txtFacebook, ref grid, ref row);
            txtInstagram.Text = settings.CustomerScreenInstagram ?? string.Empty;
            AddRow(UI.GetString520(), txtInstagram, ref grid, ref row);
            txtWhatsApp.Text = settings.CustomerScreenWhatsApp ?? string.Empty;
            AddRow(UI.GetString521(), txtWhatsApp, ref grid, ref row);

            AddSection(Translator.GetString(UI.GetString522()), ref grid, ref row);
            txtQrText.Text = settings.CustomerScreenQrText ?? string.Empty;
            txtQrText.PlaceholderText = Translator.GetString(UI.GetString523());
            AddRow(Translator.GetString(UI.GetString524()), txtQrText, ref grid, ref row);
            txtQrImage.Text = settings.CustomerScreenQrImage ?? string.Empty;
            txtQrImage.PlaceholderText = Translator.GetString(UI.GetString525());
            AddRow(Translator.GetString(UI.GetString526()), WithFileBrowse(txtQrImage, ChooseQrImage), ref grid, ref row);
            txtQrCaption.Text = settings.CustomerScreenQrCaption ?? string.Empty;
            AddRow(Translator.GetString(UI.GetString527()), txtQrCaption, ref grid, ref row);

            AddSection(Translator.GetString(UI.GetString528()), ref grid, ref row);
            txtWelcome.Text = settings.CustomerScreenWelcome ?? string.Empty;
            txtWelcome.PlaceholderText = Translator.GetString(UI.GetString529());
            AddRow(Translator.GetString(UI.GetString529()), txtWelcome, ref grid, ref row);
            txtThanks.Text = settings.CustomerScreenThanks ?? string.Empty;
            txtThanks.PlaceholderText = Translator.GetString(UI.GetString530());
            AddRow(Translator.GetString(UI.GetString531()), txtThanks, ref grid, ref row);
            // Same lower clamp as the slide spinner, here to the minimum of 2.
            spnThanks.Value = Math.Max(2, settings.CustomerScreenThanksSeconds);
            AddRow(Translator.GetString(UI.GetString532()), spnThanks, ref grid, ref row);

            var note = new Label { Text = Translator.GetString(UI.GetString533()), Xalign = 0, Wrap = true, MarginTop = 8 };
            note.AddCssClass(UI.GetString534());
            grid.Attach(note, 0, row++, 2, 1);

            // The grid grows to its natural height up to 640 pixels, after which only vertical
            // scrolling is offered.
            var scrolled = new ScrolledWindow { Child = grid, PropagateNaturalHeight = true, MaxContentHeight = 640 };
            scrolled.SetPolicy(PolicyType.Never, PolicyType.Automatic);
            ContentArea.Append(scrolled);

            // The buttons run try (returning ResponseTry), cancel, then ok. Ok is the default
            // response, so activating the default leads to saving.
            AddButton(Translator.GetString(UI.GetString535()), ResponseTry).Name = UI.GetString536();
            AddButton(Translator.GetString(UI.GetString19()), (int)ResponseType.Cancel);
            AddButton(Translator.GetString(UI.GetString62()), (int)ResponseType.Ok).Name = UI.GetString537();
            DefaultResponse = ResponseType.Ok;
        }

        /// <summary>
        /// Puts an entry and a browse button in one horizontal box so they fit the grid's single
        /// value column. Clicking the button runs the given chooser, which writes its result back
        /// into the entry.
        /// </summary>
        private static Widget WithFileBrowse(Entry entry, Action chooseAction)
        {
            var row = new Box(Orientation.Horizontal, 4) { Hexpand = true };
            var browse = new Button { Label = UI.GetString538() };
            browse.Clicked += (o, x) => chooseAction();
            row.Append(entry);
            row.Append(browse);
            return row;
        }

        private void ChooseImagesFolder()
        {
            // The current text is offered as the starting folder, and the entry stays unchanged
            // when the chooser is cancelled.
            if (PresentationDomain.OSIntegration.ChooseFolder(Translator.GetString(UI.GetString513()), txtImages.Text, out string path))
                txtImages.Text = path;
        }

        private void ChooseLogo()
        {
            ChooseFile(txtLogo);
        }

        private void ChooseQrImage()
        {
            ChooseFile(txtQrImage);
        }

        /// <summary>
        /// Shared by the logo and QR image choosers. The filter lists every picture extension the
        /// form helper supports, each with the same prefix, and the entry changes only when a file
        /// was chosen.
        /// </summary>
        private static void ChooseFile(Entry target)
        {
            var filter = new FileChooserFilter
            {
                Name = Translator.GetString(UI.GetString539()),
                FileMasks = FormHelper.GetAllSupportedPictureExtensions().Select(x => UI.GetString703() + x).ToArray()
            };
            if (PresentationDomain.OSIntegration.ChooseFileForOpen(Translator.GetString(UI.GetString540()), null, out string path, filter))
                target.Text = path;
        }

        private void Preview()
        {
            // This is the inverse of the constructor's mapping. An index of 0 or below (including
            // -1 when nothing is selected) becomes MonitorOff, 1 becomes MonitorWindow, and index
            // n from 2 upward becomes monitor n - 2, so index 3 stores monitor 1.
            int monitorIndex = cboMonitor.Active;
            settings.CustomerScreenMonitor = monitorIndex <= 0 ? CustomerScreenConfig.MonitorOff : (monitorIndex == 1 ? CustomerScreenConfig.MonitorWindow : monitorIndex - 2);
            settings.CustomerScreenDark = cboTheme.Active != 1;
            // Text values are trimmed before storing, so an entry holding only spaces is stored as
            // an empty string.
            settings.CustomerScreenImagesFolder = txtImages.Text.Trim();
            settings.CustomerScreenSlideSeconds = spnSlide.ValueAsInt;
            settings.CustomerScreenShowFooter = chkFooter.Active;
            settings.CustomerScreenLogo = txtLogo.Text.Trim();
            settings.CustomerScreenFacebook = txtFacebook.Text.Trim();
            settings.CustomerScreenInstagram = txtInstagram.Text.Trim();
            settings.CustomerScreenWhatsApp = txtWhatsApp.Text.Trim();
            settings.CustomerScreenQrText = txtQrText.Text.Trim();
            settings.CustomerScreenQrImage = txtQrImage.Text.Trim();
            settings.CustomerScreenQrCaption = txtQrCaption.Text.Trim();
            settings.CustomerScreenWelcome = txtWelcome.Text.Trim();
            settings.CustomerScreenThanks = txtThanks.Text.Trim();
            settings.CustomerScreenThanksSeconds = spnThanks.ValueAsInt;
        }

        /// <summary>
        /// Registers the dialog as a modal dialog for the length of the call, and always
        /// unregisters and hides it on exit, even when saving throws. Destroying the dialog is left
        /// to the caller.
        /// </summary>
        public ResponseType ShowModal()
        {
            DialogBase.PushModalDialog(this, UI.GetString541());
            // The backup is taken before the first Preview, so cancelling after several tries
            // restores the values as they were when the dialog opened.
            CustomerScreenConfig backup = settings.Snapshot();
            try
            {
                ResponseType response;
                // Each try applies the current controls to the live settings, runs a demo, then
                // shows the dialog again; only a different response leaves the loop.
                while ((response = (ResponseType)WidgetCompat.Run(this)) == (ResponseType)ResponseTry)
                {
                    Preview();
                    CustomerScreenController.RunDemo();
                }
                if (response == ResponseType.Ok)
                {
                    // Ok applies the controls once more because the user may have edited them
                    // after the last try.
                    Preview();
                    BusinessDomain.AppConfiguration.Save(false);
                }
                else
                {
                    // Any response other than Ok, including closing the window, copies the backup
                    // values into the live settings.
                    backup.CopyFrom(settings);
                }
                // Runs on both branches, so the screen shows either the saved or the restored
                // settings.
                CustomerScreenController.Refresh();
                return response;
            }
            finally
            {
                DialogBase.PopModalDialog(this, UI.GetString541());
                Hide();
            }
        }

        /// <summary>
        /// Places a left-aligned label in column 0 and the widget in column 1 of the current row,
        /// then moves row on by one.
        /// </summary>
        private void AddRow(string labelText, Widget widget, ref Grid grid, ref int row)
        {
            grid.Attach(new Label { Text = labelText, Xalign = 0 }, 0, row, 1, 1);
            grid.Attach(widget, 1, row, 1, 1);
            row++;
        }

        private void AddSection(string title, ref Grid grid, ref int row)
        {
            // Headings after the first get an 8-pixel gap above them to separate the sections.
            var label = new Label { Xalign = 0, MarginTop = row == 0 ? 0 : 8 };
            // The translated title is escaped before it is wrapped in the markup strings, so
            // characters such as < or & in a translation cannot break the markup.
            label.Markup = UI.GetString542() + GLib.Markup.EscapeText(title) + UI.GetString543();
            grid.Attach(label, 0, row++, 2, 1);
        }
    }
}
