/*
 * Two GTK panels list the gym machines and the exercise catalogue read from the data provider.
 * Each `Reload` fetches every item again and filters it with a case-insensitive substring match on
 * the trimmed search text. It then clears the list box and rebuilds it, with a heading for each
 * group followed by one button row per item. A row click or the new button opens an edit dialog;
 * only a true result runs `ReloadAndNotify`, which rebuilds the list and raises `Changed`.
 * `ExercisePanel` also filters by a muscle combo, borrows `EquipmentPanel.TypeLabel` for equipment
 * names, and shows the starter button only while starter exercises are missing or untranslated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Gdk;
using Gtk;
using Pango;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Presentation.Dialogs;
using W = Warehouse.Business.Translator;

namespace App.Gym
{
    /// <summary>List of the gym machines, grouped by zone and filterable by name, zone or type.</summary>
    public sealed class EquipmentPanel : Box
    {
        /// <summary>
        /// Every change to this entry runs a full `Reload`, including a new query to the provider,
        /// rather than re-filtering a cached list.
        /// </summary>
        readonly Entry txtSearch;
        /// <summary>
        /// Holds the group headings and rows; `Reload` clears it and fills it again each time.
        /// </summary>
        readonly Box list;
        readonly Label lblCount;
        /// <summary>
        /// Raised only after an edit dialog reports a save, never by reloads that come from typing
        /// in the search box.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The constructor builds the widgets but does not call `Reload`, so the list stays empty
        /// until someone calls `Reload` or the search text changes.
        /// </summary>
        public EquipmentPanel() : base(Orientation.Vertical, 12)
        {
            MarginTop = MarginBottom = MarginStart = MarginEnd = 16;

            var search = new Box(Orientation.Horizontal, 8);
            txtSearch = new Entry { Name = StringTable.GetString223(), Hexpand = true, PlaceholderText = W.GetString(StringTable.GetString224()) };
            txtSearch.AddCssClass(StringTable.GetString109());
            txtSearch.Changed += delegate { Reload(); };
            search.Append(txtSearch);
            AxisKeyboard.Attach(txtSearch, 1.0);

            var listButton = Styles.CreateButton(W.GetString(StringTable.GetString225()), false, StringTable.GetString226(), StringTable.GetString227());
            listButton.Hexpand = false;
            // Passes the complete `GetAll` result, ignoring the current search text, and does not
            // reload the panel afterwards.
            listButton.Clicked += delegate { BookingDialogs.ShowEquipmentList(GymEquipment.GetAll(BusinessDomain.DataAccessProvider)); };
            search.Append(listButton);

            var newButton = Styles.CreateButton(W.GetString(StringTable.GetString228()), true, StringTable.GetString229(), StringTable.GetString60());
            newButton.Hexpand = false;
            // A null item asks the dialog to create a new machine; the list is rebuilt and
            // listeners are told only when the dialog returns true.
            newButton.Clicked += delegate { if (BookingDialogs.EditEquipment(null)) ReloadAndNotify(); };
            search.Append(newButton);
            Append(search);

            lblCount = Styles.CreateLabel(StringTable.GetString53(), string.Empty, 0f);
            Append(lblCount);
            list = new Box(Orientation.Vertical, 6);
            var scroll = AxisLayout.VerticalScroll(list, false);
            scroll.Vexpand = true;
            AxisLayout.Transparent(scroll);
            Append(scroll);
        }

        /// <summary>
        /// `Reload` runs before `Changed` is raised, so subscribers react to a panel that already
        /// shows the saved data; with no subscribers the event is skipped.
        /// </summary>
        void ReloadAndNotify()
        {
            Reload();
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null or empty value never matches. The comparison uses the current culture and ignores
        /// case, so a value "Bench Press" matches the needle "press".
        /// </summary>
        static bool Match(string value, string needle)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Only `Dark` and `Broken` get their own text; every other status, `Active` included,
        /// falls to the default label.
        /// </summary>
        public static string StatusLabel(GymEquipmentStatus status)
        {
            switch (status)
            {
                case GymEquipmentStatus.Dark: return W.GetString(StringTable.GetString230());
                case GymEquipmentStatus.Broken: return W.GetString(StringTable.GetString231());
                default: return W.GetString(StringTable.GetString232());
            }
        }

        /// <summary>
        /// Follows the same three-way split as `StatusLabel`, so a status's label and icon always
        /// come from the same case.
        /// </summary>
        public static string StatusIconName(GymEquipmentStatus status)
        {
            switch (status)
            {
                case GymEquipmentStatus.Dark: return StringTable.GetString126();
                case GymEquipmentStatus.Broken: return StringTable.GetString133();
                default: return StringTable.GetString125();
            }
        }

        /// <summary>
        /// An unknown or null type key gives an empty string, so such a type never matches a search
        /// and adds no text to a row.
        /// </summary>
        public static string TypeLabel(string typeKey)
        {
            var type = GymEquipment.TypeOf(typeKey);
            return type != null ? W.GetString(type.Label) : string.Empty;
        }

        public void Reload()
        {
            // The needle is trimmed, so a search of only spaces counts as no search.
            var needle = txtSearch.Text.Trim();
            // With no provider the method returns before touching the count label or the list,
            // leaving whatever was shown before.
            if (BusinessDomain.DataAccessProvider == null)
                return;
            List<GymEquipmentItem> items;
            try
            {
                items = GymEquipment.GetAll(BusinessDomain.DataAccessProvider);
            }
            catch (Exception ex)
            {
                // A failed query is logged and treated as an empty list, so the panel shows its
                // empty message instead of letting the exception leave the entry's event handler.
                ErrorHandling.LogException(ex);
                items = new List<GymEquipmentItem>();
            }

            if (needle.Length > 0)
                items = items.Where(delegate(GymEquipmentItem x) { return Match(x.Name, needle) || Match(x.Zone, needle) || Match(TypeLabel(x.TypeKey), needle); }).ToList();
            // The count is taken after filtering, so it reports the shown items rather than the
            // total.
            lblCount.Text = string.Format(W.GetString(StringTable.GetString233()), items.Count);
            Styles.ClearChildren(list);
            if (items.Count == 0)
            {
                // The two messages separate "nothing matches the search" from "no machines at
                // all", decided by whether a needle is set.
                list.Append(Styles.CreateLabel(StringTable.GetString53(), needle.Length > 0 ? W.GetString(StringTable.GetString235()) : W.GetString(StringTable.GetString234()), 0.5f));
                return;
            }
            // Zones are trimmed and null becomes empty, so " A" and "A" share one group. `GroupBy`
            // keeps the order in which groups first appear and the item order inside each, so
            // headings follow `GetAll` order and are not sorted.
            foreach (var group in items.GroupBy(delegate(GymEquipmentItem x) { return x.Zone != null ? x.Zone.Trim() : string.Empty; }))
            {
                // Machines with no zone are collected under a generic heading, since their key is
                // the empty string.
                list.Append(Styles.CreateLabel(StringTable.GetString236(), group.Key.Length > 0 ? group.Key : W.GetString(StringTable.GetString237()), 0f));
                foreach (var item in group)
                    list.Append(Row(item));
            }
        }

        /// <summary>Row showing the photo when there is one, otherwise the pictogram of the machine type.</summary>
        Widget Row(GymEquipmentItem item)
        {
            var button = new Button { Name = StringTable.GetString238() };
            button.AddCssClass(StringTable.GetString70());
            var row = new Box(Orientation.Horizontal, 12);
            row.AddCssClass(StringTable.GetString36());
            // The photo is read with a separate query per row, and only when `HasPhoto` is set. A
            // null texture from decoding falls back to the type pictogram at the same 48 size.
            var photo = item.HasPhoto ? ExerciseImages.TextureFromBytes(GymEquipment.GetPhoto(BusinessDomain.DataAccessProvider, item.Id), 48) : null;
            row.Append(ExerciseImages.CreatePictureWidget(photo ?? ExerciseImages.GetPictogramTexture(item.TypeKey, 48), 48));
            var info = new Box(Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
            var name = Styles.CreateLabel(StringTable.GetString38(), item.Name, 0f);
            name.Wrap = false;
            name.Ellipsize = EllipsizeMode.End;
            info.Append(name);
            var text = TypeLabel(item.TypeKey);
            // A non-active machine with a status note shows that note in place of the general
            // note. For example, a broken machine with a status note shows the type label, the
            // separator and the status note, and its `Note` is hidden.
            if (item.Status != GymEquipmentStatus.Active && !string.IsNullOrWhiteSpace(item.StatusNote))
                text = text + StringTable.GetString29() + item.StatusNote;
            else if (!string.IsNullOrWhiteSpace(item.Note))
                text = text + StringTable.GetString29() + item.Note;
            var detail = Styles.CreateLabel(StringTable.GetString86(), text, 0f);
            detail.Wrap = false;
            detail.Ellipsize = EllipsizeMode.End;
            info.Append(detail);
            row.Append(info);
            row.Append(Styles.CreateChip(StatusLabel(item.Status), StatusIconName(item.Status)));
            button.Child = row;
            // The handler captures this row's item, so the dialog edits exactly the machine the
            // row was built from.
            button.Clicked += delegate { if (BookingDialogs.EditEquipment(item)) ReloadAndNotify(); };
            return button;
        }
    }

    /// <summary>Catalogue of exercises, grouped by muscle group and filterable by muscle or text. A button loads the starter catalogue while some of it is missing or untranslated.</summary>
    public sealed class ExercisePanel : Box
    {
        readonly Entry txtSearch;
        readonly Box list;
        readonly Label lblCount;
        readonly Button btnStarter;
        /// <summary>
        /// The first entry has an empty id, which `Reload` reads as "all muscles".
        /// </summary>
        readonly Gtk.ComboBoxText cboMuscle;

        public event EventHandler Changed;

        public ExercisePanel() : base(Orientation.Vertical, 12)
        {
            MarginTop = MarginBottom = MarginStart = MarginEnd = 16;

            var search = new Box(Orientation.Horizontal, 8);
            txtSearch = new Entry { Name = StringTable.GetString239(), Hexpand = true, PlaceholderText = W.GetString(StringTable.GetString240()) };
            txtSearch.AddCssClass(StringTable.GetString109());
            txtSearch.Changed += delegate { Reload(); };
            search.Append(txtSearch);
            AxisKeyboard.Attach(txtSearch, 1.0);

            cboMuscle = new Gtk.ComboBoxText { Name = StringTable.GetString241(), Valign = Align.Center };
            cboMuscle.Append(string.Empty, W.GetString(StringTable.GetString242()));
            foreach (var muscle in GymExercises.Muscles)
                cboMuscle.Append(muscle.Key, W.GetString(muscle.Value));
            // The first entry is selected before the `Changed` handler is attached, so
            // construction does not trigger a `Reload`.
            cboMuscle.Active = 0;
            cboMuscle.Changed += delegate { Reload(); };
            search.Append(cboMuscle);

            btnStarter = Styles.CreateButton(W.GetString(StringTable.GetString243()), false, StringTable.GetString244(), StringTable.GetString245());
            btnStarter.Hexpand = false;
            btnStarter.Clicked += delegate { StarterButton(); };
            search.Append(btnStarter);

            var newButton = Styles.CreateButton(W.GetString(StringTable.GetString246()), true, StringTable.GetString247(), StringTable.GetString60());
            newButton.Hexpand = false;
            newButton.Clicked += delegate { if (BookingDialogs.EditExercise(null)) ReloadAndNotify(); };
            search.Append(newButton);
            Append(search);

            lblCount = Styles.CreateLabel(StringTable.GetString53(), string.Empty, 0f);
            Append(lblCount);
            list = new Box(Orientation.Vertical, 6);
            var scroll = AxisLayout.VerticalScroll(list, false);
            scroll.Vexpand = true;
            AxisLayout.Transparent(scroll);
            Append(scroll);
        }

        void ReloadAndNotify()
        {
            Reload();
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>After confirmation, loads the missing starter exercises and translates the seeded ones left untranslated.</summary>
        void StarterButton()
        {
            // When access is denied the method returns at once, with no counting and no dialog.
            if (GymAccessRestrictions.IsDenied(StringTable.GetString248()))
                return;
            // The same translation delegate is used for counting, loading and repairing, so every
            // step compares against the same translated text.
            Func<string, string> translate = delegate(string text) { return W.GetString(text); };
            var missing = GymExercises.MissingStarter(BusinessDomain.DataAccessProvider);
            var untranslated = GymExercises.Untranslated(BusinessDomain.DataAccessProvider, translate).Count;
            // With nothing missing and nothing untranslated, only an information message is shown
            // and no data changes.
            if (missing == 0 && untranslated == 0)
            {
                MessageError.ShowDialog(W.GetString(StringTable.GetString249()), ErrorSeverity.Info);
                return;
            }
            // Missing exercises take priority in the message. For example, with 0 missing and 3
            // untranslated, the untranslated text is shown with 3.
            var message = missing > 0
                ? string.Format(W.GetString(StringTable.GetString251()), missing)
                : string.Format(W.GetString(StringTable.GetString250()), untranslated);
            // The dialog is disposed by `using`; any response other than OK, closing the window
            // included, ends the method without loading.
            using (var dlg = new MessageOkCancel(W.GetString(StringTable.GetString243()), string.Empty, message, StringTable.GetString6())) {
            if (dlg.Run() != ResponseType.Ok)
                return; }
            GymExercises.LoadStarter(BusinessDomain.DataAccessProvider, translate, DateTime.Now);
            // After loading, also repair any seeded row a previous run left untranslated.
            GymExercises.TranslateStarter(BusinessDomain.DataAccessProvider, translate);
            // The rebuild recomputes the starter counts, so the starter button hides itself once
            // nothing is left to load or translate.
            ReloadAndNotify();
        }

        /// <summary>
        /// A key with no known muscle name gives an empty string, which `Row` later drops from the
        /// detail line.
        /// </summary>
        public static string MuscleLabel(string muscleKey)
        {
            var label = GymExercises.MuscleName(muscleKey);
            return label != null ? W.GetString(label) : string.Empty;
        }

        public static string LevelLabel(GymExerciseLevel level)
        {
            // `LevelName` must not return null here, because `Length` is read directly; an empty
            // name gives an empty label.
            var label = GymExercises.LevelName(level);
            return label.Length > 0 ? W.GetString(label) : string.Empty;
        }

        public static string MeasureLabel(GymMeasureKind kind)
        {
            // When no measure matches, `FirstOrDefault` returns a default pair whose `Value` is
            // null, so an unknown kind becomes an empty string.
            var label = GymExercises.Measures.FirstOrDefault(delegate(KeyValuePair<GymMeasureKind, string> x) { return x.Key == kind; }).Value;
            return label != null ? W.GetString(label) : string.Empty;
        }

        public void Reload()
        {
            var needle = txtSearch.Text.Trim();
            // `ActiveId` is null when nothing is selected; it becomes empty and then means no
            // muscle filter.
            var muscle = cboMuscle.ActiveId ?? string.Empty;
            if (BusinessDomain.DataAccessProvider == null)
                return;
            List<GymExerciseItem> items;
            int missingStarter;
            try
            {
                items = GymExercises.GetAll(BusinessDomain.DataAccessProvider);
                // The starter count adds missing and untranslated entries. Any exception also
                // resets it to 0, which hides the starter button.
                missingStarter = GymExercises.MissingStarter(BusinessDomain.DataAccessProvider) + GymExercises.Untranslated(BusinessDomain.DataAccessProvider, delegate(string applicationKey) { return W.GetString(applicationKey); }).Count;
            }
            catch (Exception ex)
            {
                ErrorHandling.LogException(ex);
                items = new List<GymExerciseItem>();
                missingStarter = 0;
            }

            btnStarter.Visible = missingStarter > 0;

            if (muscle.Length > 0)
                items = items.Where(delegate(GymExerciseItem x) { return x.MuscleGroup == muscle || GymExercises.SplitMuscles(x.SecondaryMuscles).Contains(muscle); }).ToList();
            if (needle.Length > 0)
                items = items.Where(delegate(GymExerciseItem x) { return Match(x.Name, needle) || Match(MuscleLabel(x.MuscleGroup), needle) || Match(EquipmentPanel.TypeLabel(x.EquipmentTypeKey), needle); }).ToList();
            lblCount.Text = string.Format(W.GetString(StringTable.GetString252()), items.Count);
            Styles.ClearChildren(list);
            if (items.Count == 0)
            {
                // The "no results" text appears whenever either filter is active; otherwise the
                // catalogue is truly empty.
                list.Append(Styles.CreateLabel(StringTable.GetString53(), needle.Length > 0 || muscle.Length > 0 ? W.GetString(StringTable.GetString254()) : W.GetString(StringTable.GetString253()), 0.5f));
                return;
            }
            // Unlike zones, muscle keys are not trimmed, only null is mapped to empty; groups keep
            // their first-appearance order.
            foreach (var group in items.GroupBy(delegate(GymExerciseItem x) { return x.MuscleGroup != null ? x.MuscleGroup : string.Empty; }))
            {
                list.Append(Styles.CreateLabel(StringTable.GetString236(), group.Key.Length > 0 ? MuscleLabel(group.Key) : W.GetString(StringTable.GetString255()), 0f));
                foreach (var item in group)
                    list.Append(Row(item));
            }
        }

        static bool Match(string value, string needle)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>The photo of the exercise when there is one, otherwise its default picture.</summary>
        public static Texture LoadPhoto(GymExerciseItem item, int size)
        {
            // The stored photo is read only when `HasPhoto` is set. When it is absent or cannot be
            // decoded, the default exercise picture is drawn at the same size.
            var texture = item.HasPhoto ? ExerciseImages.TextureFromBytes(GymExercises.GetPhoto(BusinessDomain.DataAccessProvider, item.Id), size) : null;
            return texture ?? ExerciseImages.GetExerciseTexture(item, size);
        }

        Widget Row(GymExerciseItem item)
        {
            var button = new Button { Name = StringTable.GetString256() };
            button.AddCssClass(StringTable.GetString70());
            var row = new Box(Orientation.Horizontal, 12);
            row.AddCssClass(StringTable.GetString36());
            row.Append(ExerciseImages.CreatePictureWidget(LoadPhoto(item, 56), 56));
            var info = new Box(Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
            var name = Styles.CreateLabel(StringTable.GetString38(), item.Name, 0f);
            name.Wrap = false;
            name.Ellipsize = EllipsizeMode.End;
            info.Append(name);
            // The detail line is built from up to three parts: the equipment type, the joined
            // secondary muscle labels, and the measure label.
            var meta = new System.Collections.Generic.List<string> { EquipmentPanel.TypeLabel(item.EquipmentTypeKey) };
            var secondary = GymExercises.SplitMuscles(item.SecondaryMuscles);
            if (secondary.Count > 0)
                meta.Add(string.Join(StringTable.GetString21(), secondary.Select(delegate(string x) { return MuscleLabel(x); })));
            meta.Add(MeasureLabel(item.MeasureKind));
            // Empty parts are dropped before joining, so no doubled separators appear. For
            // example, with no type label and no secondary muscles, the line is just the measure
            // label.
            var detail = Styles.CreateLabel(StringTable.GetString86(), string.Join(StringTable.GetString29(), meta.Where(delegate(string x) { return x.Length > 0; })), 0f);
            detail.Wrap = false;
            detail.Ellipsize = EllipsizeMode.End;
            info.Append(detail);
            row.Append(info);
            // The chip icon has three cases: `Advanced`, `Intermediate`, and a shared icon for
            // every other level.
            row.Append(Styles.CreateChip(LevelLabel(item.Level), item.Level == GymExerciseLevel.Advanced ? StringTable.GetString133() : item.Level == GymExerciseLevel.Intermediate ? StringTable.GetString257() : StringTable.GetString183()));
            button.Child = row;
            // The handler captures this row's item, so saving an edit rebuilds the list and raises
            // `Changed`.
            button.Clicked += delegate { if (BookingDialogs.EditExercise(item)) ReloadAndNotify(); };
            return button;
        }
    }
}
