using System;
using System.Collections.Generic;
using System.Linq;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant;
using Warehouse.Component;
using Gtk;
using Localization;

namespace App.KitchenDisplay
{
	/// <summary>
	/// Application settings exposed to the configuration add-in system.
	/// </summary>
	[Extension("/Warehouse/Business/Config")]
	public class AppConfiguration: IConfigurationAddin
	{
		/// <summary>
		/// The backing fields are filled from StringDecoder when the class is first used, except
		/// dbPassword, which stays null until DbPassword is assigned.
		/// </summary>
		private static string useDefaultDocumentPrinter = StringDecoder.GetString0();
		public static string startupPageClass = StringDecoder.GetString1();
		public static string dbUser = StringDecoder.GetString2();
		public static string dbPassword;
		public static string showRsGeWaybillPreview = StringDecoder.GetString3();

		/// <summary>
		/// Use the default document printer or not
		/// </summary>
		[ConfigurationMember("True")]
		public static string UseDefaultDocumentPrinter
		{
			get { return useDefaultDocumentPrinter; }
			set { useDefaultDocumentPrinter = value; }
		}

		/// <summary>
		/// Unlike UseDefaultDocumentPrinter, this property and the ones below carry no
		/// ConfigurationMember attribute, and each one only reads or writes its public static
		/// field.
		/// </summary>
		public static string StartupPageClass
		{
			get { return startupPageClass; }
			set { startupPageClass = value; }
		}

		public static string DbUser
		{
			get { return dbUser; }
			set { dbUser = value; }
		}

		public static string DbPassword
		{
			get { return dbPassword; }
			set { dbPassword = value; }
		}

		public static string ShowRsGeWaybillPreview
		{
			get { return showRsGeWaybillPreview; }
			set { showRsGeWaybillPreview = value; }
		}
	}
}
namespace App.KitchenDisplay
{
	/// <summary>
	/// Configuration editor for one KDS station.
	/// </summary>
	internal class KdsSettingsPanel: Box
	{
		/// <summary>
		/// Raised with the edited settings when %Save is pressed.
		/// </summary>
		public event Action<KdsSettings> Saved;
		/// <summary>
		/// Raised when %Cancel is pressed.
		/// </summary>
		public event Action Cancelled;
		// Widgets
		private readonly Entry txtName = new() { Name = "txtName", MaxLength = 50 };
		/// <summary>
		/// The three entries appended to this combobox in the constructor line up by index with the
		/// Modes array, and LoadSettings and ReadSettings convert between the two through that
		/// index.
		/// </summary>
		private readonly ComboBoxText cboMode = new() { Name = "cboMode" };
		private readonly ComboBoxText cboLocationGroup = new() { Name = "cboLocationGroup" };
		/// <summary>
		/// The SpinButton bounds are refresh 5–120, warn 1–240, late 2–480 and fast food hours
		/// 1–48, all in whole steps of 1, so a value loaded into one of them stays within its
		/// range.
		/// </summary>
		private readonly SpinButton spnRefresh = new(5, 120, 1) { Name = "spnRefresh", Digits = 0 };
		private readonly SpinButton spnWarn = new(1, 240, 1) { Name = "spnWarn", Digits = 0 };
		private readonly SpinButton spnLate = new(2, 480, 1) { Name = "spnLate", Digits = 0 };
		private readonly SpinButton spnHours = new(1, 48, 1) { Name = "spnHours", Digits = 0 };
		private readonly CheckButton chkSound = new() { Name = "chkSound" };
		private readonly CheckButton chkShowPrepared = new() { Name = "chkShowPrepared" };
		private readonly ComboBoxText cboMonitor = new() { Name = "cboMonitor" };
		/// <summary>
		/// UpdateGroupsHint sets this label's text, so it must exist before any group check is
		/// toggled.
		/// </summary>
		private readonly Label lblGroupsHint = new() { Xalign = 0 };
		// Ids of the locations groups, parallel to the location group combobox entries
		private readonly List<long> locationGroupIds = new();
		// Check buttons of the kitchen articles, and their group code
		private readonly List<(CheckButton Check, string Code)> groupChecks = new();
		// Fast food hours field (hidden in other modes)
		private readonly Box hoursField;
		// Mode keys, parallel to the mode combobox entries
		private static readonly string[] Modes = { StringDecoder.GetString43(), StringDecoder.GetString44(), StringDecoder.GetString45() };

