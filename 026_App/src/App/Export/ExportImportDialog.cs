/*
 * Builds a modal GTK dialog with an activity tab and, unless a user restriction is on, a
 * configuration tab for the export/import settings read from BusinessDomain. The saved mode number
 * decides what the activity tab shows: modes 2 and 3 show the cloud panel and the sync button, and
 * the other modes show the file panel with a progress bar and console. File actions run on the
 * calling thread through RunSync and the Import/Export dispatchers. The cloud sync runs on a
 * worker task and posts its result back through PresentationDomain.Invoke. OnReportChanged redraws
 * the report when the static CloudSyncClient.ReportChanged event fires, when a sync ends and every
 * 30 seconds, and the event subscription is dropped when the dialog responds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Gtk;
using Newtonsoft.Json;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Licensing;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Export
{
    /// <summary>
    /// Every widget field stays null until InitializeForm builds the form. The configuration-tab
    /// fields stay null for good when the restriction hides that tab, so the methods that touch
    /// them either check for null or are only reachable from that tab.
    /// </summary>
    public class ExportImportDialog : DialogBase
    {
        // We set here the methods for loading of entries and starting the filling of forms.
        protected DatabaseExporter MethodFileXML { get; set; }

        /// <summary>
        /// The three helpers each receive the same three callbacks: progress, console line and
        /// message dialog.
        /// </summary>
        protected CloudSyncClient MethodCloudJSON { get; set; }

        protected StockTakingImporter MethodFileVersat { get; set; }

        private const string OkColor = "#2e7d32";

        private const string WarningColor = "#b26a00";

        private const string ErrorColor = "#c0392b";

        private const string MutedColor = "#8a8f98";

        /// <summary>
        /// Returned by DialogControl. OnReportChanged and AutoRefresh treat a null value as "form
        /// not built" and do nothing.
        /// </summary>
        private global::Gtk.Dialog dlg;
        private global::Gtk.Notebook notebook;
        private global::Gtk.Label lblTitle;
        private global::Gtk.Label lblMode;
        private global::Gtk.Label lblSummary;
        private global::Gtk.Label lblNext;
        private global::Gtk.Box boxCloud;
        private global::Gtk.ListBox lstStages;
        private global::Gtk.Expander expWarnings;
        private global::Gtk.Label lblWarnings;
        private global::Gtk.Box boxFile;
        private global::Gtk.Label lblFileInfo;
        private global::Gtk.ProgressBar progressbar;
        private global::Gtk.TextView textviewConsole;
        private global::Gtk.Button btnSync;
        private global::Gtk.Button btnImport;
        private global::Gtk.Button btnExport;
        private global::Gtk.Label lblAction;
        private global::Gtk.ComboBoxText cboMode;
        private global::Gtk.Label lblConfigInfo;
        private global::Gtk.Grid gridCloud;
        private global::Gtk.Entry txtUrl;
        private global::Gtk.Entry txtUser;
        private global::Gtk.Entry txtPassword;
        private global::Gtk.CheckButton chkShowPassword;
        private global::Gtk.Button btnTestConnection;
        private global::Gtk.Entry txtEntity;
        private global::Gtk.Button btnEntity;
        private global::Gtk.CheckButton chkDeleteOperations;
        private global::Gtk.CheckButton chkIncludeItems;
        private global::Gtk.CheckButton chkIncludeAllOperations;
        private global::Gtk.CheckButton chkIgnoreInternalPurchase;
        private global::Gtk.CheckButton chkUpdatePrices;
        private global::Gtk.Button btnSave;
        private global::Gtk.Label lblConfigStatus;
        /// <summary>
        /// Kept in a field so the same delegate instance is used both to subscribe to and to
        /// unsubscribe from the static ReportChanged event.
        /// </summary>
        private readonly Action<ExportReport> onReport;
        /// <summary>
        /// The last report handed to OnReportChanged. The timer refresh, Action_Save and the end of
        /// a manual sync redraw it again when no newer report exists.
        /// </summary>
        private ExportReport shownReport;
        /// <summary>
        /// True while a manual sync task is pending or while the displayed report is still running.
        /// Action_Sync returns at once while it is set.
        /// </summary>
        private bool syncing = false;

        public override Dialog DialogControl { get => dlg; }

        /// <summary>
        /// Fetched from BusinessDomain on every access and not cached here, so code that runs after
        /// Action_Save reloads the settings sees the new values.
        /// </summary>
        private static ExportImportConfig Config { get => BusinessDomain.GetExportImportConfig(); }

        /// <summary>
        /// Modes 2 and 3 are the cloud modes. Every visibility rule in ApplyModeContext and
        /// RefreshControlsState builds on this test.
        /// </summary>
        private static bool IsCloudMode(int mode) => mode == 2 || mode == 3;

        public ExportImportDialog()
        {
            onReport = PostReport;
            Initialize();
        }

        protected override void InitializeForm()
        {
            // The helpers are created before any widget exists. Their callbacks can still fire
            // safely because UpdateProgress and AppendConsoleLine check for missing widgets.
            MethodFileXML = new DatabaseExporter(UpdateProgress, AppendConsoleLine, ShowMessageDialog);
            MethodCloudJSON = new CloudSyncClient(UpdateProgress, AppendConsoleLine, ShowMessageDialog);
            MethodFileVersat = new StockTakingImporter(UpdateProgress, AppendConsoleLine, ShowMessageDialog);

            dlg = new Dialog()
            {
                Modal = true,
                TransientFor = PresentationDomain.MainForm?.Window,
                DefaultWidth = 820,
                DefaultHeight = 620
            };

            var content = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 8)
            {
                MarginTop = 12,
                MarginBottom = 12,
                MarginStart = 12,
                MarginEnd = 12,
                Vexpand = true
            };

            content.Append(BuildHeader());

            notebook = new global::Gtk.Notebook()
            {
                Vexpand = true
            };

            notebook.AppendPage(BuildActivityTab(), new global::Gtk.Label(Translator.GetString(StringTable.GetString86())));

            // When the restriction is On, the configuration tab is never built. The notebook then
            // has a single page, cboMode stays null, and LoadConfigValues returns early.
            if (BusinessDomain.RestrictionTree.GetRestriction(StringTable.GetString87()) != UserRestrictionState.On)
            {
                notebook.AppendPage(BuildConfigTab(), new global::Gtk.Label(Translator.GetString(StringTable.GetString88())));
            }

            content.Append(notebook);

            var buttons = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 6);
            // This empty expanding box pushes the close button to the right-hand edge.
            buttons.Append(new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 0) { Hexpand = true });
            var btnClose = CreateButton(StringTable.GetString61(), Translator.GetString(StringTable.GetString89()), out global::Gtk.Label _);
            btnClose.Clicked += Action_Close;
            buttons.Append(btnClose);

            content.Append(buttons);
            dlg.ContentArea.Append(content);
            dlg.Title = Translator.GetString(StringTable.GetString84());

            // Called only once dlg exists, so anything in the base class that reads DialogControl
            // gets the new dialog.
            base.InitializeForm();

            // The order matters. LoadConfigValues fills the configuration tab, ApplyModeContext
            // needs boxCloud, boxFile and the buttons built by BuildActivityTab, and the first
            // report is drawn before the subscription so no event arrives against an empty panel.
            LoadConfigValues();
            ApplyModeContext();
            // Shows whatever report the cloud client already holds. When none exists yet, an idle
            // report is shown instead of null.
            OnReportChanged(CloudSyncClient.CurrentReport ?? ExportReport.Idle());
            CloudSyncClient.ReportChanged += onReport;

            dlg.Response += OnDialogResponse;

            // The timer keeps firing every 30 seconds for as long as AutoRefresh returns true.
            GLib.Timeout.Add(30000, AutoRefresh);
        }

        protected override void InitializeFormStrings()
        {
        }

        /// <summary>
        /// Creates the image and label which form a toolbar button-content.
        /// </summary>
        private static global::Gtk.Button CreateButton(string imagePath, string text, out global::Gtk.Label label)
        {
            // The image and label are packed side by side and centred. The label comes back
            // through the out parameter so callers can change its text later.
            var container = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 4)
            {
                Halign = Align.Center
            };
            container.Append(FormHelper.LoadImage(imagePath, 24, 24));
            label = new global::Gtk.Label(text);
            container.Append(label);

            return new global::Gtk.Button()
            {
                Child = container,
                WidthRequest = 120,
                HeightRequest = 34
            };
        }

        /// <summary>
        /// Builds a left-aligned label with a secondary CSS class. It is used for the next-sync
        /// line and the stage durations.
        /// </summary>
        private static global::Gtk.Label Field(string text)
        {
            var label = new global::Gtk.Label(text)
            {
                Xalign = 0
            };
            label.AddCssClass(StringTable.GetString90());

            return label;
        }

        /// <summary>
        /// Only lblTitle and lblMode are kept in fields, because ApplyModeContext rewrites them
        /// whenever the saved mode changes.
        /// </summary>
        private global::Gtk.Widget BuildHeader()
        {
            var header = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 12);
            header.Append(FormHelper.LoadImage(StringTable.GetString91(), 48, 48));

            var textContainer = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 2)
            {
                Hexpand = true,
                Valign = Align.Center
            };

            lblTitle = new global::Gtk.Label()
            {
                Xalign = 0
            };
            textContainer.Append(lblTitle);

            lblMode = new global::Gtk.Label()
            {
                Xalign = 0,
                Wrap = true
            };
            lblMode.AddCssClass(StringTable.GetString90());
            textContainer.Append(lblMode);

            header.Append(textContainer);

            return header;
        }

        /// <summary>
        /// Uses the saved mode, not the combo selection. The activity tab therefore only changes
        /// after Action_Save, while RefreshControlsState reacts at once to the unsaved choice.
        /// </summary>
        private void ApplyModeContext()
        {
            int mode = Config.Mode;
            // Looks up the display name for the mode number. A null name becomes an empty string,
            // so the label never receives null.
            string modeName = ExportSettings.USED_FOR_LIST.Find(x => x.Key == mode).Value ?? string.Empty;

            // The translated title is escaped before being placed between the StringTable markup
            // pieces, so characters such as & in a translation cannot break the markup.
            lblTitle.Markup = StringTable.GetString92() + GLib.Markup.EscapeText(IsCloudMode(mode)
                ? Translator.GetString(StringTable.GetString94())
                : Translator.GetString(StringTable.GetString93())) + StringTable.GetString95();
            // The cloud URL is added to the mode name only in a cloud mode with a non-empty URL.
            // File modes show just the mode name.
            GtkExtensions.SetText(lblMode, (IsCloudMode(mode) && !string.IsNullOrEmpty(Config.UrlCloud))
                ? modeName + StringTable.GetString96() + Config.UrlCloud
                : modeName);

            // The two panels are mutually exclusive. For mode 3 the cloud panel and sync button
            // are shown, while import and export are hidden.
            boxCloud.Visible = IsCloudMode(mode);
            boxFile.Visible = !IsCloudMode(mode);
            btnSync.Visible = IsCloudMode(mode);
            // Import shows in modes 0, 1 and 5, and export in modes 0, 1, 4 and 5. For mode 4 only
            // the export button appears next to the file panel.
            btnImport.Visible = mode == 0 || mode == 1 || mode == 5;
            btnExport.Visible = mode == 0 || mode == 1 || mode == 4 || mode == 5;
            // Mode 1 gets its own file-information text. Every other mode, cloud ones included,
            // gets the second text.
            GtkExtensions.SetText(lblFileInfo, mode == 1
                ? Translator.GetString(StringTable.GetString98())
                : Translator.GetString(StringTable.GetString97()));
        }

        /// <summary>
        /// Both panels are built every time and only their visibility is switched later, so
        /// changing mode never has to recreate widgets.
        /// </summary>
        private global::Gtk.Widget BuildActivityTab()
        {
            var container = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 8)
            {
                MarginTop = 12,
                MarginBottom = 12,
                MarginStart = 12,
                MarginEnd = 12
            };

            // Cloud mode: summary, next automatic synchronization, the stages of the last one and the last warnings.
            boxCloud = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 8)
            {
                Vexpand = true
            };

            lblSummary = new global::Gtk.Label()
            {
                Xalign = 0,
                Wrap = true,
                Selectable = true
            };
            boxCloud.Append(lblSummary);

            lblNext = Field(string.Empty);
            boxCloud.Append(lblNext);

            // Rows are display-only, so selection is turned off. OnReportChanged replaces every
            // row on each refresh.
            lstStages = new global::Gtk.ListBox()
            {
                SelectionMode = SelectionMode.None
            };
            lstStages.AddCssClass(StringTable.GetString99());

            var stagesScroll = new global::Gtk.ScrolledWindow()
            {
                Vexpand = true,
                Child = lstStages,
                HscrollbarPolicy = PolicyType.Never
            };
            // A minimum height of 260 keeps several stage rows visible even when the warnings
            // expander is open.
            stagesScroll.SetSizeRequest(-1, 260);
            boxCloud.Append(stagesScroll);

            lblWarnings = new global::Gtk.Label()
            {
                Xalign = 0,
                Yalign = 0,
                Wrap = true,
                Selectable = true
            };
            var warningsScroll = new global::Gtk.ScrolledWindow()
            {
                Child = lblWarnings,
                HscrollbarPolicy = PolicyType.Never
            };
            warningsScroll.SetSizeRequest(-1, 120);
            // Starts with an empty caption. OnReportChanged sets the caption to the message count
            // and hides the expander when there is nothing to show.
            expWarnings = new global::Gtk.Expander(string.Empty)
            {
                Child = warningsScroll
            };
            boxCloud.Append(expWarnings);

            container.Append(boxCloud);

            // File modes: destination folder information and the progress/console outputs.
            boxFile = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 8)
            {
                Vexpand = true
            };

            lblFileInfo = new global::Gtk.Label()
            {
                Xalign = 0,
                Wrap = true
            };
            boxFile.Append(lblFileInfo);

            progressbar = new global::Gtk.ProgressBar()
            {
                ShowText = true
            };
            boxFile.Append(progressbar);

            // The console is read-only for the user. Text reaches it only through
            // AppendConsoleLine, RunSync and Action_Sync, and those last two clear it first.
            textviewConsole = new global::Gtk.TextView()
            {
                Editable = false,
                WrapMode = WrapMode.WordChar,
                Monospace = true
            };
            var consoleScroll = new global::Gtk.ScrolledWindow()
            {
                Vexpand = true,
                Child = textviewConsole
            };
            boxFile.Append(consoleScroll);

            container.Append(boxFile);

            // Buttons and the last result line (shared by both areas).
            var buttonsBox = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 6);
            // One result line for both panels. SetActionLabel writes to it, using error markup for
            // failures.
            lblAction = new global::Gtk.Label()
            {
                Xalign = 0,
                Hexpand = true,
                Wrap = true
            };
            buttonsBox.Append(lblAction);

            btnImport = CreateButton(StringTable.GetString100(), Translator.GetString(StringTable.GetString101()), out _);
            btnImport.Clicked += Action_ImportFile;
            buttonsBox.Append(btnImport);

            btnExport = CreateButton(StringTable.GetString81(), Translator.GetString(StringTable.GetString102()), out _);
            btnExport.Clicked += Action_ExportFile;
            buttonsBox.Append(btnExport);

            btnSync = CreateButton(StringTable.GetString103(), Translator.GetString(StringTable.GetString104()), out _);
            // The sync button is wider than the standard 120 set by CreateButton.
            btnSync.WidthRequest = 180;
            btnSync.AddCssClass(StringTable.GetString105());
            btnSync.Clicked += Action_Sync;
            buttonsBox.Append(btnSync);

            container.Append(buttonsBox);

            return container;
        }

        /// <summary>
        /// Describes the last (or current) synchronization in one line.
        /// </summary>
        public static string DescribeReport(ExportReport report)
        {
            if (report == null)
            {
                return Translator.GetString(StringTable.GetString106());
            }

            if (report.IsRunning)
            {
                var stage = report.Stages.FirstOrDefault(x => x.State == JobStatus.Running);

                return Translator.GetString(StringTable.GetString107()) + (stage != null ? StringTable.GetString108() + stage.Name : string.Empty);
            }

            string when = ResultTime(report.StartedAt);
            string kind = report.Automatic ? Translator.GetString(StringTable.GetString110()) : Translator.GetString(StringTable.GetString109());
            // A missing FinishedAt gives zero seconds. For example, a report started at 10:00:00
            // and finished at 10:01:30 gives 90 seconds, which ResultDuration turns into 1 minute
            // and 30 seconds.
            double duration = ((report.FinishedAt ?? report.StartedAt) - report.StartedAt).TotalSeconds;

            return string.Format(Translator.GetString(StringTable.GetString111()),
                                 when, kind, ResultName(report.Result).ToLower(CultureInfo.CurrentCulture), ResultDuration(duration));
        }

        /// <summary>
        /// A start time from today or yesterday is shown as a time inside a relative phrase. Any
        /// older date uses the full date-and-time pattern instead. Because this compares against
        /// DateTime.Today, the same report reads differently after midnight, which AutoRefresh
        /// picks up.
        /// </summary>
        private static string ResultTime(DateTime value)
        {
            string time = value.ToString(StringTable.GetString112(), CultureInfo.CurrentCulture);

            if (value.Date == DateTime.Today)
            {
                return string.Format(Translator.GetString(StringTable.GetString113()), time);
            }

            if (value.Date == DateTime.Today.AddDays(-1))
            {
                return string.Format(Translator.GetString(StringTable.GetString114()), time);
            }

            return value.ToString(StringTable.GetString115(), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Under 60 seconds, the seconds are shown through a format pattern. From 60 seconds up,
        /// whole minutes and leftover seconds are shown, both truncated: 125.7 seconds gives 2 and
        /// 5.
        /// </summary>
        private static string ResultDuration(double seconds)
        {
            if (seconds < 60)
            {
                return string.Format(Translator.GetString(StringTable.GetString117()), seconds.ToString(StringTable.GetString118(), CultureInfo.CurrentCulture));
            }

            return string.Format(Translator.GetString(StringTable.GetString116()), (int)(seconds / 60), (int)(seconds % 60));
        }

        /// <summary>
        /// Any status without its own case, including values added to JobStatus later, falls back
        /// to the default text.
        /// </summary>
        private static string ResultName(JobStatus result)
        {
            switch (result)
            {
                case JobStatus.Ok: return Translator.GetString(StringTable.GetString119());
                case JobStatus.Warning: return Translator.GetString(StringTable.GetString120());
                case JobStatus.Error: return Translator.GetString(StringTable.GetString121());
                case JobStatus.Running: return Translator.GetString(StringTable.GetString122());
                case JobStatus.Skipped: return Translator.GetString(StringTable.GetString123());
                default: return Translator.GetString(StringTable.GetString124());
            }
        }

        /// <summary>
        /// Only Ok, Warning and Error have their own colour. Running, Skipped and all other
        /// statuses share the default colour.
        /// </summary>
        private static string ResultColor(JobStatus result)
        {
            switch (result)
            {
                case JobStatus.Ok: return StringTable.GetString125();
                case JobStatus.Warning: return StringTable.GetString126();
                case JobStatus.Error: return StringTable.GetString127();
                default: return StringTable.GetString128();
            }
        }

        /// <summary>
        /// Running has no icon of its own and gets the default one. BuildStageRow shows a spinner
        /// for running stages, so this default only appears in the summary line.
        /// </summary>
        private static string StateIcon(JobStatus result)
        {
            switch (result)
            {
                case JobStatus.Ok: return StringTable.GetString129();
                case JobStatus.Warning: return StringTable.GetString130();
                case JobStatus.Error: return StringTable.GetString131();
                case JobStatus.Skipped: return StringTable.GetString132();
                default: return StringTable.GetString133();
            }
        }

        /// <summary>
        /// Does nothing until the dialog is built. Otherwise it stores the report and rebuilds
        /// every part of the cloud panel from it: summary, next-run line, stage rows, warnings and
        /// the sync button state.
        /// </summary>
        private void OnReportChanged(ExportReport report)
        {
            if (dlg == null)
            {
                return;
            }

            shownReport = report;
            string summary = GLib.Markup.EscapeText(DescribeReport(report));
            // A null or running report has no final result yet, so it gets plain bold-style
            // wrapping. Only finished reports get the coloured state icon after the summary.
            lblSummary.Markup = report == null || report.IsRunning
                ? StringTable.GetString134() + summary + StringTable.GetString138()
                : StringTable.GetString134() + summary + StringTable.GetString135() + ResultColor(report.Result)
                  + StringTable.GetString136() + StateIcon(report.Result) + StringTable.GetString137();

            // Next automatic synchronization (accounting mode only)
            DateTime? nextRun = Config.IsStationOnlineAccountingJSON() ? ExportStatusWidget.NextAutomaticSync : null;
            // A next-run time is shown only when it lies in the future. In the accounting mode
            // without such a time, the interval in whole minutes is shown instead. Every other
            // mode gets an empty line.
            GtkExtensions.SetText(lblNext, nextRun.HasValue && nextRun.Value > DateTime.Now
                ? string.Format(Translator.GetString(StringTable.GetString140()),
                                nextRun.Value.ToString(StringTable.GetString112(), CultureInfo.CurrentCulture))
                : Config.IsStationOnlineAccountingJSON()
                    ? string.Format(Translator.GetString(StringTable.GetString139()),
                                    (int)ExportStatusWidget.Interval.TotalMinutes, DataHelper.ProductName)
                    : string.Empty);

            // Stages of the last (or current) synchronization
            while (lstStages.FirstChild != null)
            {
                // Removing the first child until none is left empties the list before the rows are
                // rebuilt, so repeated refreshes never pile up duplicate rows.
                lstStages.Remove(lstStages.FirstChild);
            }

            // A null report is treated as having no stages and leaves the list empty.
            foreach (var stage in report?.Stages ?? new List<SyncStage>())
            {
                lstStages.Append(BuildStageRow(stage));
            }

            // Warnings and errors of the last synchronization
            var messages = new List<string>();
            // Each stage in error adds one line with its detail, and each warning adds one more
            // line. A failed stage with two warnings therefore adds three lines. Stage names,
            // details and warnings are escaped because the result is set as markup.
            foreach (var stage in report?.Stages ?? new List<SyncStage>())
            {
                if (stage.State == JobStatus.Error)
                {
                    messages.Add(StringTable.GetString141() + GLib.Markup.EscapeText(stage.Name) + StringTable.GetString142()
                                 + GLib.Markup.EscapeText(stage.Detail ?? string.Empty) + StringTable.GetString137());
                }

                foreach (string warning in stage.Warnings)
                {
                    messages.Add(StringTable.GetString143() + GLib.Markup.EscapeText(stage.Name) + StringTable.GetString142()
                                 + GLib.Markup.EscapeText(warning));
                }
            }

            // The caption shows the total line count. The expander is hidden when the count is
            // zero.
            expWarnings.Visible = messages.Count > 0;
            expWarnings.Label = string.Format(Translator.GetString(StringTable.GetString144()), messages.Count);
            lblWarnings.Markup = string.Join(StringTable.GetString80(), messages);

            // Keep the error warnings visible by default.
            if (report != null && report.Result == JobStatus.Error)
            {
                // Only ever expands. A finished report without errors leaves the expander as the
                // user last set it.
                expWarnings.Expanded = true;
            }

            // A running report, whether manual or automatic, keeps the sync button disabled. Any
            // report that is not running re-enables it.
            syncing = report?.IsRunning == true;
            btnSync.Sensitive = !syncing;
        }

        /// <summary>
        /// Builds one row: a state icon or spinner, the stage name, a detail text and, for finished
        /// stages, the duration.
        /// </summary>
        private static Widget BuildStageRow(SyncStage stage)
        {
            var row = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 10)
            {
                MarginTop = 6,
                MarginBottom = 6,
                MarginStart = 8,
                MarginEnd = 8
            };

            if (stage.State == JobStatus.Running)
            {
                // An animated spinner instead of a static icon for a stage which is being processed right now
                var spinner = new global::Gtk.Spinner()
                {
                    WidthRequest = 16,
                    HeightRequest = 16,
                    Halign = Align.Center,
                    Valign = Align.Center,
                    Spinning = true
                };

                // Same width as the state icon of all the other rows so the names stay aligned
                var spinnerBox = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 0)
                {
                    WidthRequest = 20
                };
                spinnerBox.Append(spinner);

                row.Append(spinnerBox);
            }
            else
            {
                // A fixed 20-pixel width keeps the stage names lined up with rows that show the
                // spinner instead.
                row.Append(new global::Gtk.Label()
                {
                    WidthRequest = 20,
                    Markup = StringTable.GetString145() + ResultColor(stage.State) + StringTable.GetString146() + StateIcon(stage.State) + StringTable.GetString95()
                });
            }

            var name = new global::Gtk.Label()
            {
                Xalign = 0,
                WidthRequest = 220,
                Markup = StringTable.GetString134() + GLib.Markup.EscapeText(stage.Name) + StringTable.GetString138()
            };
            row.Append(name);

            // Ok, Running and Skipped stages show their status name. Warning, Error and any other
            // state show the stage detail, or nothing when it is null.
            string text = stage.State == JobStatus.Ok || stage.State == JobStatus.Running || stage.State == JobStatus.Skipped
                ? ResultName(stage.State)
                : stage.Detail ?? string.Empty;

            if (stage.Warnings.Count > 0)
            {
                // The warning count is added after a separator only when there is already text. An
                // Ok stage with two warnings shows its status name, the separator and the
                // formatted count of 2.
                text = (string.IsNullOrEmpty(text) ? string.Empty : text + StringTable.GetString96())
                       + string.Format(Translator.GetString(StringTable.GetString147()), stage.Warnings.Count);
            }

            var detail = new global::Gtk.Label(text)
            {
                Xalign = 0,
                Hexpand = true,
                Ellipsize = Pango.EllipsizeMode.End,
                TooltipText = text
            };
            // Setting Markup replaces the plain text with the error wrapping. The tooltip keeps
            // the unescaped text.
            if (stage.State == JobStatus.Error)
            {
                detail.Markup = StringTable.GetString148() + GLib.Markup.EscapeText(text) + StringTable.GetString137();
            }
            else
            {
                detail.AddCssClass(StringTable.GetString90());
            }

            row.Append(detail);

            // A zero or negative duration is left out, and so is the duration of a stage still
            // running.
            if (stage.Seconds > 0 && stage.State != JobStatus.Running)
            {
                row.Append(Field(ResultDuration(stage.Seconds)));
            }

            return row;
        }

        /// <summary>
        /// Builds the configuration form. The values are filled in later by LoadConfigValues, and
        /// which controls show depends on the mode selected in the combo.
        /// </summary>
        private global::Gtk.Widget BuildConfigTab()
        {
            var container = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 10)
            {
                MarginTop = 12,
                MarginBottom = 12,
                MarginStart = 12,
                MarginEnd = 12
            };

            // Parameters are global - manageable by the administrator (user 1) only
            lblConfigInfo = new global::Gtk.Label()
            {
                Xalign = 0,
                Wrap = true
            };
            lblConfigInfo.AddCssClass(StringTable.GetString90());
            container.Append(lblConfigInfo);

            var modeBox = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 8);
            modeBox.Append(new global::Gtk.Label(Translator.GetString(StringTable.GetString149()))
            {
                Xalign = 0,
                WidthRequest = 160
            });

            cboMode = new global::Gtk.ComboBoxText()
            {
                Hexpand = true
            };

            // Each combo item uses the mode number, written with the invariant culture, as its ID.
            // SelectedMode parses that ID back to an integer.
            foreach (var item in ExportSettings.USED_FOR_LIST)
            {
                cboMode.Append(item.Key.ToString(CultureInfo.InvariantCulture), item.Value);
            }
            cboMode.Changed += Action_ModeChanged;

            modeBox.Append(cboMode);
            container.Append(modeBox);

            gridCloud = new global::Gtk.Grid()
            {
                RowSpacing = 6,
                ColumnSpacing = 8
            };

            // Incremented after each AttachRow, so the URL, user, password and entity rows land on
            // grid rows 0 to 3.
            int row = 0;

            txtUrl = new global::Gtk.Entry()
            {
                Hexpand = true,
                PlaceholderText = StringTable.GetString150()
            };
            btnTestConnection = new global::Gtk.Button()
            {
                Label = Translator.GetString(StringTable.GetString151())
            };
            btnTestConnection.Clicked += Action_TestConnection;
            // The test button sits next to the URL field and tests the text typed there, which may
            // not be saved yet.
            AttachRow(gridCloud, row++, Translator.GetString(StringTable.GetString152()), txtUrl, btnTestConnection);

            txtUser = new global::Gtk.Entry()
            {
                Hexpand = true
            };
            AttachRow(gridCloud, row++, Translator.GetString(StringTable.GetString153()), txtUser, null);

            // Masked by default. Action_ShowPassword ties its visibility to the check box.
            txtPassword = new global::Gtk.Entry()
            {
                Hexpand = true,
                Visibility = false
            };
            chkShowPassword = new global::Gtk.CheckButton()
            {
                Label = Translator.GetString(StringTable.GetString154())
            };
            chkShowPassword.Toggled += Action_ShowPassword;
            AttachRow(gridCloud, row++, Translator.GetString(StringTable.GetString155()), txtPassword, chkShowPassword);

            txtEntity = new global::Gtk.Entry()
            {
                Hexpand = true
            };
            btnEntity = new global::Gtk.Button()
            {
                Label = StringTable.GetString156()
            };
            btnEntity.Clicked += Action_ChooseEntity;
            AttachRow(gridCloud, row++, Translator.GetString(StringTable.GetString157()), txtEntity, btnEntity);

            container.Append(gridCloud);

            chkDeleteOperations = new global::Gtk.CheckButton()
            {
                Label = Translator.GetString(StringTable.GetString158())
            };
            chkIncludeItems = new global::Gtk.CheckButton()
            {
                Label = Translator.GetString(StringTable.GetString159())
            };
            chkIncludeAllOperations = new global::Gtk.CheckButton()
            {
                // Trimmed so that extra spaces in a translation do not show in the check box
                // labels.
                Label = Translator.GetString(StringTable.GetString160()).Trim()
            };
            chkIgnoreInternalPurchase = new global::Gtk.CheckButton()
            {
                Label = Translator.GetString(StringTable.GetString161()).Trim()
            };
            chkUpdatePrices = new global::Gtk.CheckButton()
            {
                Label = Translator.GetString(StringTable.GetString162()).Trim()
            };

            foreach (var option in new[] { chkDeleteOperations, chkIncludeItems, chkIncludeAllOperations, chkIgnoreInternalPurchase, chkUpdatePrices })
            {
                container.Append(option);
            }

            // This expanding spacer pushes the status label and the save button to the bottom of
            // the tab.
            container.Append(new global::Gtk.Box(global::Gtk.Orientation.Vertical, 0) { Vexpand = true });

            var footer = new global::Gtk.Box(global::Gtk.Orientation.Horizontal, 6);
            lblConfigStatus = new global::Gtk.Label()
            {
                Xalign = 0,
                Hexpand = true,
                Wrap = true
            };
            footer.Append(lblConfigStatus);

            btnSave = CreateButton(StringTable.GetString60(), Translator.GetString(StringTable.GetString163()), out _);
            btnSave.Clicked += Action_Save;
            footer.Append(btnSave);
            container.Append(footer);

            return container;
        }

        /// <summary>
        /// Puts the caption in column 0. The entry spans columns 1 and 2 when there is no side
        /// widget; otherwise it takes column 1 and the side widget takes column 2.
        /// </summary>
        private static void AttachRow(global::Gtk.Grid grid, int row, string label, Widget entry, Widget aside)
        {
            grid.Attach(new global::Gtk.Label(label) { Xalign = 0, WidthRequest = 160 }, 0, row, 1, 1);
            grid.Attach(entry, 1, row, aside == null ? 2 : 1, 1);

            if (aside != null)
            {
                grid.Attach(aside, 2, row, 1, 1);
            }
        }

        /// <summary>
        /// Returns at once when the configuration tab was not built. Otherwise it fills every
        /// control from the saved settings, enables editing only for the user with Id 1, and
        /// finally applies the visibility rules.
        /// </summary>
        private void LoadConfigValues()
        {
            if (cboMode == null)
            {
                return;
            }

            bool manage = BusinessDomain.LoggedUser.Id == 1;
            var config = Config;

            // Setting ActiveId can raise Changed before the check boxes are filled. The explicit
            // RefreshControlsState call at the end still applies the final visibility either way.
            cboMode.ActiveId = config.Mode.ToString(CultureInfo.InvariantCulture);
            txtUrl.Text = config.UrlCloud ?? string.Empty;
            txtUser.Text = config.UrlCloudUser ?? string.Empty;
            // Users who are not allowed to manage the settings get an empty password field, so the
            // saved password is never shown to them.
            txtPassword.Text = manage ? config.UrlCloudPassword ?? string.Empty : string.Empty;
            txtEntity.Text = config.EntityCodeOnImortExport ?? string.Empty;
            chkDeleteOperations.Active = config.DeleteAfterExport;
            chkIncludeItems.Active = config.IncludeItemsOnExport;
            chkIncludeAllOperations.Active = config.IncludeAllOperationsOnExport;
            chkIgnoreInternalPurchase.Active = config.IgnoreInternalPurchaseOnImport;
            chkUpdatePrices.Active = config.UpdatePricesOnImport;

            foreach (var widget in new Widget[] { cboMode, txtUrl, txtUser, txtPassword, chkShowPassword, txtEntity, btnEntity,
                                                  chkDeleteOperations, chkIncludeItems, chkIncludeAllOperations,
                                                  chkIgnoreInternalPurchase, chkUpdatePrices, btnSave })
            {
                // Every editable control and the save button share the single manage flag.
                widget.Sensitive = manage;
            }

            GtkExtensions.SetText(lblConfigInfo, manage
                ? Translator.GetString(StringTable.GetString165())
                : Translator.GetString(StringTable.GetString164()));

            RefreshControlsState();
        }

        /// <summary>
        /// Returns 0 when the combo does not exist, has no active item, or has an ID that is not an
        /// integer.
        /// </summary>
        private int SelectedMode
        {
            get => int.TryParse(cboMode?.ActiveId, NumberStyles.Integer, CultureInfo.InvariantCulture, out int mode)
                ? mode
                : 0;
        }

        /// <summary>
        /// Follows the selected mode even before it is saved. Cloud fields show for modes 2 and 3,
        /// the three export options for modes 0 and 4, and the two import options for mode 1. It
        /// also clears any earlier status message.
        /// </summary>
        private void RefreshControlsState()
        {
            int mode = SelectedMode;
            gridCloud.Visible = IsCloudMode(mode);
            chkDeleteOperations.Visible = mode == 0 || mode == 4;
            chkIncludeItems.Visible = mode == 0 || mode == 4;
            chkIncludeAllOperations.Visible = mode == 0 || mode == 4;
            chkIgnoreInternalPurchase.Visible = mode == 1;
            chkUpdatePrices.Visible = mode == 1;
            GtkExtensions.SetText(lblConfigStatus, string.Empty);
        }

        /// <summary>
        /// The text is escaped before use. Error messages additionally get the same error wrapping
        /// that SetActionLabel and BuildStageRow use.
        /// </summary>
        private void ShowConfigMessage(string text, bool isError = false)
        {
            string escaped = GLib.Markup.EscapeText(text ?? string.Empty);
            lblConfigStatus.Markup = isError ? StringTable.GetString148() + escaped + StringTable.GetString137() : escaped;
        }

        /// <summary>
        /// Trims and checks the typed URL, then disables the button while CloudHttp.TestAsync runs
        /// on a thread-pool task. The result goes both to the status label and to a dialog listing
        /// the formatted steps. The finally block re-enables the button on success and on failure.
        /// </summary>
        private async void Action_TestConnection(object sender, EventArgs e)
        {
            string url = txtUrl.Text.Trim();

            if (url.Length == 0)
            {
                ShowConfigMessage(Translator.GetString(StringTable.GetString166()), isError: true);

                return;
            }

            btnTestConnection.Sensitive = false;
            ShowConfigMessage(Translator.GetString(StringTable.GetString515()));

            try
            {
                var steps = await Task.Run(() => CloudHttp.TestAsync(url));
                // The test counts as passed only when every step reports Ok. An empty step list
                // also passes, because TrueForAll is true for an empty list.
                bool ok = steps.TrueForAll(x => x.Ok);
                ShowConfigMessage(ok ? Translator.GetString(StringTable.GetString517()) : Translator.GetString(StringTable.GetString516()), isError: !ok);
                Message.ShowDialog(ok ? Translator.GetString(StringTable.GetString28()) : Translator.GetString(StringTable.GetString436()),
                                   StringTable.GetString29(), Translator.GetString(StringTable.GetString151()) + StringTable.GetString518()
                                   + CloudHttp.Format(steps) + (ok ? StringTable.GetString29() : StringTable.GetString518() + Translator.GetString(StringTable.GetString519())),
                                   StringTable.GetString29(), MessageButtons.OK);
            }
            catch (Exception error)
            {
                // A failed test is logged only as a warning and described to the user through
                // CloudHttp.Describe with the tested URL.
                ErrorHandling.LogException(error, ErrorSeverity.Warning);
                ShowConfigMessage(CloudHttp.Describe(error, url), isError: true);
            }
            finally
            {
                btnTestConnection.Sensitive = true;
            }
        }

        /// <summary>
        /// Opens the location chooser. Cancelling it, or confirming with nothing selected, just
        /// moves focus back to the entity field. Otherwise the code of the first selected item goes
        /// into the field.
        /// </summary>
        private void SelectEntity()
        {
            using (var dialog = new ChooseEditLocation(true, string.Empty))
            {
                if (dialog.Run() != (int)ResponseType.Ok || dialog.SelectedItems.Length == 0)
                {
                    txtEntity.GrabFocus();

                    return;
                }

                txtEntity.Text = dialog.SelectedItems[0].Code;
            }
        }

        /// <summary>
        /// Checks the license, then requires a URL for the cloud modes. It then copies every
        /// control into the configuration, stores it as one JSON record, reloads it and refreshes
        /// both the helpers and the activity tab.
        /// </summary>
        private void Action_Save(object o, EventArgs aa)
        {
            if (!CheckLicense())
            {
                return;
            }

            int mode = SelectedMode;
            if (IsCloudMode(mode) && txtUrl.Text.Trim().Length == 0)
            {
                ShowConfigMessage(Translator.GetString(StringTable.GetString166()), isError: true);

                return;
            }

            var configuration = Config;
            configuration.Mode = mode;
            configuration.UrlCloud = txtUrl.Text.Trim();
            configuration.UrlCloudUser = txtUser.Text.Trim();
            // The password is stored exactly as typed. Unlike the other text fields, it is not
            // trimmed.
            configuration.UrlCloudPassword = txtPassword.Text;
            configuration.DeleteAfterExport = chkDeleteOperations.Active;
            configuration.IncludeItemsOnExport = chkIncludeItems.Active;
            configuration.IncludeAllOperationsOnExport = chkIncludeAllOperations.Active;
            configuration.IgnoreInternalPurchaseOnImport = chkIgnoreInternalPurchase.Active;
            configuration.UpdatePricesOnImport = chkUpdatePrices.Active;
            configuration.EntityCodeOnImortExport = txtEntity.Text.Trim();

            // Looks for an existing settings record by category, profile, key and sub-key, and
            // takes the first match.
            var entity = CustomConfig.Get(ExportImportConfig.EXPORT_IMPORT_CATEGORY, ExportImportConfig.EXPORT_IMPORT_PROFILE,
                                     ExportImportConfig.EXPORT_IMPORT_SETTINGS, StringTable.GetString29()).FirstOrDefault();

            // A missing record, or one that has not been stored yet (Id 0), is replaced by a new
            // record owned by the current user.
            if (entity == null || entity.Id == 0)
            {
                entity = new CustomConfig()
                {
                    Category = ExportImportConfig.EXPORT_IMPORT_CATEGORY,
                    Profile = ExportImportConfig.EXPORT_IMPORT_PROFILE,
                    Key = ExportImportConfig.EXPORT_IMPORT_SETTINGS,
                    SubKey = string.Empty,
                    Format = StringTable.GetString167(),
                    UserId = BusinessDomain.LoggedUser.Id
                };
            }

            // The whole configuration object is serialized to JSON and stored as UTF-8 bytes in
            // the record before it is committed.
            entity.Data = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(configuration));
            entity.CommitChanges();

            // Reload the shared parameters.
            BusinessDomain.GetExportImportConfig(true);
            // Both calls run after the reload. The exporter rebuilds its queries from the new
            // settings, and the cloud client gets the URL read back through Config.
            MethodFileXML.BuildTableQueries();
            MethodCloudJSON.ChangeApiUrl(Config.UrlCloud);

            // The activity tab now follows the newly saved mode, and the current report is redrawn
            // so the next-run line matches it.
            ApplyModeContext();
            OnReportChanged(shownReport);
            ShowConfigMessage(Translator.GetString(StringTable.GetString168()));
        }

        /// <summary>
        /// Checks the license before the synchronization actions and the saving of the parameters.
        /// </summary>
        private bool CheckLicense()
        {
            if (new BackOfficeLicenseConsumer().Status != LicenseConsumerStatus.Expired)
            {
                return true;
            }

            MessageError.ShowDialog(Translator.GetString(StringTable.GetString169()), ErrorSeverity.Low, null, MessageButtons.OK);

            return false;
        }

        /// <summary>
        /// Callback for the helpers. It sets the bar fraction and shows the value as a percentage
        /// with two decimals, so 0.375 is shown as 37.5 through Number.ToString. ProcessUIEvents
        /// lets the bar repaint while a file action is still running on the same thread.
        /// </summary>
        public void UpdateProgress(double value)
        {
            if (progressbar == null)
            {
                return;
            }

            progressbar.Fraction = value;
            progressbar.Text = Number.ToString(value * 100, 2);
            PresentationDomain.ProcessUIEvents();
        }

        public void AppendConsoleLine(string message)
        {
            // Marshalled to the main loop because the helpers may call it from other threads. Each
            // call replaces the whole buffer text with the old text plus the new line.
            PresentationDomain.Invoke(delegate
            {
                if (textviewConsole != null)
                {
                    textviewConsole.Buffer.Text += message + StringTable.GetString80();
                }
            });
        }

        public void ShowMessageDialog(string message)
        {
            // Like AppendConsoleLine, this is marshalled so that a helper on any thread can show
            // the dialog.
            PresentationDomain.Invoke(delegate
            {
                Message.ShowDialog(Translator.GetString(StringTable.GetString28()), StringTable.GetString29(), message, StringTable.GetString29(), MessageButtons.OK);
            });
        }

        private void SetActionLabel(string text, bool isError = false)
        {
            string escaped = GLib.Markup.EscapeText(text ?? string.Empty);
            lblAction.Markup = isError ? StringTable.GetString148() + escaped + StringTable.GetString137() : escaped;
        }

        /// <summary>
        /// Clears the console, then runs the given action synchronously on the calling thread.
        /// Success adds the finished message to the console and the action label. An exception is
        /// described through CloudHttp.Describe with the saved URL, shown in both places, and
        /// logged with Error severity.
        /// </summary>
        private void RunSync(Action sync)
        {
            if (!CheckLicense())
            {
                return;
            }

            textviewConsole.Buffer.Text = string.Empty;

            try
            {
                sync();
                // This is reached whenever the action returns without throwing, including when
                // Import or Export matched no branch for the saved mode.
                textviewConsole.Buffer.Text += Translator.GetString(StringTable.GetString170()) + StringTable.GetString80();
                SetActionLabel(Translator.GetString(StringTable.GetString170()));
            }
            catch (Exception error)
            {
                var description = CloudHttp.Describe(error, Config.UrlCloud);
                textviewConsole.Buffer.Text += description + StringTable.GetString80();
                SetActionLabel(description, isError: true);
                ErrorHandling.LogException(error, ErrorSeverity.Error);
            }
        }

        // Export/Import using the selected method button
        private void Action_ImportFile(object sender, EventArgs e) => RunSync(Import);

        /// <summary>
        /// The export button goes through the same license check and console handling as import.
        /// </summary>
        private void Action_ExportFile(object sender, EventArgs e) => RunSync(Export);

        /// <summary>
        /// Runs the cloud synchronization of the configured mode away from the GTK main thread so the
        /// dialog stays responsive.
        /// </summary>
        private void Action_Sync(object sender, EventArgs e)
        {
            // A second click while a sync is running is ignored before any license check or
            // message.
            if (syncing || !CheckLicense())
            {
                return;
            }

            // The checks run in order, and only the first problem is reported: a missing URL, then
            // a missing user or password, then a missing entity code, which is checked in the shop
            // mode only. For example, with a URL set but an empty password, the second message is
            // shown.
            var config = Config;

            // Every precondition is checked on the main thread.
            string warning = string.IsNullOrEmpty(config.UrlCloud) ? Translator.GetString(StringTable.GetString166())
                             : (string.IsNullOrEmpty(config.UrlCloudUser) || string.IsNullOrEmpty(config.UrlCloudPassword)) ? Translator.GetString(StringTable.GetString172())
                             : (config.IsStationOnlineShopJSON() && string.IsNullOrEmpty(config.EntityCodeOnImortExport)) ? Translator.GetString(StringTable.GetString171())
                             : null;

            if (warning != null)
            {
                SetActionLabel(warning, isError: true);
                // Moves to the configuration tab so the missing value can be entered, but only
                // when that tab exists.
                if (notebook.NPages > 1)
                {
                    notebook.CurrentPage = 1;
                }

                return;
            }

            // The flag is set and the button disabled before the task starts, so clicks during the
            // sync are ignored even before the first report arrives.
            syncing = true;
            btnSync.Sensitive = false;
            SetActionLabel(string.Empty);
            textviewConsole.Buffer.Text = string.Empty;

            // The mode is read on the main thread, and only this boolean is captured for the
            // worker task.
            bool shop = config.IsStationOnlineShopJSON();
            Task.Run(async () =>
            {
                bool started;
                try
                {
                    // Each call reports whether it started a sync. A false result means it did not
                    // start one.
                    started = shop
                        ? await MethodCloudJSON.SynchronizeAsync()
                        : await MethodCloudJSON.SyncAsync(false);
                }
                catch (Exception error)
                {
                    ErrorHandling.LogException(error, ErrorSeverity.Warning);
                    // An exception counts as started, so it is only logged and the "already
                    // running" message is not shown for it.
                    started = true;
                }

                // Everything from here on touches widgets and the syncing flag, so it is posted to
                // the main loop.
                PresentationDomain.Invoke(delegate
                {
                    syncing = false;
                    if (!started)
                    {
                        // Another synchronization was already in progress (e.g. the automatic one)
                        if (CloudSyncClient.CurrentReport?.IsRunning != true)
                        {
                            // The "not started" message is shown only when no running report is
                            // visible. If one is running, the redrawn report already shows that
                            // sync.
                            SetActionLabel(Translator.GetString(StringTable.GetString514()), isError: true);
                        }
                    }

                    // Redraws the client's current report, or the one already shown when the
                    // client has none.
                    OnReportChanged(CloudSyncClient.CurrentReport ?? shownReport);
                });
            });
        }

        /// <summary>
        /// Subscribed to the static ReportChanged event, which may fire off the main thread. The
        /// redraw is therefore posted through PresentationDomain.Invoke.
        /// </summary>
        private void PostReport(ExportReport report)
        {
            PresentationDomain.Invoke(delegate
            {
                OnReportChanged(report);
            });
        }

        private void Action_Close(object o, EventArgs sender)
        {
            // Goes through the normal response path, so OnDialogResponse also runs when the close
            // button is used.
            dlg.Respond(ResponseType.Close);
        }

        private void OnDialogResponse(object sender, ResponseArgs e)
        {
            // Runs on any response. Without it, the static event would keep the dialog reachable
            // and keep redrawing it after it closes.
            CloudSyncClient.ReportChanged -= onReport;
        }

        /// <summary>
        /// Redraws the stored report every 30 seconds so the next-run line and the today/yesterday
        /// wording stay current. It returns false to stop the timer once the dialog is gone or
        /// hidden.
        /// </summary>
        private bool AutoRefresh()
        {
            if (dlg == null || !dlg.Visible)
            {
                return false;
            }

            OnReportChanged(shownReport);

            return true;
        }

        private void Action_ModeChanged(object o, EventArgs aa)
        {
            // Only the configuration tab reacts here. The activity tab changes after saving.
            RefreshControlsState();
        }

        private void Action_ShowPassword(object o, EventArgs aa)
        {
            // The password is readable exactly while the check box is ticked.
            txtPassword.Visibility = chkShowPassword.Active;
        }

        private void Action_ChooseEntity(object o, EventArgs aa)
        {
            SelectEntity();
        }

        /// <summary>
        /// Chooses the importer from the saved settings. Both XML predicates share the same XML
        /// import, and when no predicate matches nothing is imported.
        /// </summary>
        private void Import()
        {
            if (Config.IsStationFileXML() || Config.IsServerFileXML())
            {
                MethodFileXML.Import();
            }
            else if (Config.IsStationFileVersat())
            {
                MethodFileVersat.ChooseAndImportFile();
            }
        }

        /// <summary>
        /// Chooses the export routine from the saved settings. The first matching predicate wins,
        /// and when none matches nothing is exported.
        /// </summary>
        private void Export()
        {
            if (Config.IsStationFileXML())
            {
                MethodFileXML.Export();
            }
            else if (Config.IsServerFileXML())
            {
                // In this case the XML helper takes its backup-export path instead of the plain
                // export.
                MethodFileXML.ExportBackup();
            }
            else if (Config.IsStationFileJSON())
            {
                MethodCloudJSON.Import();
            }
            else if (Config.IsStationFileVersat())
            {
                MethodFileVersat.ExportData();
            }
        }
    }
}
