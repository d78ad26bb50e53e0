/*
 * Builds a settings page that shows the current scheduling configuration and the exit policy as
 * GTK widgets, then writes them back when the host saves. The constructor calls Build once; it
 * reads SchedulingConfiguration.Current and GymExitPolicy.Load into the widget fields.
 * SaveSettings later reads those same fields, so every widget must exist before a save. Two
 * buttons send expiry or appointment reminder mail on demand through GymReminderService, using the
 * on-screen templates, and each button stays disabled until its background send reports back.
 * Changing the mode or the extra-features box queues a navigation refresh of the open desk pages
 * on the GTK main loop.
 */
using System;
using System.Collections.Generic;
using ValtaTro.Addins;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace App.Gym;

/// <summary>
/// The Extension attribute registers this class under the settings extension path, so the add-in
/// system can list it as a settings page.
/// </summary>
[Extension("/Warehouse/Presentation/Settings")]
public class GymSettingsPage : SettingsPage
{
	/// <summary>
	/// Returns the same label widget every time; it is created once by the field initializer below.
	/// </summary>
	public override Widget PageLabel { get { return pageLabel; } }
	public override int Priority { get { return 1; } }
	
	/// <summary>
	/// Field initializers run before the constructor body, so this label already exists when Build
	/// runs and when the host asks for PageLabel.
	/// </summary>
	private readonly Widget pageLabel = new Gtk.Label(MemberDisplay.Title);
	
	/// <summary>
	/// Each widget field is assigned only inside Build or one of its Build* helpers. SaveSettings
	/// and the click and toggle handlers read them afterwards, so these fields are null until the
	/// constructor has finished.
	/// </summary>
	private CheckButton chbAutoCheckIn;
	private CheckButton chbPulseDrawer;
	private CheckButton chbCustomerScreen;
	private CheckButton chbReminders;
	private CheckButton chbFreeTrial;
	private CheckButton chbMemberAccount;
	private CheckButton chbAccountCurrentOnly;
	private ComboBoxText cmbDayPass;
	private ComboBoxText cmbLockerItem;
	private SpinButton spbExpiryWarning;
	private SpinButton spbReminderDays;
	private SpinButton spbReminderHour;
	private Entry txtReminderSubject;
	private TextView txtReminderBody;
	private Button btnSendReminders;
	private ComboBoxText cmbMode;
	private CheckButton chbShowExtra;
	private CheckButton chbApptReminders;
	private CheckButton chbTrackExits;
	private SpinButton spbAutoExitHours;
	private Entry txtApptSubject;
	private TextView txtApptBody;
	private Button btnSendApptReminders;
	
	public GymSettingsPage()
	{
		// Build must run here: SaveSettings and the handlers dereference the widget fields without
		// null checks.
		Build();
	}
	
