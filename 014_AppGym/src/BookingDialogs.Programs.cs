/*
 * Builds the modal GTK dialogs for gym training programs: editing a program or template,
 * prescribing a program to clients, copying a week, saving a copy as a template, deactivating a
 * program and editing one day's exercises. Each public dialog first checks the "edit-program"
 * access restriction and returns false when it is denied. It then reads current data through
 * BusinessDomain.DataAccessProvider, builds a form and runs the window in a loop. Cancel returns
 * false, a validation or save message re-runs the same window, and a successful GymTraining call
 * returns true. The private helpers parse and format numeric entry text and build the small
 * widgets and default sets used by the routine editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
    public static partial class BookingDialogs
    {
        /// <summary>
        /// Opens the editor for a new or stored program or template. Returns true only once
        /// GymTraining.SaveProgram succeeds, and false on denial, cancel or a save exception.
        /// </summary>
        public static bool EditProgram(GymProgram program)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            DataProvider provider = BusinessDomain.DataAccessProvider;

            // Re-read so the dialog never edits a stale copy.
            if (program.Id > 0L)
            {
                // An id above zero means a stored row. If the re-read returns null, the caller's
                // object is kept, so the dialog still opens.
                program = GymRoutines.GetProgram(provider, program.Id, true) ?? program;
            }

            Box form = new Box(Orientation.Vertical, 10);

            Entry entTitle = new Entry
            {
                Hexpand = true, MaxLength = 150, Text = program.Name ?? string.Empty, Name = "gym-prog-title"
            };
            AxisKeyboard.Attach(entTitle, 1d, true, true);
            form.Append(LabeledField(Translator.GetString("Naslov"), entTitle));

            Box weeksRow = new Box(Orientation.Horizontal, 10) { Homogeneous = true };
            // The spin ranges bound weeks to 1–52 and days to 1–7. Math.Max lifts a stored 0 or a
            // negative value to 1, so a new program with Weeks 0 opens at 1.
            SpinButton sbWeeks = new SpinButton(1d, 52d, 1d)
            {
                Value = Math.Max(1, program.Weeks), Numeric = true, Name = "gym-weeks"
            };
            SpinButton sbDays = new SpinButton(1d, 7d, 1d)
            {
                Value = Math.Max(1, program.DaysPerWeek), Numeric = true, Name = "gym-days"
            };
            weeksRow.Append(LabeledField(Translator.GetString("Broj sedmica"), sbWeeks));
            weeksRow.Append(LabeledField(Translator.GetString("Dana u sedmici"), sbDays));
            form.Append(weeksRow);

            // Stored programs keep their own start date, which may be null, and new ones default
            // to today. The picker callback below overwrites this captured variable.
            DateTime? start = program.Id > 0 ? program.StartDate : DateTime.Today;

            // The combo is built even for templates, where it is never shown, so the save path can
            // read ActiveId in both cases. Its ids are the enum values written as text.
            ComboBoxText cboStatus = new ComboBoxText { Hexpand = true, Name = "gym-status" };
            cboStatus.Append(((int)GymProgramStatus.Active).ToString(), Translator.GetString("Aktivan"));
            cboStatus.Append(((int)GymProgramStatus.Completed).ToString(), Translator.GetString("Završen"));
            cboStatus.ActiveId = ((int)program.Status).ToString();

            // Template rows carry no start date / status.
            if (!program.IsTemplate)
            {
                Box meta = new Box(Orientation.Horizontal, 10) { Homogeneous = true };
                meta.Append(LabeledField(Translator.GetString("Početak"), CreateDatePickerButton(start, (s) => start = s)));
                meta.Append(LabeledField(Translator.GetString("Status"), cboStatus));
                form.Append(meta);
            }

            Entry entNote = new Entry
            {
                Hexpand = true, MaxLength = 1000, Text = program.Note ?? string.Empty, Name = "gym-prog-note"
            };
            AxisKeyboard.Attach(entNote, 1d, true, true);
            form.Append(LabeledField(Translator.GetString("Napomena"), entNote));
            form.Append(CreateWrappedLabel(Translator.GetString("Opis programa (opcionalno)")));

            AxisWindow dlg = CreateDialogWindow(
                form,
                "gym-program",
                program.Id > 0 ? program.Name
                    : (program.IsTemplate ? Translator.GetString("Novi šablon") : Translator.GetString("Novi program")));

            while (true)
            {
                // Resetting Result before each Run keeps the previous outcome from being reused
                // when the same window is shown again after a message.
                dlg.Result = AxisDialogResult.None;
                if (dlg.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                // Clip limits the title to 150 characters, matching MaxLength, and an empty result
                // sends the user back to the open window.
                string clipped = GymTraining.Clip(entTitle.Text, 150);

                // The title is the only mandatory field.
                if (clipped.Length == 0)
                {
                    MessageError.ShowDialog(Translator.GetString("Naslov je obavezan."), ErrorSeverity.Medium);
                    continue;
                }

                // Templates always save a null start date; for other programs the time part of the
                // picked date is dropped.
                DateTime? date = program.IsTemplate ? (DateTime?)null : start?.Date;
                // A changed start date or day count shifts the existing assignments.
                bool shiftAssignments = program.Id > 0 && (date != program.StartDate
                    || sbDays.ValueAsInt != program.DaysPerWeek);

                // The shift comparison above must run before these lines overwrite StartDate and
                // DaysPerWeek. Moving a stored start by a week sets it, and a new program with Id
                // 0 never shifts.
                program.Name = clipped;
                program.Weeks = sbWeeks.ValueAsInt;
                program.DaysPerWeek = sbDays.ValueAsInt;
                program.StartDate = date;
                // Any selection other than Completed, including no active item, saves as Active.
                program.Status = (cboStatus.ActiveId == ((int)GymProgramStatus.Completed).ToString()
                    ? GymProgramStatus.Completed : GymProgramStatus.Active);
                program.Note = GymTraining.Clip(entNote.Text, 1000);

                // A brand-new program starts with its author as trainer.
                if (program.Id <= 0 && program.TrainerUserId <= 0)
                {
                    program.TrainerUserId = CheckInFlows.UserId;
                }

                try
                {
                    // The current time and TranslateText are handed to the save. A thrown
                    // exception is logged, shown and ends the dialog with false instead of
                    // re-running it.
                    GymTraining.SaveProgram(provider, program, shiftAssignments, TranslateText, DateTime.Now);
                    return true;
                }
                catch (Exception ex)
                {
                    ErrorHandling.LogException(ex, ErrorSeverity.High);
                    MessageError.ShowDialog(ex.Message, ErrorSeverity.Medium);
                    return false;
                }
            }
        }

        // ── Clients: prescribe a program ──────────────────────────────
        public static bool AssignProgramToPartner(GymProgram program, Partner member)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            DataProvider provider = BusinessDomain.DataAccessProvider;

            // Returns true once GymTraining.Assign has been called for the picked program and the
            // chosen members.
            Box box = new Box(Orientation.Vertical, 10);

            ComboBoxText cboProgram = null;
            List<Partner> chosen = new List<Partner>();
            // When a member is given, the member list is fixed and the program is picked from a
            // combo. Without one, members come from a chooser button and the program must come
            // from the argument.
            if (member != null)
            {
                chosen.Add(member);
                // An empty program list ends the dialog before any window is built.
                List<GymProgram> programs = GymRoutines.GetPrograms(provider, 0L);

                if (programs.Count == 0)
                {
                    MessageError.ShowDialog(Translator.GetString("Prvo kreirajte program."), ErrorSeverity.Low);
                    return false;
                }

                cboProgram = new ComboBoxText { Hexpand = true, Name = "gym-assign-program" };
                foreach (GymProgram p in programs)
                {
                    // Combo ids are program ids as text, and each label shows the name, weeks and
                    // days per week.
                    cboProgram.Append(p.Id.ToString(), $"{p.Name} — {p.Weeks} / {p.DaysPerWeek}");
                }
                // Index 0 preselects the first listed program.
                cboProgram.Active = 0;

                Label who = new Label(member.Name) { Xalign = 0f };
                who.AddCssClass(Styles.MemberNameClass);
                box.Append(who);
                box.Append(LabeledField(Translator.GetString("Program"), cboProgram));
            }
            else
            {
                Label members = new Label(Translator.GetString("Nije izabran nijedan klijent.")) { Xalign = 0f, Wrap = true };
                members.AddCssClass(Styles.HintClass);

                Button choose = new Button { Label = Translator.GetString("Izaberi…"), Hexpand = true, Name = "gym-assign-members" };
                choose.Clicked += (s, ev) =>
                {
                    // Each click replaces the whole chosen list rather than adding to it. Because
                    // the lambda reassigns the captured variable, the later member check sees the
                    // newest list.
                    chosen = GymTraining.ChooseMembers();
                    members.Text = chosen.Count == 0
                        ? Translator.GetString("Nije izabran nijedan klijent.")
                        : string.Format(Translator.GetString("Izabrano klijenata: {0}"), chosen.Count);
                };

                box.Append(LabeledField(Translator.GetString("Klijenti"), choose));
                box.Append(members);
            }

            // The start defaults to today, and the picker callback overwrites this captured value.
            DateTime? start = DateTime.Today;
            box.Append(LabeledField(Translator.GetString("Početak"), CreateDatePickerButton(start, (s) => start = s)));
            box.Append(CreateWrappedLabel(Translator.GetString("Dana odabranom danu u programu")));

            AxisWindow dlg = CreateDialogWindow(box, "gym-assign", program != null ? program.Name : Translator.GetString("Svi klijenti"));

            while (true)
            {
                dlg.Result = AxisDialogResult.None;
                if (dlg.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                long programId;
                // A program argument takes precedence over the combo, and either way the program
                // is re-read by id. A failed parse or a missing row gives null and another try.
                GymProgram picked = program != null ? GymRoutines.GetProgram(provider, program.Id, true)
                    : (long.TryParse(cboProgram?.ActiveId, out programId) ? GymRoutines.GetProgram(provider, programId, true) : null);

                if (picked == null)
                {
                    MessageError.ShowDialog(Translator.GetString("Izaberite program."), ErrorSeverity.Medium);
                    continue;
                }

                if (chosen.Count == 0)
                {
                    MessageError.ShowDialog(Translator.GetString("Nije izabran nijedan klijent."), ErrorSeverity.Medium);
                    continue;
                }

                // Distinct drops duplicate member ids, so a member chosen twice is assigned once.
                // The current user id, the start date and the current time go along with the ids.
                GymTraining.Assign(provider, picked, chosen.Select((p) => p.Id).Distinct(),
                    CheckInFlows.UserId, start, TranslateText, DateTime.Now);
                return true;
            }
        }

        // ── Copy a week ─────────────────────────────────────
        public static bool CopyWeekDialog(GymProgram program)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            DataProvider provider = BusinessDomain.DataAccessProvider;

            // Re-read so the listed weeks are current.
            program = GymRoutines.GetProgram(provider, program.Id, true);
            // Unlike EditProgram, there is no fallback here: a missing row ends the dialog with
            // false.
            if (program == null)
            {
                return false;
            }

            // Weeks that hold routines, in ascending order.
            List<int> weeks = program.Routines
                .Where((r) => IsWithinWeeks(program, r))
                .Select((r) => GetRoutineWeek(r))
                .Distinct()
                .OrderBy((w) => w)
                .ToList();

            // A program with no routines in range has nothing to copy, so no window is shown.
            if (weeks.Count == 0)
            {
                return false;
            }

            Box form = new Box(Orientation.Vertical, 10);
            Box row = new Box(Orientation.Horizontal, 10) { Homogeneous = true };

            // Combo ids are the week numbers as text, which lets ActiveId be set from a number and
            // parsed back directly.
            ComboBoxText cboFrom = new ComboBoxText { Hexpand = true, Name = "gym-copy-to" };
            foreach (int week in weeks)
            {
                cboFrom.Append(week.ToString(), string.Format(Translator.GetString("Sedmica {0}"), week));
            }

            // The preselected week is the highest GetRoutineWeekNumber among routines passing
            // HasExercisesInWeeks, or the first listed week when none pass. If those give 2 and 3,
            // initial is 3 and the spin starts at 4. An initial of 52 keeps the spin at 52 through
            // Math.Min.
            int initial = program.Routines
                .Where((r) => HasExercisesInWeeks(program, r))
                .Select((r) => GetRoutineWeekNumber(r))
                .DefaultIfEmpty(weeks[0])
                .Max();
            cboFrom.ActiveId = initial.ToString();

            SpinButton spbTo = new SpinButton(1d, 52d, 1d) { Value = Math.Min(52, initial + 1), Numeric = true, Name = "gym-copy-repeat" };
            // Each change of the source week passes both widgets to OnFromChanged.
            cboFrom.Changed += (s, ev) => OnFromChanged(cboFrom, spbTo);

            row.Append(LabeledField(Translator.GetString("Kopiraj u"), cboFrom));
            row.Append(LabeledField(Translator.GetString("Ponavljaj svake"), spbTo));
            form.Append(row);

            // Templates get no check button, so chkTimes stays null and the copy receives false
            // for the times option.
            CheckButton chkTimes = program.IsTemplate ? null : new CheckButton
            {
                Label = Translator.GetString("Kopiraj i planirana vremena"), Name = "gym-copy-times"
            };
            if (chkTimes != null)
            {
                form.Append(chkTimes);
            }

            form.Append(CreateWrappedLabel(Translator.GetString("Samo pozicije koje se šalju — postojeće samo proširuju")));

            AxisWindow dlg = CreateDialogWindow(form, "gym-copy-week-title", program.Name);
            // added is declared outside the loop and passed by ref on every attempt, so whatever
            // CopyWeek leaves in it carries into the next try. The dialog reports true only if it
            // ends above zero.
            int added = 0;

            while (true)
            {
                dlg.Result = AxisDialogResult.None;
                if (dlg.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                // A missing or unparsable selection becomes week 0.
                int from = int.TryParse(cboFrom.ActiveId, out int parsedFrom) ? parsedFrom : 0;

                string result = GymTraining.CopyWeek(provider, program.Id, from, spbTo.ValueAsInt,
                    chkTimes?.Active ?? false, TranslateText, DateTime.Now, ref added);

                // A null result means success; any string is an error message that is shown before
                // the window runs again.
                if (result == null)
                {
                    return added > 0;
                }

                MessageError.ShowDialog(result, ErrorSeverity.Medium);
            }
        }

        // ── Save as template ───────────────────────────────────────────
        public static bool SaveAsTemplate(GymProgram program)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            // The title comes from a one-shot window with no retry loop. The source program is
            // re-read only after OK, and a missing row returns false.
            Box box = new Box(Orientation.Vertical, 10);

            Entry ent = new Entry
            {
                Hexpand = true, MaxLength = 150, Text = program.Name ?? string.Empty, Name = "gym-template-title"
            };
            AxisKeyboard.Attach(ent, 1d, true, true);
            box.Append(LabeledField(Translator.GetString("Naslov novog šablona"), ent));
            box.Append(CreateWrappedLabel(Translator.GetString("Kopija programa kao predložak")));

            if (CreateDialogWindow(box, "gym-template-title-row", Translator.GetString("Sačuvaj kao šablon")).Run(false) != AxisDialogResult.Ok)
            {
                return false;
            }

            GymProgram source = GymRoutines.GetProgram(BusinessDomain.DataAccessProvider, program.Id, true);

            if (source == null)
            {
                return false;
            }

            // The entry text is passed as typed, together with the current user id and time, and
            // reaching this line returns true.
            GymTraining.SaveAsTemplate(BusinessDomain.DataAccessProvider, source, ent.Text, CheckInFlows.UserId, TranslateText, DateTime.Now);
            return true;
        }

        // ── Delete a program ──────
        public static bool ConfirmDeleteProgram(GymProgram program)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            // The using block disposes the confirmation before the delete runs. Only a response
            // equal to Ok as an int goes on to the delete.
            using (MessageOkCancel confirm = new MessageOkCancel(
                Translator.GetString("Deaktivacija"),
                string.Empty,
                string.Format(
                    Translator.GetString("Deaktivirati šablon programa „{0}“? Klijenti koji ga već vježbaju nastavljaju dalje."),
                    program.Name),
                StringTable.GetString6()))
            {
                if ((int)confirm.Run() != (int)ResponseType.Ok)
                {
                    return false;
                }
            }

            // As with CopyWeek, a null result means success and any other string is shown as the
            // error.
            string result = GymTraining.DeleteProgram(BusinessDomain.DataAccessProvider, program.Id, TranslateText);

            if (result == null)
            {
                return true;
            }

            MessageError.ShowDialog(result, ErrorSeverity.Medium);
            return false;
        }

        /// <summary>
        /// Maps a set kind to its translated label. Any kind not listed, reps included, falls to
        /// the default label.
        /// </summary>
        private static string SetKindLabel(GymSetKind kind)
        {
            switch (kind)
            {
                case GymSetKind.Time: return Translator.GetString("Vreme (trajanje)");
                case GymSetKind.Distance: return Translator.GetString("Distanca");
                case GymSetKind.TimeDistance: return Translator.GetString("Vreme i distanca");
                default: return Translator.GetString("Ponavljanja");
            }
        }

        // Tolerant numeric parse: a decimal comma is accepted as well.
        private static double? ParseNullableDouble(string text)
        {
            // Commas become dots and parsing uses the invariant culture, so "2,5" and "2.5" both
            // give 2.5. Null, blank or unparsable text gives null. "1,000.5" turns into "1.000.5",
            // which fails.
            text = text?.Trim().Replace(',', '.') ?? string.Empty;
            return text.Length > 0
                && double.TryParse(text, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : (double?)null;
        }

        private static int? ParseNullableInt(string text)
        {
            double? d = ParseNullableDouble(text);
            // Math.Round uses its default to-even rule, so "2.5" gives 2, "3.5" gives 4 and "7,6"
            // gives 8. Text that is not a number stays null.
            return d.HasValue ? (int)Math.Round(d.Value) : (int?)null;
        }

        // Zero-blanked so an empty value shows no "0".
        private static string FormatDecimal(double? value)
        {
            // Negative values are blanked as well, and positive values are formatted by
            // GymRoutines.Number.
            return value.HasValue && value.Value > 0d ? GymRoutines.Number(value.Value) : string.Empty;
        }

        private static string FormatDecimal(int? value)
        {
            // The int overload formats with the invariant culture, so 1500 prints as "1500" with
            // no group separator.
            return value.HasValue && value.Value > 0 ? value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// Builds a fixed-width numeric entry. WidthChars and MaxWidthChars are both set to chars,
        /// so the entry does not widen with its text. Every edit passes the full raw text to
        /// changed, not a parsed value.
        /// </summary>
        private static Entry CreateEntry(string text, int chars, string name, Action<string> changed)
        {
            Entry entry = new Entry
            {
                Text = text, WidthChars = chars, MaxWidthChars = chars, Name = name,
                InputPurpose = InputPurpose.Number
            };
            entry.Changed += (s, ev) => changed(entry.Text);
            AxisKeyboard.Attach(entry, 1d, true, true);
            return entry;
        }

        /// <summary>
        /// Builds an icon-only button with an icon of size 18 drawn in Styles.Ink, so the tooltip
        /// is its only text.
        /// </summary>
        private static Button CreateIconButton(string iconName, string tooltip, string name, Action clicked)
        {
            Button remove = new Button { Name = name, TooltipText = tooltip, Valign = Align.Center };
            remove.AddCssClass(Styles.IconButtonClass);
            remove.Child = Icons.CreateIcon(iconName, Styles.Ink, 18);
            remove.Clicked += (s, ev) => clicked();
            return remove;
        }

        // A fresh set matching the exercise's measure kind.
        private static GymRoutineSet CreateDefaultSet(GymExerciseItem ex)
        {
            // A null exercise falls back to Reps. Time gives a 600-second set, Distance gives 1000
            // metres and TimeDistance gives both. Reps and any unlisted kind give 12 to 12 reps.
            switch (ex?.MeasureKind ?? GymMeasureKind.Reps)
            {
                case GymMeasureKind.Time:
                    return new GymRoutineSet { DurationSec = 600 };
                case GymMeasureKind.Distance:
                    return new GymRoutineSet { DistanceM = 1000 };
                case GymMeasureKind.TimeDistance:
                    return new GymRoutineSet { DurationSec = 600, DistanceM = 1000 };
                case GymMeasureKind.Reps:
                    return new GymRoutineSet { RepsMin = 12, RepsMax = 12 };
                default:
                    return new GymRoutineSet { RepsMin = 12, RepsMax = 12 };
            }
        }

        // ── One day's exercises ────────────────────────────
        public static bool EditRoutine(GymProgram program, long assignmentId)
        {
            if (GymAccessRestrictions.IsDenied("edit-program"))
            {
                return false;
            }

            DataProvider provider = BusinessDomain.DataAccessProvider;
            // The routine is looked up by the assignment id, and a null result shows a message and
            // returns false.
            GymRoutine routine = GymRoutines.GetRoutine(provider, assignmentId);

            if (routine == null)
            {
                MessageError.ShowDialog(Translator.GetString("Ovaj dan programa više nije dostupan."), ErrorSeverity.Medium);
                return false;
            }

            // Library first so measure kinds are known by the time the rows are built.
            List<GymExerciseItem> library = GymExercises.GetAll(provider);
            // known starts with the exercises the routine references. Every library item then
            // replaces or adds its own entry by id, so ids outside the library keep the copy from
            // GetMany.
            Dictionary<long, GymExerciseItem> known = GymExercises.GetMany(
                provider, routine.Exercises.Select((x) => x.ExerciseId));

            foreach (GymExerciseItem known_ in library)
            {
                known[known_.Id] = known_;
            }

            Box form = new Box(Orientation.Vertical, 10);

            Box top = new Box(Orientation.Horizontal, 10);
            Entry entTitle = new Entry
            {
                Hexpand = true, MaxLength = 150, Text = routine.Title ?? string.Empty,
                Name = "gym-day-title"
            };
            AxisKeyboard.Attach(entTitle, 1d, true, true);
            Widget titleCell = LabeledField(Translator.GetString("Naslov"), entTitle);
            titleCell.Hexpand = true;
            top.Append(titleCell);

            DateTime? date = routine.PlannedDate;
            top.Append(LabeledField(Translator.GetString("Datum"), CreateDatePickerButton(date, (d) => date = d)));
            form.Append(top);

            Entry entNote = new Entry
            {
                Hexpand = true, MaxLength = 1000, Text = routine.Note ?? string.Empty, Name = "gym-day-note"
            };
            AxisKeyboard.Attach(entNote, 1d, true, true);
            form.Append(LabeledField(Translator.GetString("Napomena"), entNote));

            // This list object is shared with AddExercise and RebuildList, and it is assigned back
            // to routine.Exercises on save.
            List<GymRoutineExercise> exercises = routine.Exercises;

            Box list = new Box(Orientation.Vertical, 8);
            ScrolledWindow listScroll = AxisLayout.VerticalScroll(list, false);
            // The height is the screen height less 380, capped at 620 and raised to at least 240.
            // A 900 screen gives 520, a 1200 screen gives 620 and a 600 screen gives 240.
            listScroll.SetSizeRequest(-1, Math.Max(240, Math.Min(ScreenInfo.Height - 380, 620)));
            form.Append(listScroll);

            // The exercise list is re-rendered on every structural change.
            Action rebuild = null;
            // rebuild is declared null first so both lambdas can capture it. addExercise reads it
            // only when invoked, after the next statement has assigned it, and rebuild passes
            // itself to RebuildList so later actions can render the list again.
            Action addExercise = () => AddExercise(library, known, exercises, rebuild);
            rebuild = () => RebuildList(list, exercises, known, addExercise, rebuild);

            rebuild();

            // The day's title is added to the window title only when TitleName gives a non-empty
            // value, and 1040 is passed as an extra argument.
            AxisWindow dlg = CreateDialogWindow(form, "gym-exercises-title",
                GymRoutines.TitleName(routine.Title).Length > 0 ? string.Format("{0} - {1}", program.Name, routine.Title) : program.Name, 1040);

            while (true)
            {
                dlg.Result = AxisDialogResult.None;
                if (dlg.Run(false) != AxisDialogResult.Ok)
                {
                    return false;
                }

                // The title and note are stored as typed, with no clipping in this method, and the
                // date loses its time part.
                routine.Title = entTitle.Text;
                routine.PlannedDate = date?.Date;
                routine.Note = entNote.Text;
                routine.Exercises = exercises;

                string result = GymTraining.SaveRoutine(provider, routine, TranslateText);

                if (result == null)
                {
                    return true;
                }

                MessageError.ShowDialog(result, ErrorSeverity.Medium);
                // After an error message, the same exercises list is set on the routine again and
                // the window runs once more with its rows as they were.
                routine.Exercises = exercises;
            }
        }
    }
}
