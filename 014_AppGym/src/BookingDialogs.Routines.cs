/*
 * Builds GTK editors for a gym routine's exercises and their sets, a searchable exercise picker
 * dialog and a biometric device-number enrollment prompt. It also holds small state classes used
 * by the booking form's handlers and sorting or filtering lambdas. BuildExercise makes one row
 * widget per exercise and ends by calling BuildSets for that exercise's set table. Each row and
 * each set editor gets a holder object that carries the shared exercise list, index or set and the
 * caller's rebuild action, and whose methods are wired to the widgets' change and click events.
 * PickExercise and PromptBiometricEnrollment run modal windows and return only after the window
 * closes. BookingForm's fields must be assigned before its handlers fire, because the handlers
 * call the stored delegates and combos directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Biometrics;
using Warehouse.Business.Entities;
using Warehouse.Business.Hr;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;
using App.Strings;

namespace App.Gym;

public static partial class BookingDialogs
{
	/// <summary>Строка упражнения рутины: картинка, название, сверхсет, действия, параметры и подходы.</summary>
	private static Widget BuildExercise(List<GymRoutineExercise> exercises, int index,
		Dictionary<long, GymExerciseItem> library, Action rebuild)
	{
		// The row object outlives this call as the target of every handler wired below, so it
		// carries the list, index and rebuild callback those handlers need.
		var row = new RoutineExerciseRow();
		row.rebuild = rebuild;
		row.exercises = exercises;
		row.index = index;
		// Reads the exercise by index, so index must be within exercises; a bad index throws here
		// before any widget is built.
		row.exercise = row.exercises[row.index];
		// A missing library entry leaves meta null rather than failing; the row then falls back to
		// a pictogram and a generic name and omits the muscle/equipment line.
		library.TryGetValue(row.exercise.ExerciseId, out var meta);

		var wrap = new Box(Orientation.Vertical, 6);
		wrap.AddCssClass(StringTable.GetString36());
		// Only exercises with a positive GroupNo get the group styling; 0 means ungrouped,
		// matching the spin button's lower bound.
		if (row.exercise.GroupNo > 0)
		{
			wrap.AddCssClass(StringTable.GetString789());
			var hex = GymRoutines.GroupColor(row.exercise.GroupNo);
			// GroupColor may return null for some numbers, in which case the row keeps the class
			// styling without a per-group color.
			if (hex != null) CssHelper.SetCss(wrap, StateType.Normal, StringTable.GetString790(), hex);
		}

		var head = new Box(Orientation.Horizontal, 8);
		head.Append(ExerciseImages.CreatePictureWidget(meta != null ? ExercisePanel.LoadPhoto(meta, 40) : ExerciseImages.GetPictogramTexture(null, 40), 40));
		var texts = new Box(Orientation.Vertical, 0) { Hexpand = true, Valign = Align.Center };
		// The label shows a 1-based position, so index 0 is displayed as 1, followed by the
		// separator and the name or the translated fallback.
		var nameLabel = Styles.CreateLabel(StringTable.GetString38(), (row.index + 1).ToString() + StringTable.GetString455()
			+ (meta?.Name ?? Translator.GetString(StringTable.GetString454(), null)), 0f);
		nameLabel.Wrap = false;
		nameLabel.Ellipsize = Pango.EllipsizeMode.End;
		texts.Append(nameLabel);
		// The muscle and equipment line is shown only when the library entry exists; an inactive
		// entry also gets an extra translated suffix.
		if (meta != null)
			texts.Append(Styles.CreateLabel(StringTable.GetString86(), ExercisePanel.MuscleLabel(meta.MuscleGroup) + StringTable.GetString29() + EquipmentPanel.TypeLabel(meta.EquipmentTypeKey)
				+ (meta.IsActive ? string.Empty : StringTable.GetString29() + Translator.GetString(StringTable.GetString791(), null)), 0f));
		head.Append(texts);

		var grp = new Box(Orientation.Horizontal, 4) { Valign = Align.Center };
		grp.Append(new Label(Translator.GetString(StringTable.GetString452(), null)));
		// Group numbers are limited to 0..20 in steps of 1, and the spin starts at the stored
		// GroupNo.
		row.spbGroup = new SpinButton(0, 20, 1) { Value = row.exercise.GroupNo, Numeric = true, Name = StringTable.GetString792(), TooltipText = Translator.GetString(StringTable.GetString793(), null) };
		row.spbGroup.ValueChanged += row.OnGroupChanged;
		grp.Append(row.spbGroup);
		head.Append(grp);

		// The assign-group button is omitted for the first row, since there is no row above it to
		// group with.
		if (row.index > 0) head.Append(CreateIconButton(StringTable.GetString335(), Translator.GetString(StringTable.GetString794(), null), StringTable.GetString795(), row.AssignGroup));
		head.Append(CreateIconButton(StringTable.GetString318(), Translator.GetString(StringTable.GetString796(), null), StringTable.GetString797(), row.MoveUp));
		head.Append(CreateIconButton(StringTable.GetString320(), Translator.GetString(StringTable.GetString798(), null), StringTable.GetString799(), row.MoveDown));
		head.Append(CreateIconButton(StringTable.GetString304(), Translator.GetString(StringTable.GetString215(), null), StringTable.GetString800(), row.RemoveExercise));
		wrap.Append(head);

		var paramsBar = new Box(Orientation.Horizontal, 8);
		row.txtSetup = new Entry { Hexpand = true, MaxLength = 200, Text = row.exercise.Setup ?? string.Empty, Name = StringTable.GetString801(), PlaceholderText = Translator.GetString(StringTable.GetString802(), null) };
		row.txtSetup.Changed += row.OnSetupChanged;
		AxisKeyboard.Attach(row.txtSetup, 1d, true, true);
		paramsBar.Append(row.txtSetup);
		row.cboUnit = new ComboBoxText { Name = StringTable.GetString803(), Valign = Align.Center };
		foreach (var unit in GymRoutines.Units) row.cboUnit.Append(unit, unit);
		// A stored unit that is null or not in GymRoutines.Units is shown as the fixed default
		// entry instead, so the combo never starts with no selection from bad data.
		row.cboUnit.ActiveId = GymRoutines.Units.Contains(row.exercise.Unit ?? string.Empty) ? row.exercise.Unit : StringTable.GetString693();
		row.cboUnit.Changed += row.OnUnitChanged;
		paramsBar.Append(row.cboUnit);
		paramsBar.Append(new Label(Translator.GetString(StringTable.GetString804(), null)) { Valign = Align.Center });
		// Rest is edited in seconds from 0 to 3600 in steps of 15, so one hour is the maximum.
		row.spbRest = new SpinButton(0, 3600, 15) { Value = row.exercise.RestSec, Numeric = true, Name = StringTable.GetString805() };
		row.spbRest.ValueChanged += row.OnRestChanged;
		paramsBar.Append(row.spbRest);
		wrap.Append(paramsBar);

		row.txtExerciseNote = new Entry { Hexpand = true, MaxLength = 500, Text = row.exercise.Note ?? string.Empty, Name = StringTable.GetString806(), PlaceholderText = Translator.GetString(StringTable.GetString807(), null) };
		row.txtExerciseNote.Changed += row.OnNoteChanged;
		AxisKeyboard.Attach(row.txtExerciseNote, 1d, true, true);
		wrap.Append(row.txtExerciseNote);

		// The set table shares the same rebuild action, so set edits can redraw the routine the
		// same way row edits do.
		wrap.Append(BuildSets(row.exercise, row.rebuild));
		return wrap;
	}

	/// <summary>Подходы упражнения — таблицей с заголовком и кнопкой добавления подхода.</summary>
	private static Widget BuildSets(GymRoutineExercise exercise, Action rebuild)
	{
		// The adder holds the exercise and rebuild action for the add button, and every set editor
		// below reaches the exercise through it as Owner.
		var adder = new NewSetAdder();
		adder.rebuild = rebuild;
		adder.exercise = exercise;
		var grid = new Grid { RowSpacing = 4, ColumnSpacing = 6 };
		// Seven headers cover columns 0..6; the first is empty because column 0 holds the set
		// marks, and column 7 (remove buttons) has no header.
		var headers = new[]
		{
			string.Empty,
			Translator.GetString(StringTable.GetString808(), null),
			Translator.GetString(StringTable.GetString809(), null),
			Translator.GetString(StringTable.GetString810(), null),
			Translator.GetString(StringTable.GetString811(), null),
			Translator.GetString(StringTable.GetString812(), null),
			Translator.GetString(StringTable.GetString813(), null)
		};
		for (int i = 0; i < headers.Length; i++)
		{
			var header = new Label(headers[i]) { Xalign = 0f };
			header.AddCssClass(StringTable.GetString612());
			grid.Attach(header, i, 0, 1, 1);
		}

		// Marks is indexed by set position below, so it must return at least as many entries as
		// there are sets.
		var marks = GymRoutines.Marks(adder.exercise.Sets);
		for (int i = 0; i < adder.exercise.Sets.Count; i++)
		{
			var editor = new SetRowEditor();
			editor.Owner = adder;
			editor.set = editor.Owner.exercise.Sets[i];
			// Set rows start at grid row 1 because row 0 holds the headers; set i goes to row i+1.
			int currentRow = i + 1;
			var mark = new Label(marks[i]) { WidthChars = 2 };
			mark.AddCssClass(StringTable.GetString66());
			grid.Attach(mark, 0, currentRow, 1, 1);
			editor.cboKind = new ComboBoxText { Name = StringTable.GetString814() };
			// Combo ids are the enum's integer values as strings, so the stored Kind selects its
			// entry by the same conversion.
			foreach (var kind in new[] { GymSetKind.Working, GymSetKind.Warmup, GymSetKind.Cooldown, GymSetKind.Transition })
				editor.cboKind.Append(((int)kind).ToString(), SetKindLabel(kind));
			editor.cboKind.ActiveId = ((int)editor.set.Kind).ToString();
			editor.cboKind.Changed += editor.OnKindChanged;
			grid.Attach(editor.cboKind, 1, currentRow, 1, 1);
			grid.Attach(CreateEntry(FormatDecimal(editor.set.Weight), 6, StringTable.GetString815(), editor.OnWeightChanged), 2, currentRow, 1, 1);
			grid.Attach(CreateEntry(FormatDecimal(editor.set.RepsMin), 4, StringTable.GetString816(), editor.OnRepsChanged), 3, currentRow, 1, 1);
			// The max-reps field is left blank when it equals the minimum, so a fixed count such
			// as 10..10 shows as just 10 in the minimum column.
			grid.Attach(CreateEntry(editor.set.RepsMax != editor.set.RepsMin ? FormatDecimal(editor.set.RepsMax) : string.Empty, 4, StringTable.GetString817(), editor.OnRepsMaxChanged), 4, currentRow, 1, 1);
			grid.Attach(CreateEntry(FormatDecimal(editor.set.DurationSec), 5, StringTable.GetString818(), editor.OnDurationChanged), 5, currentRow, 1, 1);
			grid.Attach(CreateEntry(FormatDecimal(editor.set.DistanceM), 6, StringTable.GetString819(), editor.OnDistanceChanged), 6, currentRow, 1, 1);
			// Position records the set's index so the remove handler knows which set in the list
			// this row stands for.
			editor.Position = i;
			grid.Attach(CreateIconButton(StringTable.GetString105(), Translator.GetString(StringTable.GetString820(), null), StringTable.GetString821(), editor.RemoveSet), 7, currentRow, 1, 1);
		}

		var box = new Box(Orientation.Vertical, 4);
		box.Append(grid);
		var btnAdd = new Button { Name = StringTable.GetString822(), Halign = Align.Start };
		var content = new Box(Orientation.Horizontal, 6);
		content.Append(Icons.CreateIcon(StringTable.GetString314(), Styles.Ink, 16));
		// The button label differs for an exercise with no sets yet from one that already has
		// some.
		content.Append(new Label(adder.exercise.Sets.Count == 0
			? Translator.GetString(StringTable.GetString824(), null)
			: Translator.GetString(StringTable.GetString823(), null)));
		btnAdd.Child = content;
		ApplyButtonTheme(btnAdd);
		btnAdd.Clicked += adder.OnAddSetClick;
		box.Append(btnAdd);
		return box;
	}

	/// <summary>Выбор упражнения из библиотеки с поиском; null — библиотека пуста или выбор не сделан.</summary>
	public static GymExerciseItem PickExercise(List<GymExerciseItem> library)
	{
		// The picker object keeps the library, search box, list, window and result shared between
		// this method and its handlers.
		var picker = new ExerciseLibraryPicker();
		picker.library = library;
		// With an empty library nothing can be picked, so an information message is shown and null
		// returned without opening the dialog.
		if (picker.library.Count == 0)
		{
			MessageError.ShowDialog(Translator.GetString(StringTable.GetString253(), null), ErrorSeverity.Information, null, MessageButtons.OK);
			return null;
		}
		// picked starts null and is returned as is when the dialog closes without a selection.
		picker.picked = null;
		picker.window = null;
		var content = new Box(Orientation.Vertical, 8);
		picker.txtSearch = new Entry { Hexpand = true, Name = StringTable.GetString825(), PlaceholderText = Translator.GetString(StringTable.GetString240(), null) };
		AxisKeyboard.Attach(picker.txtSearch, 1d, true, true);
		content.Append(picker.txtSearch);
		picker.list = new Box(Orientation.Vertical, 4);
		var scroll = AxisLayout.VerticalScroll(picker.list, false);
		// Height is clamped to 240..560 pixels: a 768-pixel screen gives min(468, 560) = 468, a
		// 500-pixel screen gives 200, raised to 240.
		scroll.SetSizeRequest(-1, Math.Max(240, Math.Min(ScreenInfo.Height - 300, 560)));
		content.Append(scroll);
		// fill is stored so the handlers can rebuild the list; it is also called once now to show
		// the full list before any search text.
		picker.fill = picker.Build;
		picker.txtSearch.Changed += picker.OnRefresh;
		// This first fill runs while window is still null, so the list-building code must cope
		// with no window yet.
		picker.fill();
		picker.window = CreateDialogWindow(content, StringTable.GetString826(), Translator.GetString(StringTable.GetString827(), null));
		picker.window.OptionsButton.Visible = false;
		// Run blocks until the window closes; the handlers set picked before that for the result
		// to be non-null.
		picker.window.Run(false);
		return picker.picked;
	}

	/// <summary>True — номер устройства назначен партнёру.</summary>
	public static bool PromptBiometricEnrollment(Partner partner)
	{
		// Access restrictions and a null partner both return false before any dialog is shown,
		// same as a cancel.
		if (GymAccessRestrictions.IsDenied(StringTable.GetString19())) return false;
		if (partner == null) return false;
		// An existing identity pre-fills its device number; otherwise a number suggested from the
		// partner code is offered.
		var existing = BiometricIdentity.GetByPerson(BiometricPersonKind.Member, partner.Id);
		var content = new Box(Orientation.Vertical, 10);
		// MaxLength 9 limits the device number to at most nine characters.
		var entry = new Entry { Hexpand = true, Name = StringTable.GetString828(), MaxLength = 9,
			Text = existing?.DeviceUserId ?? BiometricIdentity.SuggestUserId(partner.Code) };
		AxisKeyboard.Attach(entry, 1d, true, true);
		content.Append(LabeledField(Translator.GetString(StringTable.GetString829(), null), entry));
		var hint = new Label(Translator.GetString(StringTable.GetString830(), null)) { Xalign = 0f, Wrap = true };
		hint.AddCssClass(StringTable.GetString612());
		content.Append(hint);
		var window = CreateDialogWindow(content, StringTable.GetString831(), partner.Name);
		// The loop reopens the same dialog after each failed save, keeping the typed text so the
		// user can correct it.
		while (true)
		{
			// Result is reset before each Run so a Yes left over from the previous attempt is not
			// read as a new confirmation.
			window.Result = AxisDialogResult.None;
			if (window.Run(false) != AxisDialogResult.Yes) return false;
			// Validate runs first; SetNumber is called only when Validate returns null, and
			// either's non-null message is shown as an error.
			var message = BiometricIdentity.Validate(entry.Text, BiometricPersonKind.Member, partner.Id)
				?? BiometricIdentity.SetNumber(entry.Text, BiometricPersonKind.Member, partner.Id,
					BusinessDomain.LoggedUser?.Id ?? 0L);
			if (message == null) return true;
			MessageError.ShowDialog(message, ErrorSeverity.Danger, null, MessageButtons.OK);
		}
	}

	/// <summary>
	/// Mutable booking state shared between the booking form's handlers while the dialog is open.
	/// </summary>
	private sealed class BookingDraft
	{
		public Partner Partner;
		/// <summary>The member under the id the booking form sets it by.</summary>
		public long PartnerId { get => Partner?.Id ?? 0L; set => Partner = Warehouse.Business.Entities.Partner.Cache.GetById(value); }
		public long ServiceId;
		public long ResourceId;
		public DateTime Date;
		public int Minutes;
		public string Note;
		/// <summary>
		/// Starts as an empty list rather than null, so callers can add to it without a null check.
		/// </summary>
		public List<long> ExtraResourceIds = new List<long>();
	}

	/// <summary>
	/// Holds per-call lambdas as instance methods on one shared Instance, with static slots typed
	/// for each delegate.
	/// </summary>
	[Serializable]
	private sealed class SelectorCache
	{
		public static Func<SaleLine, double> OrderTotalSelector;
		public static Func<Resource, int> ResourceSortFlagSelector;
		public static Func<Resource, int> ResourceOrdinalSelector;
		public static Func<Resource, string> ResourceNameSelector;
		public static Func<BookableService, bool> ActiveListedServiceSelector;
		public static Func<BookableService, string> ServiceItemNameSelector;
		public static Func<Resource, string> ResourceCodeSelector;
		public static Func<Employee, string> EmployeeFullNameSelector;
		public static Func<BookableService, long> ServiceItemIdSelector;
		public static Func<int, string> MinuteLabelSelector;
		public static Func<BookingLine, long> BookingLineIdSelector;
		public static Func<BookingLine, long> BookingLineResourceIdSelector;
		public static Func<ComboBoxText, string> ComboActiveIdSelector;
		public static Func<int, string> ChoiceLabelSelector;
		public static Func<ComboBoxText, long> ComboLongValueSelector;
		public static Func<PaymentType, bool> PaymentTypeVisibleSelector;
		public static Func<PaymentType, bool> CashPaymentTypeSelector;
		public static Func<Item, bool> ActiveItemSelector;
		public static Func<Item, string> ItemNameSelector;
		public static Func<Resource, bool> ActiveAgendaResourceSelector;
		public static Func<Resource, int> ResourceOrderKeySelector;
		public static Func<Resource, string> ResourceDisplayNameSelector;
		public static Func<Resource, string> ResourceCodeTextSelector;
		public static Func<GymEquipmentItem, string> EquipmentZoneSelector;
		public static Func<string, bool> NonBlankTextSelector;
		public static Func<string, string> IdentityTextSelector;
		public static Func<GymEquipmentItem, bool> ActiveEquipmentSelector;
		public static Func<char, char> FileNameSafeCharSelector;
		public static Func<KeyValuePair<string, string>, string> PairKeySelector;
		public static Func<Resource, bool> RoomResourceSelector;
		public static Func<Resource, int> ResourceRankKeySelector;
		public static Func<Resource, bool> RoomResourceMatchSelector;
		public static Func<Resource, string> ResourceNameTextSelector;
		public static Func<Resource, string> ResourceCodeValueSelector;
		public static Func<Partner, string> PartnerNameSelector;
		public static Func<Partner, long> PartnerIdSelector;
		public static Func<GymRoutine, int> RoutineWeekSelector;
		public static Func<int, int> IdentityNumberSelector;
		public static Func<GymRoutine, int> RoutineWeekNumberSelector;
		public static Func<GymRoutineExercise, long> RoutineExerciseIdSelector;
		public static Func<GymRoutineExercise, int> RoutineGroupNoSelector;
		public static Func<GymExerciseItem, string> ExerciseMuscleGroupSelector;
		public static readonly SelectorCache Instance = new SelectorCache();

		internal double GetOrderTotal(SaleLine line) => line.Total;

		/// <summary>
		/// Trainers map to 0 and all other kinds to 1, so an ascending sort on this key puts
		/// trainers first.
		/// </summary>
		internal int GetResourceSortFlag(Resource resource) => resource.Kind == ResourceKind.Trainer ? 0 : 1;

		internal int GetResourceOrdinal(Resource resource) => resource.Ordinal;

		internal string GetResourceName(Resource resource) => resource.Name;

		/// <summary>
		/// A service counts only if it is active and its item exists in the item cache, which keeps
		/// GetServiceItemName from dereferencing a missing item.
		/// </summary>
		internal bool IsActiveListedService(BookableService service) =>
			service.IsActive && Item.Cache.GetById(service.ItemId) != null;

		/// <summary>
		/// Reads Name straight off the cache result, so it relies on the item being present, as
		/// IsActiveListedService checks.
		/// </summary>
		internal string GetServiceItemName(BookableService service) => Item.Cache.GetById(service.ItemId).Name;

		internal string GetResourceCodeOrEmpty(Resource resource) => resource.Code ?? string.Empty;

		internal string GetEmployeeFullName(Employee employee) => employee.FullName;

		internal long GetServiceItemId(BookableService service) => service.ItemId;

		internal string FormatMinuteLabel(int minutes) => minutes.ToString() + StringTable.GetString73();

		internal long GetBookingLineId(BookingLine line) => line.Id;

		internal long GetBookingLineResourceId(BookingLine line) => line.ResourceId;

		internal string GetComboActiveId(ComboBoxText combo) => combo.ActiveId;

		internal string FormatChoiceLabel(int minutes) => MemberDisplay.FormatMinutes(minutes);

		/// <summary>
		/// Returns 0 when the combo has no active id or the id is not a valid long.
		/// </summary>
		internal long ParseComboLong(ComboBoxText combo) => long.TryParse(combo.ActiveId, out var value) ? value : 0L;

		/// <summary>
		/// Advance and Coupon payment types are hidden; every other base type is shown.
		/// </summary>
		internal bool IsPaymentTypeVisible(PaymentType type) =>
			type.BaseType != Warehouse.Data.BasePaymentType.Advance && type.BaseType != Warehouse.Data.BasePaymentType.Coupon;

		internal bool IsCashPaymentType(PaymentType type) => type.BaseType == Warehouse.Data.BasePaymentType.Cash;

		/// <summary>
		/// An item passes only if it is not deleted and the bit with value 8 is set in its Type
		/// flags.
		/// </summary>
		internal bool IsActiveItem(Item item) => !item.Deleted && ((int)item.Type & 8) == 8;

		internal string GetItemName(Item item) => item.Name;

		/// <summary>
		/// Only active resources of kind Equipment pass.
		/// </summary>
		internal bool IsActiveAgendaResource(Resource resource) => resource.Kind == ResourceKind.Equipment && resource.IsActive;

		internal int GetResourceOrderKey(Resource resource) => resource.Ordinal;

		internal string GetResourceDisplayName(Resource resource) => resource.Name;

		internal string GetResourceCodeText(Resource resource) => resource.Code ?? string.Empty;

		internal string GetEquipmentZone(GymEquipmentItem equipment) => equipment.Zone;

		internal bool IsNonBlankText(string text) => !string.IsNullOrWhiteSpace(text);

		internal string GetIdentityText(string text) => text;

		internal bool IsActiveEquipment(GymEquipmentItem equipment) => equipment.IsActive;

		/// <summary>
		/// Each character that is invalid in a file name is replaced by an underscore; others pass
		/// through unchanged.
		/// </summary>
		internal char ToFileNameSafeChar(char c) =>
			System.IO.Path.GetInvalidFileNameChars().AsSpan().Contains(c) ? '_' : c;

		internal string GetPairKey(KeyValuePair<string, string> pair) => pair.Key;

		/// <summary>
		/// Matches resources of kind Locker only.
		/// </summary>
		internal bool IsRoomResource(Resource resource) => resource.Kind == ResourceKind.Locker;

		internal int GetResourceRankKey(Resource resource) => resource.Ordinal;

		internal bool IsRoomResourceMatch(Resource resource) => resource.Kind == ResourceKind.Locker;

		internal string GetResourceNameText(Resource resource) => resource.Name ?? string.Empty;

		internal string GetResourceCodeValue(Resource resource) => resource.Code ?? string.Empty;

		internal string GetPartnerName(Partner partner) => partner.Name;

		internal long GetPartnerId(Partner partner) => partner.Id;

		internal int GetRoutineWeek(GymRoutine routine) => routine.Week;

		internal int GetIdentityNumber(int value) => value;

		internal int GetRoutineWeekNumber(GymRoutine routine) => routine.Week;

		internal long GetRoutineExerciseId(GymRoutineExercise exercise) => exercise.ExerciseId;

		internal int GetRoutineGroupNo(GymRoutineExercise exercise) => exercise.GroupNo;

		/// <summary>
		/// A null muscle group becomes an empty string so grouping and sorting do not meet null
		/// keys.
		/// </summary>
		internal string GetExerciseMuscleGroup(GymExerciseItem exercise) => exercise.MuscleGroup ?? string.Empty;
	}

	/// <summary>
	/// State for the resource editor's kind combo, toggling the commission and employee rows on
	/// kind changes.
	/// </summary>
	private sealed class CommissionRowToggle
	{
		public Resource resource;
		public ComboBoxText cmbKind;
		public Box rowCommission;
		public Box rowEmployee;
		public Action syncKind;
		public Func<Employee, bool> EmployeeFilter;

		/// <summary>
		/// Active employees are listed, plus the one already assigned to this resource even if
		/// inactive, so an existing assignment stays selectable.
		/// </summary>
		internal bool IsSelectableEmployee(Employee employee) =>
			employee.IsActive || employee.Id == resource.EmployeeId;

		internal void UpdateRowVisibility()
		{
			// Combo ids are enum integers as strings, so the trainer check compares against the
			// Trainer value converted the same way.
			bool trainer = cmbKind.ActiveId == ((int)ResourceKind.Trainer).ToString();
			// Commission and employee rows appear only for trainers and are hidden for every other
			// kind.
			rowCommission.Visible = trainer;
			rowEmployee.Visible = trainer;
		}

		internal void OnKindChanged(object sender, EventArgs e)
		{
			// Delegates to the stored syncKind action, which must be assigned before the combo's
			// Changed event fires.
			syncKind();
		}
	}

	/// <summary>
	/// Excludes items whose ids are already in used, and formats minute counts through one template
	/// string.
	/// </summary>
	private sealed class UsedItemFilter
	{
		public HashSet<long> used;
		public string minutes;

		internal bool IsUnusedItem(Item item) => !used.Contains(item.Id);

		/// <summary>
		/// FormatMinutes and FormatDuration give the same result: both insert the value into the
		/// minutes template.
		/// </summary>
		internal string FormatMinutes(int value) => string.Format(minutes, value);

		internal string FormatDuration(int value) => string.Format(minutes, value);
	}

	private sealed class ServiceMatcher
	{
		public BookingDraft draft;
		public Func<BookableService, bool> ServiceFilter;

		/// <summary>
		/// Compares against the draft's current ServiceId, so it follows later changes to the
		/// draft.
		/// </summary>
		internal bool MatchesDraftService(BookableService service) => service.Id == draft.ServiceId;
	}

	private sealed class BookingLineMatcher
	{
		public BookingLine line;

		internal bool MatchesLineItem(BookableService service) => service.ItemId == line.ItemId;

		/// <summary>
		/// True for any resource id other than the line's own, to leave the line's resource out of
		/// a list.
		/// </summary>
		internal bool IsOtherResource(long resourceId) => resourceId != line.ResourceId;
	}

	private sealed class ResourceIdMatcher
	{
		public long id;

		internal bool MatchesId(Resource resource) => resource.Id == id;
	}

	private sealed partial class BookingForm
	{
		public Button btnPartner;
		public BookingDraft draft;
		public Action showPartner;
		public List<ComboBoxText> extraCombos;
		public List<Resource> agenda;
		public ComboBoxText cmbResource;
		public Box extraRows;
		public Action<long> addExtra;
		public ComboBoxText cmbService;
		public List<BookableService> services;
		public Action fillResources;

		/// <summary>
		/// Shows the chosen member's name on the button, or the generic choose-member text when no
		/// partner is set.
		/// </summary>
		internal void RefreshPartnerLabel()
		{
			btnPartner.Label = draft.Partner != null ? draft.Partner.Name : MemberDisplay.ChooseMember;
		}

		internal void OnPickPartner(object sender, EventArgs e)
		{
			var partner = CheckInFlows.ChoosePartner();
			// A cancelled choice returns null and leaves the current draft partner unchanged.
			if (partner == null) return;
			draft.Partner = partner;
			showPartner();
		}

		internal void AddExtraResourceRow(long resourceId)
		{
			// The remover owns this row's combo and row widget so its click handler can remove
			// exactly this row.
			var remover = new ExtraRowRemover();
			remover.Binder = this;
			// The widget name is suffixed with the 1-based position of the new row, e.g. 1 for the
			// first extra row.
			remover.combo = new ComboBoxText { Hexpand = true, Name = StringTable.GetString1126() + (extraCombos.Count + 1).ToString() };
			foreach (var resource in agenda)
				remover.combo.Append(resource.Id.ToString(CultureInfo.InvariantCulture),
					string.Format(StringTable.GetString519(), resource.Name, GetResourceKindName(resource.Kind)));
			remover.combo.ActiveId = resourceId.ToString(CultureInfo.InvariantCulture);
			// A requested id not in the agenda (such as 0 from the Add button) leaves no
			// selection, so a free resource is chosen instead.
			if (remover.combo.Active < 0)
			{
				var filter = new TakenResourceFilter();
				// Taken ids are those of the other extra combos plus the main resource combo, so
				// the new row avoids duplicating any of them.
				filter.taken = new HashSet<string>(extraCombos.Select(SelectorCache.Instance.GetComboActiveId)) { cmbResource.ActiveId };
				// Prefers a free resource that is also bookable, then any free one; if none is
				// free the id falls back to 0.
				var free = agenda.FirstOrDefault(filter.IsAvailableBookable) ?? agenda.FirstOrDefault(filter.IsAvailable);
				remover.combo.ActiveId = (free?.Id ?? 0L).ToString(CultureInfo.InvariantCulture);
				// When even the fallback id matches nothing, the first agenda entry is selected so
				// the row always has a selection if the list has entries.
				if (remover.combo.Active < 0) remover.combo.Active = 0;
			}
			var line = new Box(Orientation.Horizontal, 8);
			line.Append(remover.combo);
			var btnRemove = new Button { Label = Translator.GetString(StringTable.GetString215(), null), Name = StringTable.GetString1127() };
			ApplyButtonTheme(btnRemove);
			line.Append(btnRemove);
			remover.row = LabeledField(Translator.GetString(StringTable.GetString1128(), null), line);
			btnRemove.Clicked += remover.OnRemoveClick;
			// Registering the combo here makes later extra rows treat its resource as taken.
			extraCombos.Add(remover.combo);
			extraRows.Append(remover.row);
		}

		internal void OnAddExtraClicked(object sender, EventArgs e)
		{
			// Passes 0 so AddExtraResourceRow picks the first free resource rather than a specific
			// one.
			addExtra(0L);
		}

		internal void RefreshResources()
		{
			// The resource list is narrowed to the kind the selected service requires.
			var filter = new ServiceResourceFilter();
			// A missing or unparsable service id leaves serviceId 0, which matches no service, so
			// the required kind falls back to default.
			long.TryParse(cmbService.ActiveId, out filter.serviceId);
			filter.required = services.FirstOrDefault(filter.MatchesService)?.RequiredKind ?? default;
			// The current choice is captured before RemoveAll clears the combo; with no active id
			// the draft's resource id is used instead.
			string selected = cmbResource.ActiveId ?? draft.ResourceId.ToString(CultureInfo.InvariantCulture);
			cmbResource.RemoveAll();
			foreach (var resource in GetResources(false).Where(filter.MatchesKind))
				cmbResource.Append(resource.Id.ToString(CultureInfo.InvariantCulture),
					string.Format(StringTable.GetString519(), resource.Name, GetResourceKindName(resource.Kind)));
			// Restores the previous choice if it survives the new filter; otherwise the first
			// listed resource is selected.
			cmbResource.ActiveId = selected;
			if (cmbResource.Active < 0) cmbResource.Active = 0;
		}
	}
}