		/// <summary>
		/// Instantiate the editor.
		/// </summary>
		public KdsSettingsPanel(): base(Orientation.Vertical, 8)
		{
			AddCssClass(StringDecoder.GetString14());
			Halign = Align.Start;
			WidthRequest = 760;

			// The FlowBox places one to three labelled fields on each line, all of the same width,
			// and wraps them as the panel narrows.
			var fields = new FlowBox
			{
				SelectionMode = SelectionMode.None,
				MinChildrenPerLine = 1,
				MaxChildrenPerLine = 3,
				ColumnSpacing = 12,
				RowSpacing = 8,
				Homogeneous = true
			};
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString15()), txtName));

			cboMode.AppendText(Translator.GetString(StringDecoder.GetString16()));
			cboMode.AppendText(Translator.GetString(StringDecoder.GetString17()));
			cboMode.AppendText(Translator.GetString(StringDecoder.GetString18()));
			// Changing the mode shows or hides the fast food hours field straight away.
			cboMode.Changed += (_, _) => UpdateHoursField();
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString19()), cboMode));

			// Entry 0 is a placeholder paired with id 0, so each combobox index matches the same
			// index in locationGroupIds, and groups with an Id of 0 or less are skipped.
			cboLocationGroup.AppendText(Translator.GetString(StringDecoder.GetString20()));
			locationGroupIds.Add(0);
			foreach (LocationsGroup group in LocationsGroup.GetAllFlat().Where(g => g.Id > 0))
			{
				cboLocationGroup.AppendText(group.Name ?? string.Empty);
				locationGroupIds.Add(group.Id);
			}
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString21()), cboLocationGroup));

			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString22()), spnRefresh));
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString23()), spnWarn));
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString24()), spnLate));
			// The hours field is kept in a field so that UpdateHoursField can hide it later.
			hoursField = CreateField(Translator.GetString(StringDecoder.GetString25()), spnHours);
			fields.Append(hoursField);

			// Entry 0 comes first, and entry i+1 stands for monitor index i, which is why settings
			// store Active - 1 and entry 0 maps to -1.
			cboMonitor.AppendText(Translator.GetString(StringDecoder.GetString26()));
			for (int i = 0; i < ScreenInfo.MonitorCount; i++)
				cboMonitor.AppendText(string.Format(Translator.GetString(StringDecoder.GetString27()), i + 1));
			fields.Append(CreateField(Translator.GetString(StringDecoder.GetString28()), cboMonitor));
			Append(fields);

			var lblGroups = new Label { Text = Translator.GetString(StringDecoder.GetString29()), Xalign = 0 };
			lblGroups.AddCssClass(StringDecoder.GetString30());
			Append(lblGroups);

			var groupsBox = new Box(Orientation.Vertical, 2);
			// The groups are sorted by code in ordinal order, and the indent is max(0, code length
			// / 3 - 1) times 16 pixels, so a 3-character code gets 0, a 6-character code gets 16
			// and a 9-character code gets 32.
			foreach (ItemsGroup group in ItemsGroup.GetAllFlat()
				.Where(g => g.Id > 0 && !string.IsNullOrEmpty(g.Code))
				.OrderBy(g => g.Code, StringComparer.Ordinal))
			{
				int depth = Math.Max(0, group.Code.Length / 3 - 1);
				var check = new CheckButton { Label = group.Code + StringDecoder.GetString31() + group.Name, MarginStart = depth * 16 };
				check.Toggled += (_, _) => UpdateGroupsHint();
				groupChecks.Add((check, group.Code));
				groupsBox.Append(check);
			}
			var scroll = new ScrolledWindow
			{
				Child = groupsBox,
				HscrollbarPolicy = PolicyType.Never,
				VscrollbarPolicy = PolicyType.Automatic,
				HeightRequest = 160
			};
			scroll.AddCssClass(StringDecoder.GetString32());
			Append(scroll);

			lblGroupsHint.AddCssClass(StringDecoder.GetString30());
			Append(lblGroupsHint);

			chkSound.Label = Translator.GetString(StringDecoder.GetString33());
			chkShowPrepared.Label = Translator.GetString(StringDecoder.GetString34());
			Append(chkSound);
			Append(chkShowPrepared);

			var buttons = new Box(Orientation.Horizontal, 8) { Halign = Align.End, MarginTop = 4 };
			var btnCancel = new Button { Label = Translator.GetString(StringDecoder.GetString35()), Name = StringDecoder.GetString36() };
			btnCancel.AddCssClass(StringDecoder.GetString37());
			// Both events are raised with ?.Invoke, so a click does nothing when no handler is
			// attached.
			btnCancel.Clicked += (_, _) => Cancelled?.Invoke();
			var btnSave = new Button { Label = Translator.GetString(StringDecoder.GetString38()), Name = StringDecoder.GetString39() };
			btnSave.AddCssClass(StringDecoder.GetString37());
			// The settings are read from the widgets at the moment of the click, not when the
			// panel is loaded.
			btnSave.Clicked += (_, _) => Saved?.Invoke(ReadSettings());
			buttons.Append(btnCancel);
			buttons.Append(btnSave);
			Append(buttons);
		}

		/// <summary>
		/// Edit a station.
		/// </summary>
		public void LoadSettings(KdsSettings settings)
		{
			// Normalizing first means every value written to the widgets below has passed
			// KdsSettings' own rules.
			settings = KdsSettings.Normalize(settings);
			txtName.Text = settings.Name;
			// A mode missing from Modes makes IndexOf return -1, which Math.Max raises to 0, the
			// first mode.
			cboMode.Active = Math.Max(0, Array.IndexOf(Modes, settings.Mode));
			// An id not in the list also gives -1, so the combobox falls back to the placeholder
			// with id 0.
			cboLocationGroup.Active = Math.Max(0, locationGroupIds.IndexOf(settings.LocationGroupId));
			spnRefresh.Value = settings.RefreshSeconds;
			spnWarn.Value = settings.WarnMinutes;
			spnLate.Value = settings.LateMinutes;
			spnHours.Value = settings.FastFoodHours;
			chkSound.Active = settings.Sound;
			chkShowPrepared.Active = settings.ShowPrepared;
			// Monitor -1 selects entry 0, and a stored index past the last screen is capped, so
			// with 2 monitors a value of 5 becomes 6, is capped to 2 and selects the second
			// monitor.
			cboMonitor.Active = Math.Min(settings.Monitor + 1, ScreenInfo.MonitorCount);
			// This is called explicitly because setting Active to the value it already has does
			// not raise Changed.
			UpdateHoursField();

			// A check is ticked only when its code exactly matches a parsed prefix, so a prefix
			// with no matching group gets no check and is left out by the next ReadSettings.
			IReadOnlyList<string> prefixes = KdsStation.ParsePrefixes(settings.Groups);
			foreach (var (check, code) in groupChecks)
				check.Active = prefixes.Contains(code);
			// This is called for the same reason: if no check changes state, Toggled is never
			// raised.
			UpdateGroupsHint();
		}

		/// <summary>
		/// Read the widgets.
		/// </summary>
		private KdsSettings ReadSettings()
		{
			// The widget values pass through Normalize once more before the Saved event receives
			// them.
			return KdsSettings.Normalize(new KdsSettings
			{
				Name = txtName.Text,
				Mode = Modes[Math.Max(0, cboMode.Active)],
				LocationGroupId = cboLocationGroup.Active > 0 ? locationGroupIds[cboLocationGroup.Active] : 0,
				RefreshSeconds = (int)spnRefresh.Value,
				WarnMinutes = (int)spnWarn.Value,
				LateMinutes = (int)spnLate.Value,
				FastFoodHours = (int)spnHours.Value,
				Sound = chkSound.Active,
				ShowPrepared = chkShowPrepared.Active,
				Monitor = cboMonitor.Active - 1,
				Groups = string.Join(StringDecoder.GetString40(), groupChecks.Where(g => g.Check.Active).Select(g => g.Code))
			});
		}

		/// <summary>
		/// The fast food hours only apply to this mode
		/// </summary>
		private void UpdateHoursField()
		{
			// Every mode except the first entry, index 0, shows the hours field.
			bool visible = cboMode.Active > 0;
			hoursField.Visible = visible;
			// FlowBox wraps each appended widget in a FlowBoxChild, so the wrapper must be hidden
			// as well, or an empty cell would stay in the grid.
			if (hoursField.Parent is FlowBoxChild child)
				child.Visible = visible;
		}

		/// <summary>
		/// Text below the checks
		/// </summary>
		private void UpdateGroupsHint()
		{
			// The hint shows one of two translated texts, depending on whether at least one group
			// check is ticked.
			lblGroupsHint.Text = groupChecks.Any(g => g.Check.Active)
				? Translator.GetString(StringDecoder.GetString42())
				: Translator.GetString(StringDecoder.GetString41());
		}

		/// <summary>
		/// Label and widget
		/// </summary>
		/// <param name="label">label</param>
		/// <param name="widget">widget</param>
		/// <returns>Box</returns>
		private static Box CreateField(string label, Widget widget)
		{
			// The caption is stacked above the widget with 2 pixels of spacing, and it uses the
			// same CSS class as the other section labels.
			var box = new Box(Orientation.Vertical, 2);
			var caption = new Label { Text = label, Xalign = 0 };
			caption.AddCssClass(StringDecoder.GetString30());
			box.Append(caption);
			box.Append(widget);
			return box;
		}
	}
}
