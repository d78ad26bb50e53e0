/*
 * Three modal dialogs: one edits a gym exercise, one bulk-creates numbered locker resources, and
 * one assigns a locker to a member. EditExercise keeps its widgets and the item on an
 * ExercisePhotoPanel, whose handlers react to combo changes and to the photo buttons. It then
 * reruns the same window until the user cancels or the input validates, copies the fields back
 * into the item and saves it. CreateResources numbers its new lockers on from the highest existing
 * rank, and BuildResourceCode gives each one a code not already in use. AssignLocker lists only
 * free lockers, lets the service create the booking, and then optionally books the fee.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Strings;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
	public static partial class BookingDialogs
	{
		/// <summary>
		/// Returns true after a successful save. On cancel it returns panel.changed, which starts
		/// false, so a cancel reports a change only if something set that flag while the window was
		/// open.
		/// </summary>
		public static bool EditExercise(GymExerciseItem item)
		{
			ExercisePhotoPanel panel = new ExercisePhotoPanel();
			if (GymAccessRestrictions.IsDenied(StringTable.GetString248()))
			{
				return false;
			}

			panel.Database = BusinessDomain.DataAccessProvider;
			GymExerciseItem current;
			// A new item takes the first muscle group and the first equipment type as defaults, so
			// both lists must be non-empty or the [0] index throws.
			if (item == null)
			{
				current = new GymExerciseItem();
				current.MuscleGroup = GymExercises.Muscles[0].Key;
				current.EquipmentTypeKey = GymEquipment.Types[0].Key;
				current.DefaultUnit = StringTable.GetString693();
			}
			else
			{
				// Loads a fresh copy from the database by id. If no row is found, it edits the
				// passed-in object instead.
				current = GymExercises.GetById(panel.Database, item.Id) ?? item;
			}

			panel.item = current;
			panel.changed = false;

			Gtk.Box box = new Gtk.Box(Orientation.Vertical, 10);

			Gtk.Box tiles = new Gtk.Box(Orientation.Horizontal, 12);
			panel.preview = new Gtk.Box(Orientation.Horizontal, 0);
			tiles.Append(panel.preview);
			panel.cboEquipment = CreateTypeCombo(panel.item.EquipmentTypeKey);
			// The delegate is assigned before the first call, and cboEquipment already exists at
			// that point. The preview is drawn once now, and later changes arrive through the
			// combo's Changed handler.
			panel.showPicture = panel.RefreshPreview;
			panel.showPicture();
			panel.cboEquipment.Changed += panel.OnShowPictureClick;

			Gtk.Box fields = new Gtk.Box(Orientation.Vertical, 10) { Hexpand = true };
			Gtk.Entry entryName = new Gtk.Entry {
				Hexpand = true,
				MaxLength = 100,
				Text = panel.item.Name ?? string.Empty,
				Name = StringTable.GetString694()
			};
			AxisKeyboard.Attach(entryName, 1.0d, true, true);
			fields.Append(LabeledField(Translator.GetString(StringTable.GetString565()), entryName));
			fields.Append(LabeledField(Translator.GetString(StringTable.GetString658()), panel.cboEquipment));
			tiles.Append(fields);
			box.Append(tiles);

			panel.cboMuscle = new Gtk.ComboBoxText { Hexpand = true, Name = StringTable.GetString695() };
			foreach (KeyValuePair<string, string> pair in GymExercises.Muscles)
			{
				panel.cboMuscle.Append(pair.Key, Translator.GetString(pair.Value));
			}
			// A stored group that MuscleName does not recognise falls back to the first muscle
			// key, so the combo never opens with nothing selected for such data.
			panel.cboMuscle.ActiveId = GymExercises.MuscleName(panel.item.MuscleGroup) == null
				? GymExercises.Muscles[0].Key : panel.item.MuscleGroup;

			Gtk.ComboBoxText cboLevel = new Gtk.ComboBoxText { Hexpand = true, Name = StringTable.GetString696() };
			foreach (KeyValuePair<GymExerciseLevel, string> pair in GymExercises.Levels)
			{
				cboLevel.Append(((int) pair.Key).ToString(), Translator.GetString(pair.Value));
			}
			cboLevel.ActiveId = ((int) panel.item.Level).ToString();

			Gtk.Box muscleBox = new Gtk.Box(Orientation.Horizontal, 10) { Homogeneous = true };
			muscleBox.Append(LabeledField(Translator.GetString(StringTable.GetString697()), panel.cboMuscle));
			muscleBox.Append(LabeledField(Translator.GetString(StringTable.GetString698()), cboLevel));
			box.Append(muscleBox);

			Gtk.FlowBox checksBox = new Gtk.FlowBox {
				SelectionMode = SelectionMode.None,
				MaxChildrenPerLine = 5,
				ColumnSpacing = 6,
				RowSpacing = 2
			};
			panel.checks = new Dictionary<string, Gtk.CheckButton>();
			// The stored secondary muscles are split into a set, and each checkbox starts active
			// only if its muscle key appears in that set.
			HashSet<string> secondary = new HashSet<string>(GymExercises.SplitMuscles(panel.item.SecondaryMuscles));
			foreach (KeyValuePair<string, string> pair in GymExercises.Muscles)
			{
				Gtk.CheckButton check = new Gtk.CheckButton {
					Label = Translator.GetString(pair.Value),
					Active = secondary.Contains(pair.Key)
				};
				panel.checks[pair.Key] = check;
				checksBox.Append(check);
			}
			// Runs once after every checkbox exists in panel.checks, then again through the
			// main-muscle combo's Changed handler.
			panel.hideMain = panel.UpdateCheckSensitivity;
			panel.hideMain();
			panel.cboMuscle.Changed += panel.OnHideMainClick;
			box.Append(LabeledField(Translator.GetString(StringTable.GetString699()), checksBox));

			panel.cboMeasure = new Gtk.ComboBoxText { Hexpand = true, Name = StringTable.GetString700() };
			foreach (KeyValuePair<GymMeasureKind, string> pair in GymExercises.Measures)
			{
				panel.cboMeasure.Append(((int) pair.Key).ToString(), Translator.GetString(pair.Value));
			}
			panel.cboMeasure.ActiveId = ((int) panel.item.MeasureKind).ToString();

			// The entry's 20-character limit matches the Clip to 20 applied when saving, so typed
			// and stored lengths agree.
			panel.cboUnit = Gtk.ComboBox.NewWithEntry();
			panel.cboUnit.Load(GymRoutines.Units.ToArray(), null, null, false);
			panel.cboUnit.Entry.Text = panel.item.DefaultUnit ?? string.Empty;
			panel.cboUnit.Entry.MaxLength = 20;
			panel.cboUnit.Hexpand = true;
			panel.cboMeasure.Changed += panel.OnUnitLeave;

			Gtk.Box measureBox = new Gtk.Box(Orientation.Horizontal, 10) { Homogeneous = true };
			measureBox.Append(LabeledField(Translator.GetString(StringTable.GetString701()), panel.cboMeasure));
			measureBox.Append(LabeledField(Translator.GetString(StringTable.GetString702()), panel.cboUnit));
			box.Append(measureBox);

			Gtk.TextView textInstructions = new Gtk.TextView {
				WrapMode = WrapMode.WordChar,
				Name = StringTable.GetString703(),
				AcceptsTab = false
			};
			textInstructions.Buffer.Text = panel.item.Instructions ?? string.Empty;
			textInstructions.SetSizeRequest(-1, 90);
			box.Append(LabeledField(Translator.GetString(StringTable.GetString704()), textInstructions));

			Gtk.Entry entryVideo = new Gtk.Entry {
				Hexpand = true,
				MaxLength = 500,
				Text = panel.item.VideoUrl ?? string.Empty,
				Name = StringTable.GetString705(),
				PlaceholderText = StringTable.GetString706()
			};
			AxisKeyboard.Attach(entryVideo, 1.0d, true, true);
			box.Append(LabeledField(Translator.GetString(StringTable.GetString707()), entryVideo));

			panel.window = CreateDialogWindow(box, StringTable.GetString708(),
				item == null ? Translator.GetString(StringTable.GetString246()) : panel.item.Name,
				820);

			// The photo, video and retire buttons exist only for an exercise that already has an
			// id. Their row is appended to box after the window was built around it.
			if (panel.item.Id > 0)
			{
				VideoLinkHandler videoLink = new VideoLinkHandler();
				videoLink.Panel = panel;
				Gtk.Box photoRow = new Gtk.Box(Orientation.Horizontal, 8) { MarginTop = 6 };
				Gtk.Button btnPhoto = CreateIconButton(
					videoLink.Panel.item.HasPhoto ? Translator.GetString(StringTable.GetString671()) : Translator.GetString(StringTable.GetString670()),
					StringTable.GetString312(), StringTable.GetString709());
				btnPhoto.Clicked += videoLink.Panel.OnUploadPhotoClick;
				photoRow.Append(btnPhoto);
				if (videoLink.Panel.item.HasPhoto)
				{
					NoExercisePhotoHandler noPhoto = new NoExercisePhotoHandler();
					noPhoto.Handler = videoLink;
					noPhoto.btnNoPhoto = CreateIconButton(Translator.GetString(StringTable.GetString673()),
						StringTable.GetString304(), StringTable.GetString710());
					noPhoto.btnNoPhoto.Clicked += noPhoto.OnDeletePhotoClick;
					photoRow.Append(noPhoto.btnNoPhoto);
				}
				// The video button appears only when the stored URL still passes CleanVideoUrl,
				// and the cleaned value is kept for its click handler.
				videoLink.video = GymExercises.CleanVideoUrl(videoLink.Panel.item.VideoUrl);
				if (videoLink.video != null)
				{
					Gtk.Button btnVideo = CreateIconButton(Translator.GetString(StringTable.GetString711()),
						StringTable.GetString335(), StringTable.GetString712());
					btnVideo.Clicked += videoLink.OnOpenVideoClick;
					photoRow.Append(btnVideo);
				}
				Gtk.Button btnRetire = CreateIconButton(Translator.GetString(StringTable.GetString677()),
					StringTable.GetString332(), StringTable.GetString713());
				btnRetire.Clicked += videoLink.Panel.OnRetireClick;
				photoRow.Append(btnRetire);
				box.Append(photoRow);
			}

			// Each invalid input shows an error and continues the loop, which reopens the same
			// window with the user's edits intact. Result is reset to None before every run.
			while (true)
			{
				MainCheckFilter filter = new MainCheckFilter();
				filter.Panel = panel;
				filter.Panel.window.Result = AxisDialogResult.None;
				if (filter.Panel.window.Run(false) != AxisDialogResult.OK)
				{
					return filter.Panel.changed;
				}
				string name = entryName.Text.Trim();
				if (name.Length == 0)
				{
					MessageError.ShowDialog(Translator.GetString(StringTable.GetString679()));
					continue;
				}
				string video = entryVideo.Text.Trim();
				string urlClean = GymExercises.CleanVideoUrl(video);
				// An empty video field is allowed and saves as empty. Non-empty text that
				// CleanVideoUrl rejects (returns null) is refused.
				if (urlClean == null && video.Length > 0)
				{
					MessageError.ShowDialog(Translator.GetString(StringTable.GetString714()));
					continue;
				}

				// With no active measure, a string-table fallback is parsed instead. int.Parse
				// throws if the id text is not numeric.
				GymMeasureKind measure = (GymMeasureKind) int.Parse(filter.Panel.cboMeasure.ActiveId ?? StringTable.GetString517());
				string unit = GymTraining.Clip(filter.Panel.cboUnit.Entry.Text, 20);
				filter.main = filter.Panel.cboMuscle.ActiveId;

				filter.Panel.item.Name = name;
				filter.Panel.item.MuscleGroup = filter.main;
				// Secondary muscles are written in the order of GymExercises.Muscles, not in click
				// order, and keep only the keys the filter accepts. filter.main is set just before
				// this.
				filter.Panel.item.SecondaryMuscles = string.Join(StringTable.GetString715(),
					GymExercises.Muscles.Select(SelectorCache.Instance.GetPairKey)
						.Where(filter.IsCheckedOther));
				filter.Panel.item.EquipmentTypeKey = filter.Panel.cboEquipment.ActiveId;
				filter.Panel.item.MeasureKind = measure;
				// A blank unit is replaced with the default for the chosen measure rather than
				// being stored empty.
				filter.Panel.item.DefaultUnit = unit.Length > 0 ? unit : GymExercises.DefaultUnitFor(measure);
				filter.Panel.item.Level = (GymExerciseLevel) int.Parse(cboLevel.ActiveId ?? StringTable.GetString517());
				filter.Panel.item.Instructions = GymTraining.Clip(textInstructions.Buffer.Text, 2000);
				filter.Panel.item.VideoUrl = urlClean ?? string.Empty;
				// Saved with the current local time, after which the dialog reports success.
				GymExercises.Save(filter.Panel.Database, filter.Panel.item, DateTime.Now);
				return true;
			}
		}

		/// <summary>
		/// Returns how many lockers were created. It returns 0 when access is denied, the dialog is
		/// cancelled, or the range is too wide.
		/// </summary>
		public static int CreateResources()
		{
			if (GymAccessRestrictions.IsDenied(StringTable.GetString217()))
			{
				return 0;
			}
			List<Warehouse.Business.Resv.Resource> existing = Warehouse.Business.Resv.Resource.GetAll().ToList();
			// next is the highest key over the selected resources, or 0 when none match. For
			// example, a highest key of 12 proposes the range 13 to 22.
			int next = existing.Where(SelectorCache.Instance.IsRoomResource).Select(SelectorCache.Instance.GetResourceRankKey).DefaultIfEmpty(0).Max();

			Gtk.Box box = new Gtk.Box(Orientation.Vertical, 10);
			Gtk.Entry entryPrefix = new Gtk.Entry { Hexpand = true, MaxLength = 10, Name = StringTable.GetString716() };
			box.Append(LabeledField(Translator.GetString(StringTable.GetString717()), entryPrefix));
			AxisKeyboard.Attach(entryPrefix, 1.0d, true, true);
			Gtk.SpinButton spinFrom = new Gtk.SpinButton(1, 9999, 1) { Value = next + 1, Hexpand = true, Name = StringTable.GetString718(), Numeric = true };
			box.Append(LabeledField(Translator.GetString(StringTable.GetString719()), spinFrom));
			Gtk.SpinButton spinTo = new Gtk.SpinButton(1, 9999, 1) { Value = next + 10, Hexpand = true, Name = StringTable.GetString720(), Numeric = true };
			box.Append(LabeledField(Translator.GetString(StringTable.GetString721()), spinTo));
			Gtk.Label disclaimer = new Gtk.Label(Translator.GetString(StringTable.GetString722())) {
				Xalign = 0f, Wrap = true
			};
			disclaimer.AddCssClass(StringTable.GetString612());
			box.Append(disclaimer);

			if (CreateDialogWindow(box, StringTable.GetString723(), Translator.GetString(StringTable.GetString346())).Run(false) != AxisDialogResult.OK)
			{
				return 0;
			}
			int first = spinFrom.ValueAsInt;
			int last = spinTo.ValueAsInt;
			// A reversed range is swapped, so 20 to 5 becomes 5 to 20.
			if (last < first) { int t = first; first = last; last = t; }
			// A difference of 500 or more is refused, so at most 500 lockers are made per run. For
			// example, 1 to 500 (difference 499) passes, while 1 to 501 is refused.
			if (last - first >= 500)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString724()));
				return 0;
			}
			string prefix = entryPrefix.Text.Trim();
			// A prefix ending in a digit gets a separator, so the number cannot run into it.
			// Without it, prefix "B2" with number 1 would give the same name as prefix "B" with
			// number 21.
			if (prefix.Length > 0 && char.IsDigit(prefix[prefix.Length - 1]))
			{
				prefix += StringTable.GetString725();
			}
			// Comparison ignores case. Because HashSet.Add also records each new name, a name is
			// created once and existing names are skipped rather than duplicated.
			HashSet<string> usedNames = new HashSet<string>(
				existing.Where(SelectorCache.Instance.IsRoomResourceMatch).Select(SelectorCache.Instance.GetResourceNameText), StringComparer.OrdinalIgnoreCase);
			// Codes are gathered from every existing resource, not only the matched ones, because
			// codes must be unique across all of them.
			HashSet<string> usedCodes = new HashSet<string>(existing.Select(SelectorCache.Instance.GetResourceCodeValue), StringComparer.OrdinalIgnoreCase);

			int added = 0;
			// Each locker has capacity 1 and its number as ordinal, and each is committed on its
			// own. Lockers committed before a failing commit therefore remain.
			for (int n = first; n <= last; n++)
			{
				string name = prefix + n.ToString(CultureInfo.InvariantCulture);
				if (!usedNames.Add(name))
				{
					continue;
				}
				string code = BuildResourceCode(prefix, n, usedCodes);
				new Warehouse.Business.Resv.Resource {
					Code = code,
					Name = name,
					Kind = ResourceKind.Locker,
					Capacity = 1,
					Ordinal = n,
					IsActive = true
				}.CommitChanges();
				added++;
			}
			return added;
		}

		/// <summary>
		/// The prefix is upper-cased and stripped of trailing '-' characters before it goes into
		/// the code root. A code already in usedCodes gets a separator and a counter starting at 2,
		/// and the counter rises until Add succeeds, which also reserves the code for later calls
		/// in the same run.
		/// </summary>
		private static string BuildResourceCode(string prefix, int ordinal, HashSet<string> usedCodes)
		{
			string root = string.IsNullOrEmpty(prefix) ? StringTable.GetString726() : (StringTable.GetString726() + prefix.TrimEnd('-').ToUpperInvariant() + StringTable.GetString725());
			string code = root + ordinal.ToString(StringTable.GetString727(), CultureInfo.InvariantCulture);
			int occurrence = 2;
			while (!usedCodes.Add(code))
			{
				code = root + ordinal.ToString(StringTable.GetString727(), CultureInfo.InvariantCulture) + StringTable.GetString725() + occurrence.ToString(CultureInfo.InvariantCulture);
				occurrence++;
			}
			return code;
		}

		/// <summary>
		/// Returns the new booking, or null in any of these cases: no member, the member already
		/// holds a locker, no locker is free, the dialog is cancelled, the selection is bad, or the
		/// service rejects the assignment.
		/// </summary>
		public static Warehouse.Business.Resv.Booking AssignLocker(Partner member, Warehouse.Business.Resv.Resource locker)
		{
			LockerBookingFilter filter = new LockerBookingFilter();
			filter.locker = locker;
			if (member == null)
			{
				return null;
			}
			LockerAssignment current = GymService.LockerOf(member.Id);
			if (current != null)
			{
				// The message names the held locker, or the booking code when the assignment has
				// no locker object.
				MessageError.ShowDialog(string.Format(Translator.GetString(StringTable.GetString728()),
					current.Locker == null ? current.Booking.Code : current.Locker.Name));
				return null;
			}
			// The current assignments are stored on the filter before the query, which is
			// materialised at once by ToList.
			filter.taken = GymService.GetLockerAssignments();
			List<Warehouse.Business.Resv.Resource> lockers = GymService.GetLockers(false)
				.Where(filter.IsNotTaken)
				.ToList();
			if (lockers.Count == 0)
			{
				MessageError.ShowDialog(Translator.GetString(StringTable.GetString729()));
				return null;
			}

			Gtk.Box box = new Gtk.Box(Orientation.Vertical, 10);
			Gtk.Label lblMember = new Gtk.Label(member.Name) { Xalign = 0 };
			lblMember.AddCssClass(StringTable.GetString552());
			box.Append(lblMember);
			Gtk.ComboBoxText cboResource = new Gtk.ComboBoxText { Hexpand = true, Name = StringTable.GetString730() };
			foreach (Warehouse.Business.Resv.Resource r in lockers)
			{
				cboResource.Append(r.Id.ToString(CultureInfo.InvariantCulture), r.Name);
			}
			cboResource.ActiveId = (filter.locker != null && lockers.Any(filter.IsLocker) ? filter.locker.Id : lockers[0].Id).ToString(CultureInfo.InvariantCulture);
			if (cboResource.Active < 0) cboResource.Active = 0;
			box.Append(LabeledField(Translator.GetString(StringTable.GetString731()), cboResource));

			filter.chkUntil = new Gtk.CheckButton {
				Label = Translator.GetString(StringTable.GetString732()),
				Active = false,
				Name = StringTable.GetString733()
			};
			box.Append(filter.chkUntil);
			// The end date defaults to one month from today. Its picker stays disabled until the
			// checkbox is toggled.
			filter.until = DateTime.Today.AddMonths(1);
			filter.btnDate = CreateDatePickerButton(filter.until, filter.SetUntil);
			filter.btnDate.Sensitive = false;
			filter.chkUntil.Toggled += filter.UpdateDateSensitivity;
			box.Append(LabeledField(Translator.GetString(StringTable.GetString734()), filter.btnDate));

			// The charge checkbox exists only when a locker fee item is found, and it starts
			// checked.
			Item fee = LockerActions.FindLockerItem();
			Gtk.CheckButton chkCharge = null;
			if (fee != null)
			{
				chkCharge = new Gtk.CheckButton {
					Label = string.Format(Translator.GetString(StringTable.GetString735()), fee.Name,
						Currency.ToString(fee.RetailPrice)),
					Active = true,
					Name = StringTable.GetString736()
				};
				box.Append(chkCharge);
			}

			if (CreateDialogWindow(box, StringTable.GetString737(), Translator.GetString(StringTable.GetString738())).Run(false) != AxisDialogResult.OK)
			{
				return null;
			}
			// The parsed id is stored on the filter before the lookup on the next step.
			if (!long.TryParse(cboResource.ActiveId, out filter.lockerId))
			{
				return null;
			}
			Warehouse.Business.Resv.Resource chosen = lockers.FirstOrDefault(filter.MatchesLockerId);
			if (chosen == null)
			{
				return null;
			}
			Warehouse.Business.Resv.Booking assigned;
			try
			{
				// The end date is passed only when the checkbox is on, and the fee id is 0 when
				// there is no fee item. An InvalidOperationException from the service is shown to
				// the user and yields null.
				assigned = GymService.AssignLocker(chosen, member.Id, filter.chkUntil.Active ? filter.until : null,
					BusinessDomain.LoggedUser.Id, fee == null ? 0 : fee.Id);
			}
			catch (InvalidOperationException ex)
			{
				MessageError.ShowDialog(ex.Message);
				return null;
			}
			// The fee is booked only after the assignment succeeded, so a rejected assignment
			// never creates a charge.
			if (chkCharge != null && chkCharge.Active)
			{
				LockerActions.BookLocker(member);
			}
			return assigned;
		}

		private static string TranslateText(string value)
		{
			return Translator.GetString(value);
		}
	}
}
