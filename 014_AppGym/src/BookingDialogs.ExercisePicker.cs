/*
 * Rebuilds the exercise picker's list from the library, optionally narrowed by the trimmed search
 * text, as muscle-group headers each followed by one button per exercise. A SearchFilter made for
 * each rebuild holds the needle, its text matcher and the owning picker. Every button gets its own
 * PickHandler, which carries that filter and one exercise. Clicking a button stores the exercise
 * on the picker, marks the dialog result OK and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.Business.Resv;

namespace App.Gym
{
    public static partial class BookingDialogs
    {
        private sealed partial class ExerciseLibraryPicker
        {
            internal void Build()
            {
                // A fresh filter for each rebuild; click handlers reach the picker only through
                // its owner field.
                var filter = new SearchFilter();
                filter.owner = this;
                // Emptying the list first stops repeated rebuilds from stacking new rows under the
                // old ones.
                Styles.ClearChildren(list);
                filter.needle = txtSearch.Text.Trim();
                // Matches calls through this delegate for each of the three texts it checks.
                filter.has = filter.MatchesText;
                // With an empty needle the whole library is shown and Matches is never called.
                IEnumerable<GymExerciseItem> items = filter.needle.Length != 0
                    ? library.Where(filter.Matches)
                    : library;

                // GroupBy orders groups by the first appearance of each muscle group in the
                // library and keeps library order inside each group.
                foreach (var group in items.GroupBy(exercise => exercise.MuscleGroup))
                {
                    var header = new Gtk.Label(ExercisePanel.MuscleLabel(group.Key)) { Xalign = 0f };
                    // The same class entry that Styles.HintClass returns, also used on each
                    // equipment line below.
                    header.AddCssClass(StringTable.fU());
                    list.Append(header);

                    foreach (var exercise in group)
                    {
                        var handler = new PickHandler { filter = filter, captured = exercise };
                        var button = new Gtk.Button { Name = StringTable.LA() };
                        var row = new Gtk.Box(Gtk.Orientation.Horizontal, 10);
                        // The size 36 is passed both to the texture lookup and to the widget, so
                        // the two agree.
                        row.Append(ExerciseImages.CreatePictureWidget(ExerciseImages.GetExerciseTexture(exercise, 36), 36));

                        var texts = new Gtk.Box(Gtk.Orientation.Vertical, 0) { Valign = Gtk.Align.Center };
                        texts.Append(new Gtk.Label(exercise.Name) { Xalign = 0f });
                        var equipment = new Gtk.Label(EquipmentPanel.TypeLabel(exercise.EquipmentTypeKey)) { Xalign = 0f };
                        equipment.AddCssClass(StringTable.fU());
                        texts.Append(equipment);
                        row.Append(texts);

                        button.Child = row;
                        ApplyButtonTheme(button);
                        // Each button's handler already carries its exercise, so a click needs no
                        // lookup by position or name.
                        button.Clicked += handler.OnPicked;
                        list.Append(button);
                    }
                }
            }

            internal void OnRefresh(object sender, EventArgs e)
            {
                fill();
            }
        }

        private sealed class SearchFilter
        {
            public string needle;
            public Func<string, bool> has;
            public ExerciseLibraryPicker owner;

            internal bool MatchesText(string text)
            {
                // Null or empty text never matches; otherwise it is a case-insensitive substring
                // test under the current culture, so the needle "press" matches "Bench Press".
                return !string.IsNullOrEmpty(text) && text.IndexOf(needle, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }

            internal bool Matches(GymExerciseItem exercise)
            {
                // True if the name, the muscle label or the equipment label matches; evaluation
                // stops at the first hit.
                return has(exercise.Name)
                    || has(ExercisePanel.MuscleLabel(exercise.MuscleGroup))
                    || has(EquipmentPanel.TypeLabel(exercise.EquipmentTypeKey));
            }
        }

        private sealed class PickHandler
        {
            public GymExerciseItem captured;
            public SearchFilter filter;

            internal void OnPicked(object sender, EventArgs e)
            {
                // The pick and the OK result are both set before the window is killed.
                filter.owner.picked = captured;
                filter.owner.window.Result = Warehouse.AxisWidgets.AxisDialogResult.OK;
                filter.owner.window.KillWindow(true);
            }
        }
    }
}