	/// <summary>
	/// Copies every widget value into the shared SchedulingConfiguration.Current object, and saves
	/// the exit policy as a separate object. It returns true whenever it reaches the end; only the
	/// exit-policy save is guarded, so an exception from any other step propagates to the caller.
	/// </summary>
	public override bool SaveSettings()
	{
		SchedulingConfiguration gs = SchedulingConfiguration.Current;
		gs.AutoCheckInOnScan = chbAutoCheckIn.Active;
		gs.ExpiryWarningDays = spbExpiryWarning.ValueAsInt;
		gs.PulseDrawerOnCheckIn = chbPulseDrawer.Active;
		gs.ShowOnCustomerScreen = chbCustomerScreen.Active;
		// A failing exit-policy save is logged as critical and the remaining settings are still
		// written, so one bad store does not lose the rest of the page.
		try
		{
			new GymExitPolicy {
				// The spin button holds whole hours and the policy stores minutes, e.g. 3 hours is
				// saved as 180.
				TrackExits = chbTrackExits.Active,
				AutoExitMinutes = spbAutoExitHours.ValueAsInt * 60
			}.Save();
		}
		catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Critical); }
		long dayPassId;
		// The none entry and an empty selection both end up as 0. ActiveId "42" stores 42; a null
		// or non-numeric id fails TryParse, and a zero or negative id fails the > 0 test, so both
		// store 0.
		gs.DayPassItemId = long.TryParse(cmbDayPass.ActiveId, out dayPassId) && dayPassId > 0 ? dayPassId : 0;
		gs.FreeTrialEnabled = chbFreeTrial.Active;
		gs.AllowMemberAccount = chbMemberAccount.Active;
		gs.MemberAccountCurrentOnly = chbAccountCurrentOnly.Active;
		long lockerItemId;
		// Same parse rule as the day-pass item: anything that is not a positive number is stored
		// as 0.
		gs.LockerItemId = long.TryParse(cmbLockerItem.ActiveId, out lockerItemId) && lockerItemId > 0 ? lockerItemId : 0;
		gs.SendExpiryReminders = chbReminders.Active;
		gs.ReminderDaysBefore = spbReminderDays.ValueAsInt;
		gs.ReminderHour = spbReminderHour.ValueAsInt;
		// ResolveTemplate turns text left equal to the default into an empty string. Build shows
		// the default again for an empty stored value, so the round trip stays stable.
		gs.ReminderSubject = ResolveTemplate(txtReminderSubject.Text, GymReminderService.DefaultSubject);
		gs.ReminderBody = ResolveTemplate(txtReminderBody.Buffer.Text, GymReminderService.DefaultBody);
		gs.SendAppointmentReminders = chbApptReminders.Active;
		gs.AppointmentReminderSubject = ResolveTemplate(txtApptSubject.Text, GymReminderService.DefaultAppointmentSubject);
		gs.AppointmentReminderBody = ResolveTemplate(txtApptBody.Buffer.Text, GymReminderService.DefaultAppointmentBody);
		// ReadMode maps any selection other than the Spa id to Gym.
		FacilityType newMode = ReadMode(cmbMode);
		// The comparison must run before the two assignments below; if they ran first, both sides
		// would always be equal and modeChanged would be false.
		bool modeChanged = gs.Mode != newMode || gs.ShowClassesAndLockers != chbShowExtra.Active;
		gs.Mode = newMode;
		gs.ShowClassesAndLockers = chbShowExtra.Active;
		// If the mode changes here, rebuild the navigation of the open desk pages so the change
		// is visible without restarting.
		if (modeChanged)
		{
			// The refresh runs later from the GTK idle loop, after SaveSettings has returned and
			// the new values are already in the configuration.
			GLib.Idle.Add(() =>
			{
				// An exception from any page is logged. It also ends the loop, so the remaining
				// pages are not refreshed on this pass.
				try { foreach (MemberDeskPage page in MemberDeskPage.GetOpenDeskPages()) page.RefreshNavigation(); }
				catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Critical); }
				// Returning false removes the idle source, so the refresh runs exactly once per
				// save.
				return false;
			});
		}
		return true;
	}
	
	/// <summary>Builds the mode dropdown.</summary>
	public static ComboBoxText BuildModeCombo(string name, FacilityType current)
	{
		// Each entry's id is the enum's integer value as text, which is the form ReadMode parses
		// back.
		ComboBoxText cmb = new ComboBoxText { Name = name };
		cmb.Append(((int)FacilityType.Gym).ToString(), Translator.GetString("Luxury - appointments, memberships, check-in"));
		cmb.Append(((int)FacilityType.Spa).ToString(), Translator.GetString("Spa - adds classes and lockers"));
		// If current is neither Gym nor Spa, no id matches and Active stays -1; the next line then
		// falls back to the first entry, Gym.
		cmb.ActiveId = ((int)current).ToString();
		if (cmb.Active < 0) cmb.Active = 0;
		return cmb;
	}
	
	/// <summary>Reads the selected mode out of a dropdown built by <see cref="BuildModeCombo"/>.</summary>
	public static FacilityType ReadMode(ComboBoxText cmb)
	{
		int id;
		// The null-conditional lets a null combo, an empty selection or an unparsable id all fall
		// through to Gym. Only an exact match on the Spa value yields Spa.
		return int.TryParse(cmb?.ActiveId, out id) && id == (int)FacilityType.Spa ? FacilityType.Spa : FacilityType.Gym;
	}
	
	/// <summary>An unchanged template is stored as empty, so it follows the translation.</summary>
	private static string ResolveTemplate(string text, string defaultText)
	{
		// Null text counts as empty. Both sides are trimmed, so "  text " compared with a default
		// of "text" still counts as unchanged and is stored as an empty string.
		string trimmed = (text ?? string.Empty).Trim();
		return trimmed == defaultText.Trim() ? string.Empty : trimmed;
	}
	
	/// <summary>The reminder options currently on screen.</summary>
	private GymReminderOptions ReminderOptionsFromScreen()
	{
		// Reads the live widgets rather than the saved configuration, so a manual send uses edits
		// that have not been saved yet.
		return new GymReminderOptions {
			DaysBefore = spbReminderDays.ValueAsInt,
			Subject = txtReminderSubject.Text,
			Body = txtReminderBody.Buffer.Text
		};
	}

	/// <summary>
	/// Flow: check SMTP, find memberships expiring exactly DaysBefore days after now, mark today as
	/// sent, disable the button, then send in the background. The completion callback re-enables
	/// the button, logs the outcome and shows a summary.
	/// </summary>
	private void SendRemindersClicked(object sender, EventArgs e)
	{
		string title = Translator.GetString("Send membership reminders");
		try
		{
			// Any result other than Success stops here with a description of the problem, before
			// recipients are queried or anything is marked as sent.
			EmailResult blocked = GymReminderService.CheckSmtp();
			if (blocked != EmailResult.Success)
			{
				Message.ShowDialog(title, null, GymReminderService.DescribeSmtp(blocked),
				                   "Send failed", MessageButtons.Ok);
				return;
			}
			GymReminderOptions options = ReminderOptionsFromScreen();
			// Now is captured once, so the recipient query and the date marked as sent agree even
			// if the click happens near midnight.
			DateTime now = DateTime.Now;
			IList<MemberStatus> matches = GymReminderService.GetRecipients(options.DaysBefore, now);
			// With no recipients the run is not marked as sent, so the automatic run for that day
			// can still happen.
			if (matches.Count == 0)
			{
				Message.ShowDialog(title, null, string.Format(
				                   Translator.GetString("No memberships expire exactly {0} days from today."), options.DaysBefore),
				                   "Send", MessageButtons.Ok);
				return;
			}
			// An explicit send still counts as that day's run, so the automatic one does not repeat it.
			GymReminderService.MarkExpirySent(now.Date);
			btnSendReminders.Sensitive = false;
			// The callback shows the "Send failed" caption if any single mail failed, or if the
			// overall result is not Success.
			GymReminderService.SendExpiryInBackground(matches, options, outcome =>
			{
				btnSendReminders.Sensitive = true;
				GymReminderService.LogOutcome(outcome);
				Message.ShowDialog(title, null, GymReminderService.SummarizeOutcome(outcome),
				                   outcome.Failed > 0 || outcome.Result != EmailResult.Success
				                       ? "Send failed"
				                       : "Send", MessageButtons.Ok);
			});
		}
		catch (Exception ex)
		{
			// Re-enabling here covers an exception thrown after the button was disabled, for
			// example by the background-send call itself.
			btnSendReminders.Sensitive = true;
			ErrorHandling.LogException(ex, ErrorSeverity.Critical);
			Message.ShowDialog(title, null, ex.Message, "Send failed", MessageButtons.Ok);
		}
	}
	
	/// <summary>
	/// The order of the Append calls and Build* helpers is the top-to-bottom order of sections on
	/// the page. All widget fields are created here before the first save can happen.
	/// </summary>
	private void Build()
	{
		SchedulingConfiguration settings = SchedulingConfiguration.Current;
		Box root = new Box(Orientation.Vertical, 8)
		{
			MarginStart = 12,
			MarginEnd = 12,
			MarginTop = 12,
			MarginBottom = 12
		};
		BuildMode(root, settings);
		chbAutoCheckIn = new CheckButton {
			Name = "chbAutoCheckIn",
			Label = Translator.GetString("Check a member in as soon as their card is scanned"),
			Active = settings.AutoCheckInOnScan
		};
		root.Append(chbAutoCheckIn);
		Grid warningGrid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		// The spin range limits the stored warning to 0–365 days.
		spbExpiryWarning = new SpinButton(0, 365, 1) {
			Name = "spbExpiryWarning",
			Value = settings.ExpiryWarningDays
		};
		spbExpiryWarning.TooltipText = Translator.GetString("Warn this many days before a membership ends. 0 disables the warning.");
		// Each AddRow puts a label in column 0 and the widget in column 1 of the given grid row.
		AddRow(warningGrid, 0, Translator.GetString("Warn that a membership expires within"), spbExpiryWarning);
		root.Append(warningGrid);
		chbPulseDrawer = new CheckButton {
			Name = "chbPulseDrawer",
			Label = Translator.GetString("Pulse the till drawer on member arrival"),
			Active = settings.PulseDrawerOnCheckIn
		};
		root.Append(chbPulseDrawer);
		chbCustomerScreen = new CheckButton {
			Name = "chbCustomerScreen",
			Label = Translator.GetString("Show member arrival on the customer screen"),
			Active = settings.ShowOnCustomerScreen
		};
		chbCustomerScreen.TooltipText = Translator.GetString("Shows 'Welcome' or 'Expired' on both screens when a member arrives.");
		root.Append(chbCustomerScreen);
		BuildExits(root);
		BuildCharge(root, settings);       // Day passes: ask for a charge, or admit free (trial)
		BuildLocker(root, settings);       // spa
		BuildAccount(root, settings);
		BuildReminders(root, settings);
		BuildAppointmentReminders(root, settings);
		// The whole column is wrapped in a vertical scroller that expands to fill the page.
		// ShowAll then makes every child visible in a single call.
		ScrolledWindow scroll = AxisLayout.VerticalScroll(root, false);
		scroll.Vexpand = true;
		Add(scroll);
		scroll.ShowAll();
	}
	
	private void BuildMode(Box root, SchedulingConfiguration settings)
	{
		// The combo shows the saved mode; an unknown saved value is shown as Gym.
		cmbMode = BuildModeCombo("cmbMode", settings.Mode);
		cmbMode.TooltipText = Translator.GetString("Start as Luxury, then switch to Spa once classes and lockers are needed.");
		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		AddRow(grid, 0, Translator.GetString("Mode"), cmbMode);
		root.Append(grid);
		// The extra-features box starts enabled only when the saved mode is Spa. Its Active value
		// is kept and saved even while it is disabled.
		chbShowExtra = new CheckButton {
			Name = "chbShowExtra",
			Label = Translator.GetString("Also use the Spa features (group classes, locker hire)"),
			Active = settings.ShowClassesAndLockers,
			MarginStart = 24,
			Sensitive = settings.Mode == FacilityType.Spa
		};
		chbShowExtra.TooltipText = Translator.GetString("Leave this off for a pure Luxury site, which has no use for the Spa desks.");
		root.Append(chbShowExtra);
		// The handler is attached only after chbShowExtra exists, because ModeChanged writes to
		// that field.
		cmbMode.Changed += ModeChanged;
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
	}
	
	private void BuildAppointmentReminders(Box root, SchedulingConfiguration settings)
	{
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
		Label header = new Label { Xalign = 0, UseMarkup = true };
		header.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Email reminders")) + "</b>";
		root.Append(header);
		chbApptReminders = new CheckButton {
			Name = "chbApptReminders",
			Label = Translator.GetString("Remind a member the day before their booked appointment"),
			Active = settings.SendAppointmentReminders
		};
		chbApptReminders.TooltipText = Translator.GetString("Sent to the member mailed with Live in the front-office calendar.");
		root.Append(chbApptReminders);
		Grid apptGrid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		// An empty saved subject is shown as the default text. On save, ResolveTemplate turns an
		// unchanged default back into an empty string.
		txtApptSubject = new Entry {
			Name = "txtApptSubject",
			Hexpand = true,
			Text = string.IsNullOrWhiteSpace(settings.AppointmentReminderSubject)
			    ? GymReminderService.DefaultAppointmentSubject : settings.AppointmentReminderSubject
		};
		AddRow(apptGrid, 0, Translator.GetString("Subject"), txtApptSubject);
		root.Append(apptGrid);
		root.Append(new Label(Translator.GetString("Message (you may edit this)")) { Xalign = 0 });
		txtApptBody = new TextView {
			Name = "txtApptBody",
			WrapMode = WrapMode.Word,
			AcceptsTab = false
		};
		txtApptBody.TopMargin = txtApptBody.BottomMargin = 6;
		txtApptBody.LeftMargin = txtApptBody.RightMargin = 6;
		// Same empty-to-default rule as the subject, applied to the body text buffer.
		txtApptBody.Buffer.Text = string.IsNullOrWhiteSpace(settings.AppointmentReminderBody)
		    ? GymReminderService.DefaultAppointmentBody : settings.AppointmentReminderBody;
		ScrolledWindow apptScroller = new ScrolledWindow {
			HscrollbarPolicy = Gtk.PolicyType.Never,
			VscrollbarPolicy = Gtk.PolicyType.Automatic,
			Child = txtApptBody,
			HasFrame = true
		};
		// A width of -1 keeps the natural width, while the height request gives the body editor at
		// least 120 pixels.
		apptScroller.SetSizeRequest(-1, 120);
		root.Append(apptScroller);
		Label apptHint = new Label(Translator.GetString(
		    "Placeholders: {firstname} {lastname} {service} {time} {expirydate}. A template left unchanged is replaced with the language's own text on save."));
		apptHint.Xalign = 0;
		apptHint.Wrap = true;
		apptHint.AddCssClass(Gtk.Css.MemoStyleClass);
		root.Append(apptHint);
		btnSendApptReminders = new Button {
			Label = Translator.GetString("Send appointment reminders now"),
			Name = "btnSendApptReminders",
			Halign = Align.Start
		};
		btnSendApptReminders.TooltipText = Translator.GetString(
		    "Save the dialog first. Every member booked for tomorrow, Live or still unsent in the calendar — whatever the automatic run has already done.");
		btnSendApptReminders.Clicked += SendApptRemindersClicked;
		root.Append(btnSendApptReminders);
	}

	/// <summary>
	/// Composes mails for the day after now from the on-screen subject and body, marks today under
	/// the appointment key, and sends in the background with the same callback and summary pattern
	/// as the expiry send.
	/// </summary>
	private void SendApptRemindersClicked(object sender, EventArgs e)
	{
		string title = Translator.GetString("Send appointment reminders");
		try
		{
			EmailResult blocked = GymReminderService.CheckSmtp();
			if (blocked != EmailResult.Success)
			{
				Message.ShowDialog(title, null, GymReminderService.DescribeSmtp(blocked),
				                   "Send failed", MessageButtons.Ok);
				return;
			}
			DateTime now = DateTime.Now;
			IList<GymReminderMail> drafts = GymReminderService.ComposeAppointmentMails(
			                                    now.Date.AddDays(1), txtApptSubject.Text, txtApptBody.Buffer.Text);
			// No drafts means nothing is marked as sent, so the automatic run for that day can
			// still happen.
			if (drafts.Count == 0) {
				Message.ShowDialog(title, null,
				                   Translator.GetString("No Live or Unsent appointments booked for tomorrow, and none of tomorrow's members have an email address."),
				                   "Send", MessageButtons.Ok);
				return;
			}
			// An explicit send still counts as that day's run, so the automatic one does not repeat it.
			GymReminderService.MarkSent(GymReminderService.AppointmentsLastSentKey, now.Date);
			btnSendApptReminders.Sensitive = false;
			GymReminderService.SendMailsInBackground(drafts, true, outcome =>
			{
				btnSendApptReminders.Sensitive = true;
				GymReminderService.LogOutcome(outcome);
				Message.ShowDialog(title, null, GymReminderService.SummarizeOutcome(outcome),
				                   outcome.Failed > 0 || outcome.Result != EmailResult.Success
				                       ? "Send failed"
				                       : "Send", MessageButtons.Ok);
			});
		}
		catch (Exception ex)
		{
			// Restores the button if anything after the disable throws, as in the expiry handler.
			btnSendApptReminders.Sensitive = true;
			ErrorHandling.LogException(ex, ErrorSeverity.Critical);
			Message.ShowDialog(title, null, ex.Message, "Send failed", MessageButtons.Ok);
		}
	}
	
	/// <summary>Mailing the client who owns each expiring membership.</summary>
	private void BuildReminders(Box root, SchedulingConfiguration settings)
	{
		// Builds the expiry reminder section. Its day and hour spin buttons and its subject and
		// body fields feed both SaveSettings and ReminderOptionsFromScreen.
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
		Label header = new Label { Xalign = 0, UseMarkup = true };
		header.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Email reminders")) + "</b>";
		root.Append(header);
		chbReminders = new CheckButton {
			Name = "chbReminders",
			Label = Translator.GetString("Email the phone owner when a membership is about to expire"),
			Active = settings.SendExpiryReminders
		};
		chbReminders.TooltipText = Translator.GetString("Members with no email are skipped, not reported as a failure.");
		root.Append(chbReminders);
		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		int row = 0;
		// The day count is limited to 0–60.
		spbReminderDays = new SpinButton(0, 60, 1) {
			Name = "spbReminderDays",
			Value = settings.ReminderDaysBefore
		};
		spbReminderDays.TooltipText = Translator.GetString("Only memberships expiring on exactly this date are mailed.");
		// row++ gives the three rows of this grid the indexes 0, 1 and 2 in order.
		AddRow(grid, row++, Translator.GetString("Remind this many days before"), spbReminderDays);
		// The range 0–23 matches an hour of the day.
		spbReminderHour = new SpinButton(0, 23, 1) {
			Name = "spbReminderHour",
			Value = settings.ReminderHour
		};
		spbReminderHour.TooltipText = Translator.GetString("The run happens the first time the program is used at or after this hour.");
		AddRow(grid, row++, Translator.GetString("Send at (hour)"), spbReminderHour);
		txtReminderSubject = new Entry {
			Name = "txtReminderSubject",
			Hexpand = true,
			Text = string.IsNullOrWhiteSpace(settings.ReminderSubject)
			    ? GymReminderService.DefaultSubject : settings.ReminderSubject
		};
		AddRow(grid, row++, Translator.GetString("Subject"), txtReminderSubject);
		root.Append(grid);
		root.Append(new Label(Translator.GetString("Message (you may edit this)")) { Xalign = 0 });
		txtReminderBody = new TextView {
			Name = "txtReminderBody",
			WrapMode = WrapMode.Word,
			AcceptsTab = false
		};
		txtReminderBody.TopMargin = txtReminderBody.BottomMargin = 6;
		txtReminderBody.LeftMargin = txtReminderBody.RightMargin = 6;
		// Same empty-to-default rule as the subject, so an empty saved body shows the default
		// text.
		txtReminderBody.Buffer.Text = string.IsNullOrWhiteSpace(settings.ReminderBody)
		    ? GymReminderService.DefaultBody : settings.ReminderBody;
		ScrolledWindow scroller = new ScrolledWindow {
			HscrollbarPolicy = Gtk.PolicyType.Never,
			VscrollbarPolicy = Gtk.PolicyType.Automatic,
			Child = txtReminderBody,
			HasFrame = true
		};
		// Keeps the body editor at least 140 pixels tall at its natural width.
		scroller.SetSizeRequest(-1, 140);
		root.Append(scroller);
		Label hint = new Label(Translator.GetString("Placeholders: {firstname} {lastname} {membership} {days} {expirydate}. A template left unchanged is replaced with the language's own text on save."));
		hint.Xalign = 0;
		hint.Wrap = true;
		hint.AddCssClass(Gtk.Css.MemoStyleClass);
		root.Append(hint);
		btnSendReminders = new Button {
			Label = Translator.GetString("Send reminders now"),
			Name = "btnSendReminders",
			Halign = Align.Start
		};
		btnSendReminders.TooltipText = Translator.GetString(
		    "Save the dialog first. Uses the dialog's radio menu — members whose expiry falls on exactly that day — unlike the automatic guest run, which catches anything overdue since it last ran.");
		// Only this handler is wired here; it reads these widgets at click time, not the values
		// captured during Build.
		btnSendReminders.Clicked += SendRemindersClicked;
		root.Append(btnSendReminders);
	}
	
	/// <summary>Exit tracking and the grace period before an overstaying member is lapsed.</summary>
	private void BuildExits(Box root)
	{
		// The policy is loaded once while building the page; SaveSettings writes a new policy
		// object and does not reuse this one.
		GymExitPolicy policy = GymExitPolicy.Load();
		chbTrackExits = new CheckButton {
			Name = "chbTrackExits",
			Label = Translator.GetString("Track members leaving and lapse overstays silently"),
			Active = policy.TrackExits,
		};
		chbTrackExits.TooltipText = Translator.GetString("A member still checked in after their own closing time gets this grace period before being lapsed.");
		root.Append(chbTrackExits);
		
		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		// The spin range limits the grace period to 0–24 hours.
		spbAutoExitHours = new SpinButton(0, 24, 1) {
			Name = "spbAutoExitHours",
			Value = policy.AutoExitMinutes / 60,
		};
		spbAutoExitHours.TooltipText = Translator.GetString("Grace period in hours, from the member's own closing time. 0 lapses them at close.");
		AddRow(grid, 0, Translator.GetString("Lapse after (hours late)"), spbAutoExitHours);
		root.Append(grid);
	}

	/// <summary>
	/// Sets Hexpand on the widget, so the value column takes the spare width while the label column
	/// stays at its natural size.
	/// </summary>
	private static void AddRow(Grid grid, int row, string text, Widget widget)
	{
		Label label = new Label(text) { Xalign = 0 };
		grid.Attach(label, 0, row, 1, 1);
		widget.Hexpand = true;
		grid.Attach(widget, 1, row, 1, 1);
	}

	/// <summary>
	/// Keeps the extra-features box enabled only while Spa is selected; ReadMode treats anything
	/// else as Gym.
	/// </summary>
	private void ModeChanged(object sender, EventArgs e)
	{
		chbShowExtra.Sensitive = ReadMode(cmbMode) == FacilityType.Spa;
	}
	
	/// <summary>
	/// An item dropdown with a "none" entry; a selected item that is no longer listed is still shown.
	/// </summary>
	private static ComboBoxText BuildItemCombo(string name, long activeId)
	{
		ComboBoxText cmb = new ComboBoxText { Name = name };
		cmb.Append(SettingsBuilder.ComboItemNone, Translator.GetString("(none)"));
		int activeIndex = 0;
		int index = 1;
		// An id of zero or less means nothing is saved, so no extra entry is needed and the combo
		// stays on none.
		bool currentListed = activeId <= 0;
		foreach (Item item in BookingDialogs.LoadSellableItems()) {
			cmb.Append(item.Id.ToString(),
			           string.Format("{0}  {1}", item.Name,
			                         Currency.ToString(item.RetailPrice, PriceType.Retail)));
			// For example, with items 5 and 7 and activeId 7, the entries are none, 5 and 7, and
			// the active index is 2.
			if (item.Id == activeId) { activeIndex = index; currentListed = true; }
			index++;
		}
		// With items 5 and 7 and activeId 9, item 9 is appended at index 3 and selected. Its label
		// is the item's name, or the id itself if the lookup returns null.
		if (!currentListed) {
			Item current = Item.GetById(activeId);
			cmb.Append(activeId.ToString(), current != null ? current.Name : activeId.ToString());
			activeIndex = index;
		}
		cmb.Active = activeIndex;
		return cmb;
	}
	
	private void BuildCharge(Box root, SchedulingConfiguration settings)
	{
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
		Label header = new Label { Xalign = 0, UseMarkup = true };
		header.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Day passes")) + "</b>";
		root.Append(header);
		// SaveSettings parses this combo's ActiveId, so the none entry and any non-positive id
		// both save as 0.
		cmbDayPass = BuildItemCombo("cmbDayPass", settings.DayPassItemId);
		cmbDayPass.TooltipText = Translator.GetString("The item a non-member buys when they run out of passes. Pick the gym lesson, or its multi-visit package.");
		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		AddRow(grid, 0, Translator.GetString("Day pass item"), cmbDayPass);
		root.Append(grid);
		chbFreeTrial = new CheckButton {
			Name = "chbFreeTrial",
			Label = Translator.GetString("Allow one-time free trial passes"),
			Active = settings.FreeTrialEnabled
		};
		root.Append(chbFreeTrial);
	}
	
	private void BuildLocker(Box root, SchedulingConfiguration settings)
	{
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
		Label header = new Label { Xalign = 0, UseMarkup = true };
		header.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Spa lockers")) + "</b>";
		root.Append(header);
		// Uses the same item combo rules as the day pass, and SaveSettings parses it the same way.
		cmbLockerItem = BuildItemCombo("cmbLockerItem", settings.LockerItemId);
		cmbLockerItem.TooltipText = Translator.GetString("Hire charge recorded to the member's POS account when they take a locker.");
		Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8 };
		AddRow(grid, 0, Translator.GetString("Locker hire item"), cmbLockerItem);
		root.Append(grid);
	}
	
	private void BuildAccount(Box root, SchedulingConfiguration settings)
	{
		root.Append(new Separator(Orientation.Horizontal) { MarginTop = 8, MarginBottom = 4 });
		Label header = new Label { Xalign = 0, UseMarkup = true };
		header.Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Member account")) + "</b>";
		root.Append(header);
		chbMemberAccount = new CheckButton {
			Name = "chbMemberAccount",
			Label = Translator.GetString("Allow members to buy from their account"),
			Active = settings.AllowMemberAccount
		};
		chbMemberAccount.TooltipText = Translator.GetString("When on, the till can charge £ 0 until the member has bought as much again, and shows them as owing that on the end-of-day check.");
		root.Append(chbMemberAccount);
		// Starts disabled unless member accounts are allowed. AccountToggled then keeps it in step
		// with the parent box.
		chbAccountCurrentOnly = new CheckButton {
			Name = "chbAccountCurrentOnly",
			Label = Translator.GetString("Only while their membership is still running — otherwise those purchases are refused"),
			Active = settings.MemberAccountCurrentOnly,
			MarginStart = 24,
			Sensitive = settings.AllowMemberAccount
		};
		root.Append(chbAccountCurrentOnly);
		// The handler is attached after chbAccountCurrentOnly exists, because AccountToggled
		// writes to it.
		chbMemberAccount.Toggled += AccountToggled;
	}

	private void AccountToggled(object sender, EventArgs e)
	{
		// Only the enabled state follows the parent box. The dependent box keeps its checked
		// state, and SaveSettings stores that state either way.
		chbAccountCurrentOnly.Sensitive = chbMemberAccount.Active;
	}
}
