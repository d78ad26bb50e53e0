/*
 * Shows the current license state and allows a new license to be added. InitializeForm builds the
 * whole widget tree in code, and the section builders store the labels that Refresh later fills.
 * Refresh re-validates and reloads the license through LicenseManager, sets the headline, status,
 * details, machine code and add-button style, then rebuilds the module list. It runs once during
 * setup and again after a successful activation in AddLicenseDialog. That activation also sets
 * licenseAdded, which the Close button reads to offer a restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using Warehouse.Business.Licensing;
using Warehouse.Business;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Licensing
{
    public class LicenseInfoDialog : DialogBase
    {
        private const string OkColor = "#2e7d32";
        private const string WarningColor = "#b26a00";
        private const string ErrorColor = "#c0392b";
        /// <summary>
        /// Remaining days at or below this count are drawn in the warning color; 30 warns, 31 does
        /// not.
        /// </summary>
        private const int ExpiryWarningDays = 30;

        private Gtk.Dialog dlg;
        private Label lblStatus;
        private Label lblHeadline;
        private Label lblType;
        private Label lblProduct;
        private Label lblClient;
        private Label lblValidity;
        private Label lblMachineCode;
        private ListBox lstModules;
        private Button btnAddLicense;
        /// <summary>
        /// Set only when AddLicenseDialog returned Ok, and never cleared while this dialog lives.
        /// </summary>
        private bool licenseAdded;

        public LicenseInfoDialog()
        {
            Initialize();
        }

        public override Gtk.Dialog DialogControl { get { return dlg; } }
        protected override bool SaveDialogSettings { get { return false; } }

        protected override void InitializeForm()
        {
            dlg = new Gtk.Dialog
            {
                Modal = true,
                TransientFor = PresentationDomain.MainForm?.Window,
                DefaultWidth = 640,
                DefaultHeight = 600,
                Title = Translator.GetString("License information")
            };

            var page = new Box(Orientation.Vertical, 12)
            {
                MarginTop = 12,
                MarginBottom = 12,
                MarginStart = 12,
                MarginEnd = 12,
                Vexpand = true
            };

            page.Append(CreateHeaderSection());
            page.Append(CreateDetailsSection());

            page.Append(CreateSubheading(Translator.GetString("License Modules")));

            lstModules = new ListBox
            {
                SelectionMode = SelectionMode.None,
                ActivateOnSingleClick = true
            };
            // Only rows with a description are made activatable in UpdateModules. The null and
            // empty check repeats that rule for rows whose data lacks a consumer.
            lstModules.ListRowActivated += (sender, e) =>
            {
                var consumer = e.Row.Data["consumer"] as ILicenseConsumer;
                if (consumer != null && !String.IsNullOrEmpty(consumer.Description))
                {
                    Message.ShowDialog(consumer.Name, "License Module", consumer.Description, "details", MessageButtons.Ok);
                }
            };
            var scrolled = new ScrolledWindow
            {
                Vexpand = true,
                HscrollbarPolicy = PolicyType.Never
            };
            scrolled.Child = lstModules;
            // A width of -1 keeps the natural width; 180 sets the minimum height of the module
            // list.
            scrolled.SetSizeRequest(-1, 180);
            page.Append(new Frame { Child = scrolled, Vexpand = true });

            page.Append(CreateFooter());

            dlg.ContentArea.Append(page);

            base.InitializeForm();
            // Refresh needs every label and the module list created above, so it has to stay after
            // the section builders.
            Refresh();
        }

        /// <summary>
        /// Left empty because every string is translated as its widget is created.
        /// </summary>
        protected override void InitializeFormStrings()
        {
        }

        private static Button CreateIconButton(string imageFileName, string buttonText)
        {
            var box = new Box(Orientation.Horizontal, 4) { Halign = Align.Center };
            box.Append(FormHelper.LoadImage(imageFileName, 24, 24));
            box.Append(new Label(buttonText));
            var button = new Button { Child = box, WidthRequest = 120, HeightRequest = 34 };
            return button;
        }

        private static Label CreateSectionTitle(string text)
        {
            var title = new Label(text)
            {
                Xalign = 0
            };
            title.AddCssClass("heading");
            return title;
        }

        private static Label CreateSubheading(string text)
        {
            return new Label
            {
                Xalign = 0,
                Markup = "<b>" + GLib.Markup.EscapeText(text) + "</b>"
            };
        }

        /// <summary>
        /// The text is always escaped, and the flag only decides whether it is wrapped in bold. The
        /// color goes in unescaped, so only the color constants are passed. Markup(ErrorColor,
        /// "A&amp;B") gives "&lt;span
        /// foreground='#c0392b'&gt;&lt;b&gt;A&amp;amp;B&lt;/b&gt;&lt;/span&gt;".
        /// </summary>
        private static string Markup(string color, string text, bool escape = true)
        {
            text = GLib.Markup.EscapeText(text);
            return "<span foreground='" + color + "'>" + (escape ? "<b>" + text + "</b>" : text) + "</span>";
        }

        private Widget CreateHeaderSection()
        {
            var box = new Box(Orientation.Horizontal, 12);
            box.Append(FormHelper.LoadImage("Actions.lock.png", 48, 48));

            var textBox = new Box(Orientation.Vertical, 2)
            {
                Hexpand = true,
                Valign = Align.Center
            };
            // Left empty here; Refresh writes the headline markup.
            lblHeadline = new Label
            {
                Xalign = 0,
                Wrap = true
            };
            textBox.Append(lblHeadline);
            textBox.Append(CreateSectionTitle(
                string.Format(Translator.GetString("MimeLix POS, {0} license."), DataHelper.ProductFullName, DataHelper.CompanyName) + "\n" +
                string.Format(Translator.GetString("POSES version {0} ({1})"), BusinessDomain.ApplicationVersionString, BusinessDomain.GetFormattedDate(BusinessDomain.ApplicationVersionDate))));
            box.Append(textBox);

            // Also filled by Refresh, with the status text in the status color.
            lblStatus = new Label
            {
                Valign = Align.Center
            };
            box.Append(lblStatus);

            return box;
        }

        private Widget CreateDetailsSection()
        {
            var grid = new Grid
            {
                ColumnSpacing = 16,
                RowSpacing = 8,
                MarginTop = 12,
                MarginBottom = 12,
                MarginStart = 12,
                MarginEnd = 12
            };

            var row = 0;
            // The local function shares the row counter, so rows land in call order: Type is row 0
            // and the machine-code box is row 4. Column 0 holds the caption and column 1 the
            // value.
            void AddRow(string caption, Widget widget)
            {
                var captionLabel = CreateSectionTitle(caption);
                captionLabel.Valign = Align.Center;
                grid.Attach(captionLabel, 0, row, 1, 1);
                grid.Attach(widget, 1, row, 1, 1);
                row++;
            }

            // The assignment inside the argument stores the label in its field for Refresh while
            // it is also placed in the grid.
            AddRow(Translator.GetString("Type:"), lblType = CreateValueLabel());
            AddRow(Translator.GetString("Product:"), lblProduct = CreateValueLabel());
            AddRow(Translator.GetString("Client:"), lblClient = CreateValueLabel());
            AddRow(Translator.GetString("Valid until:"), lblValidity = CreateValueLabel());

            // Machine code, with a copy action for support requests
            var machineBox = new Box(Orientation.Horizontal, 8) { Hexpand = true };
            lblMachineCode = new Label
            {
                Xalign = 0,
                Selectable = true
            };
            lblMachineCode.AddCssClass("caption");
            machineBox.Append(lblMachineCode);
            var btnCopy = new Button { Label = Translator.GetString("Copy"), Valign = Align.Center };
            // Copies the machine code as shown by Refresh. The 2000 ms timeout puts the caption
            // back, and returning false makes it run only once.
            btnCopy.Clicked += (o, a) =>
            {
                dlg.Clipboard.SetContent(new ContentProvider(new GLib.Value(lblMachineCode.Text)));
                btnCopy.Label = Translator.GetString("Copied");
                GLib.Timeout.Add(2000, () => { btnCopy.Label = Translator.GetString("Copy"); return false; });
            };
            machineBox.Append(btnCopy);
            AddRow(Translator.GetString("Machine code:"), machineBox);

            return new Gtk.Frame { Child = grid };
        }

        private Widget CreateFooter()
        {
            var box = new Box(Orientation.Horizontal, 6);

            var contactBox = new Box(Orientation.Vertical, 0) { Hexpand = true, Valign = Align.Center };
            contactBox.Append(CreateSectionTitle(Translator.GetString("Need help or additional licenses?")));
            contactBox.Append(new Label
            {
                Xalign = 0,
                Selectable = true,
                Text = string.Join("\n", new[] { DataHelper.ProductSupportEmail, DataHelper.CompanyWebSite }.Where(i => !String.IsNullOrWhiteSpace(i)))
            });
            box.Append(contactBox);

            btnAddLicense = CreateIconButton("Actions.save.png", Translator.GetString("Add License"));
            btnAddLicense.WidthRequest = 150;
            btnAddLicense.Clicked += OnAddLicenseClicked;
            box.Append(btnAddLicense);

            var btnClose = CreateIconButton("Actions.save.png", Translator.GetString("Close"));
            // The dialog is answered first. The restart prompt appears only if a license was
            // activated while this dialog was open, and the restart is queued only on Yes.
            btnClose.Clicked += (o, a) =>
            {
                dlg.Respond(ResponseType.Close);
                if (licenseAdded && Message.ShowDialog(
                        Translator.GetString("License information"),
                        "Actions.lock.png",
                        Translator.GetString("The license was updated. Please restart the application for it to take effect."),
                        "Restart now",
                        MessageButtons.YesNo) == ResponseType.Yes)
                {
                    PresentationDomain.QueueRestart();
                }
            };
            box.Append(btnClose);

            // Focus goes to Close each time the dialog is shown, not to Add License.
            dlg.Shown += (o, a) => btnClose.GrabFocus();
            return box;
        }

        private void Refresh()
        {
            // Validation runs before loading, so the info read next reflects the checked license.
            LicenseManager.ValidateCurrentLicense();
            var info = LicenseManager.LoadCurrentLicense();

            string headline, detailText, statusColor;
            string[] details;

            if (info.IsDemo)
            {
                headline = Translator.GetString("Demo mode");
                detailText = Translator.GetString("Demo");
                statusColor = WarningColor;

                lblType.SetText(Translator.GetString("Demo"));
                lblProduct.SetText("—");
                lblClient.SetText("—");
                lblValidity.SetText("—");
            }
            else
            {
                lblType.SetText(info.TypeName);
                lblProduct.SetText(info.ProductName);
                lblClient.SetText(info.ClientId.ToString());

                if (info.HasExpiryDate())
                {
                    // The expiry date is rebuilt from today plus the remaining days. With days =
                    // -3 it is three days ago and the expired branch runs; days = 0 is also
                    // treated as expired.
                    var days = info.GetDaysRemaining();
                    var date = BusinessDomain.GetFormattedDate(DateTime.Today.AddDays(days));
                    if (days <= 0)
                    {
                        headline = Translator.GetString("License has expired");
                        detailText = Translator.GetString("Please renew your license to continue using all features.");
                        statusColor = ErrorColor;
                        lblValidity.Markup = Markup(ErrorColor, String.Format(Translator.GetString("Expired on {0}"), date), false);
                    }
                    else
                    {
                        headline = String.Format(Translator.GetString("Licensed until {0}"), date);
                        detailText = Translator.GetString("Your license is active.");
                        // With 10 days left the status and the validity text use the warning
                        // color. With 45 days the status is green and the validity text is plain
                        // escaped text.
                        statusColor = days <= ExpiryWarningDays ? WarningColor : OkColor;
                        var text = String.Format(Translator.GetString("{0} ({1} days left)"), date, days);
                        lblValidity.Markup = days <= ExpiryWarningDays ? Markup(WarningColor, text, false) : GLib.Markup.EscapeText(text);
                    }
                }
                else
                {
                    headline = Translator.GetString("License invalid");
                    detailText = Translator.GetString("Your license is active.");
                    statusColor = OkColor;
                    lblValidity.SetText(Translator.GetString("No valid license loaded."));
                }
            }

            lblHeadline.Markup = "<span size='x-large' weight='heavy'>" + GLib.Markup.EscapeText(headline) + "</span>";
            lblStatus.Markup = Markup(statusColor, detailText);

            details = LicenseManager.GetLicenseCode();
            // Joins every value from GetLicenseCode, while AddLicenseDialog uses only the first five.
            lblMachineCode.SetText(String.Join("-", details));
            // The add button is highlighted only in demo mode. It is removed otherwise, so a
            // refresh after activation drops the highlight.
            if (info.IsDemo)
                btnAddLicense.AddCssClass("suggested-action");
            else
                btnAddLicense.RemoveCssClass("suggested-action");

            UpdateModules();
        }

        private void UpdateModules()
        {
            // Removes every existing row so that repeated refreshes do not duplicate modules.
            while (true)
            {
                var firstChild = lstModules.FirstChild;
                if (firstChild == null) break;
                lstModules.Remove(firstChild);
            }

            var added = new System.Collections.Generic.HashSet<string>();
            // Consumers are sorted by translated name, and the first consumer for each name and
            // license type pair wins. Two "Reports"/"Pro" entries give one row, while
            // "Reports"/"Basic" gets its own.
            foreach (var consumer in BusinessDomain.AllLicenseConsumers.OrderBy(c => Translator.GetString(c.Name)))
            {
                if (!added.Add(consumer.Name + "|" + consumer.LicenseType)) continue;

                var row = new ListBoxRow
                {
                    Activatable = !String.IsNullOrEmpty(consumer.Description)
                };
                // Holds the consumer for the row-activated handler, which reads it back under the
                // same key.
                row.Data["consumer"] = consumer;
                row.TooltipText = consumer.Description;

                var rowBox = new Box(Orientation.Horizontal, 10) { MarginTop = 6, MarginBottom = 6, MarginStart = 10, MarginEnd = 10 };
                var textBox = new Box(Orientation.Vertical, 1) { Hexpand = true };
                textBox.Append(new Label
                {
                    Xalign = 0,
                    Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString(consumer.Name)) + "</b>"
                });
                if (!String.IsNullOrEmpty(consumer.LicenseType))
                    textBox.Append(CreateSectionTitle(String.Format(Translator.GetString("License type: {0}"), consumer.LicenseType)));
                rowBox.Append(textBox);
                rowBox.Append(new Label
                {
                    Valign = Align.Center,
                    Markup = GetStatusMarkup(consumer.Status)
                });

                row.Child = rowBox;
                lstModules.Append(row);
            }
        }

        private static string GetStatusMarkup(LicenseConsumerStatus status)
        {
            switch (status)
            {
                case LicenseConsumerStatus.Active: return Markup(OkColor, Translator.GetString("Active"));
                case LicenseConsumerStatus.Expired: return Markup(OkColor, Translator.GetString("Expired"));
                // Any status other than Active and Expired is shown as Demo in the warning color.
                default: return Markup(WarningColor, Translator.GetString("Demo"));
            }
        }

        private void OnAddLicenseClicked(object sender, EventArgs e)
        {
            // The registration dialog is disposed before the refresh. A Cancel or any non-Ok
            // answer leaves the flag and the display unchanged.
            using (var registration = new AddLicenseDialog())
            {
                if (registration.Run() != ResponseType.Ok)
                    return;
            }
            licenseAdded = true;
            Refresh();
        }

        /// <summary>
        /// Selectable and wrapping, so long license values can be copied and do not widen the grid.
        /// </summary>
        internal static Label CreateValueLabel()
        {
            var label = new Label
            {
                Xalign = 0,
                Hexpand = true,
                Wrap = true,
                Selectable = true
            };
            return label;
        }
    }
}
