/*
 * Builds a member's workout history card in GTK. PopulateSummary loads the member's logs and
 * planned routine sets, then appends four parts: a row of headline figures, one progress row per
 * exercise, and up to 200 session entries. ProgressRow draws a single exercise line with an
 * optional thumbnail, its best figures and a small trend chart. GymProgressChart writes that trend
 * as SVG and turns it into a texture. Two local helpers turn exercise ids and routine set ids into
 * display names and units, with fallbacks for ids that are not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;
using App.Strings;

namespace App.Gym;

/// <summary>A member's workout log: headline stats, per-exercise progress and every logged session.</summary>
public static class WorkoutSummary
{
    /// <summary>Recent point span the progress curve shows.</summary>
    private const int ChartPoints = 12;

    /// <summary>The member's workout log: headline stats plus per-exercise progress and every logged session.</summary>
    public static void PopulateSummary(Box card, Partner member)
    {
        var dataProvider = BusinessDomain.DataAccessProvider;
        List<GymWorkoutLog> logs;
        Dictionary<long, (GymRoutineSet Set, GymRoutineExercise Entry)> plannedSets;

        // Both loads share one try, so if either one fails the card shows only the error label and
        // nothing else is appended.
        try
        {
            logs = GymWorkouts.GetLogs(dataProvider, member.Id);
            plannedSets = GymTraining.PlannedSets(dataProvider, member.Id);
        }
        catch (Exception ex)
        {
            ErrorHandling.LogException(ex, ErrorSeverity.Error);
            card.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString(StringTable.GetString1043()), 0.5f));
            return;
        }

        // Returning on an empty log list means logs[0] further down always has an element.
        if (logs.Count == 0)
        {
            card.Append(Styles.CreateLabel(StringTable.GetString53(), Translator.GetString(StringTable.GetString1044()), 0.5f));
            return;
        }

        // Units are keyed by routine set id and come from the planned exercise entry; both the
        // progress rows and UnitText use them.
        var units = plannedSets.ToDictionary(entry => entry.Key, entry => entry.Value.Entry.Unit);
        var library = GymExercises.GetMany(dataProvider, logs.SelectMany(log => log.Sets).Select(set => set.ExerciseId));

        // AddDays(-29) together with the >= test gives a 30-day window that includes today.
        var since = DateTime.Today.AddDays(-29);
        var recent = logs.Where(log => log.Day >= since).ToList();
        var summary = new Box(Orientation.Horizontal, 8);
        summary.Append(Styles.CreateLabeledField(Translator.GetString(StringTable.GetString1045()), recent.Count.ToString(System.Globalization.CultureInfo.CurrentCulture), false));
        // Shows the day of whichever log GetLogs returned first.
        summary.Append(Styles.CreateLabeledField(Translator.GetString(StringTable.GetString1046()), MemberDisplay.FormatDate(logs[0].Day), false));
        // Volume is summed over every set in the 30-day window, done or not.
        summary.Append(Styles.CreateLabeledField(Translator.GetString(StringTable.GetString1047()), GymRoutines.Number(recent.SelectMany(log => log.Sets).Sum(GymWorkouts.Volume)), false));
        // Counts every log, including any beyond the 200 listed below.
        summary.Append(Styles.CreateLabeledField(Translator.GetString(StringTable.GetString1048()), logs.Count.ToString(System.Globalization.CultureInfo.CurrentCulture), false));
        card.Append(summary);

        card.Append(Styles.CreateLabel(StringTable.GetString66(), Translator.GetString(StringTable.GetString1049()), 0));
        // Sorting by display name ignores case under the current culture; all unknown exercises
        // share the fallback name.
        foreach (var progress in GymWorkouts.Progress(logs, units).OrderBy(item => ExerciseName(item.ExerciseId), StringComparer.CurrentCultureIgnoreCase))
        {
            // A null item means the exercise is not in the library, and ProgressRow then leaves
            // out the picture.
            card.Append(ProgressRow(progress, ExerciseName(progress.ExerciseId), library.TryGetValue(progress.ExerciseId, out var item) ? item : null));
        }

        card.Append(Styles.CreateLabel(StringTable.GetString66(), Translator.GetString(StringTable.GetString1050()), 0));
        foreach (var log in logs.Take(200))
        {
            var entry = Styles.CreateColumn(null);

            var header = new Box(Orientation.Horizontal, 8);
            var info = new Box(Orientation.Vertical, 2) { Hexpand = true };
            info.Append(Styles.CreateLabel(StringTable.GetString38(), string.IsNullOrWhiteSpace(log.RoutineTitle) ? Translator.GetString(StringTable.GetString1051()) : log.RoutineTitle, 0));
            var summaryParts = new List<string> { MemberDisplay.FormatDate(log.Day) };
            if (log.StartedAt.HasValue)
            {
                summaryParts.Add(log.StartedAt.Value.ToString(StringTable.GetString129()));
            }

            if (log.StartedAt.HasValue && log.FinishedAt.HasValue)
            {
                // Rounds to whole minutes with Math.Round's default to-even rule: a 29-second
                // session gives 0 and shows no duration, while 90 seconds gives 2. A finish time
                // earlier than the start also gives no duration.
                var minutes = (int)Math.Round((log.FinishedAt.Value - log.StartedAt.Value).TotalMinutes);
                if (minutes > 0)
                {
                    summaryParts.Add(string.Format(Translator.GetString(StringTable.GetString196()), minutes));
                }
            }

            var volume = log.Sets.Sum(GymWorkouts.Volume);
            if (volume > 0)
            {
                summaryParts.Add(string.Format(Translator.GetString(StringTable.GetString1052()), GymRoutines.Number(volume)));
            }

            info.Append(Styles.CreateLabel(StringTable.GetString86(), string.Join(StringTable.GetString29(), summaryParts), 0));
            header.Append(info);

            // A log with no sets has done == Count (0 == 0), so it gets the all-done chip style.
            var done = log.Sets.Count(set => set.Done);
            header.Append(Styles.CreateChip(
                string.Format(Translator.GetString(StringTable.GetString1053()), done, log.Sets.Count),
                done == log.Sets.Count ? StringTable.GetString125() : done == 0 ? StringTable.GetString126() : StringTable.GetString133()));
            entry.Append(header);

            if (!string.IsNullOrWhiteSpace(log.Note))
            {
                entry.Append(Styles.CreateLabel(StringTable.GetString86(), StringTable.GetString1054() + log.Note.Trim() + StringTable.GetString1055(), 0));
            }

            // GroupBy keeps exercises in the order each first appears and keeps sets in their
            // logged order within each group.
            foreach (var group in log.Sets.GroupBy(set => set.ExerciseId))
            {
                var section = new Box(Orientation.Vertical, 2);
                section.Append(Styles.CreateLabel(StringTable.GetString38(), ExerciseName(group.Key), 0));
                foreach (var set in group)
                {
                    var performed = GymWorkouts.Describe(set, UnitText(set.RoutineSetId), TranslateText);
                    // Sets without a planned routine set have no target, so nothing is compared
                    // for them.
                    var planned = plannedSets.TryGetValue(set.RoutineSetId, out var target)
                        ? GymRoutines.Describe(target.Set, target.Entry.Unit, TranslateText)
                        : null;

                    var text = (set.Done ? StringTable.GetString1057() : StringTable.GetString1056()) + (performed.Length > 0 ? performed : StringTable.GetString20());
                    // The comparison is between the two formatted strings, so the planned text is
                    // added only when it would read differently.
                    if (!string.IsNullOrEmpty(planned) && planned != performed)
                    {
                        text += StringTable.GetString1058() + string.Format(Translator.GetString(StringTable.GetString1059()), planned) + StringTable.GetString449();
                    }

                    section.Append(Styles.CreateLabel(StringTable.GetString86(), text, 0));
                }

                entry.Append(section);
            }

            card.Append(entry);
        }

        // This local function captures library; as a local function it can be called above its
        // declaration.
        string ExerciseName(long exerciseId)
        {
            return library.TryGetValue(exerciseId, out var exercise)
                ? exercise.Name
                : Translator.GetString(StringTable.GetString454());
        }

        string UnitText(long routineSetId)
        {
            // A missing or empty unit both fall back to the same default unit string.
            return units.TryGetValue(routineSetId, out var unit) && !string.IsNullOrEmpty(unit)
                ? unit
                : StringTable.GetString693();
        }
    }

    private static Widget ProgressRow(GymExerciseProgress progress, string name, GymExerciseItem? item)
    {
        var box = new Box(Orientation.Horizontal, 12);
        box.AddCssClass(StringTable.GetString36());
        if (item != null)
        {
            box.Append(ExerciseImages.CreatePictureWidget(ExerciseImages.GetExerciseTexture(item, 40), 40));
        }

        var info = new Box(Orientation.Vertical, 2) { Hexpand = true, Valign = Align.Center };
        info.Append(Styles.CreateLabel(StringTable.GetString38(), name, 0));
        var best = new List<string>();
        // The is > 0 pattern is false for null, so a missing best weight is left out.
        if (progress.BestWeight is > 0)
        {
            best.Add(string.Format(Translator.GetString(StringTable.GetString1060()), GymRoutines.Number(progress.BestWeight.Value) + progress.Unit));
        }

        if (progress.BestVolume > 0)
        {
            best.Add(string.Format(Translator.GetString(StringTable.GetString1061()), GymRoutines.Number(progress.BestVolume)));
        }

        // The point count is always listed, even when it is zero.
        best.Add(string.Format(Translator.GetString(StringTable.GetString1062()), progress.Points.Count));
        var latest = progress.Points.LastOrDefault();
        if (latest != null)
        {
            best.Add(string.Format(Translator.GetString(StringTable.GetString1063()), MemberDisplay.FormatDate(latest.Day)));
        }

        info.Append(Styles.CreateLabel(StringTable.GetString86(), string.Join(StringTable.GetString29(), best), 0));
        box.Append(info);

        // Track whichever workload this member logs: weight, else reps, else duration, else distance.
        var recent = progress.Points.Skip(Math.Max(0, progress.Points.Count - ChartPoints)).ToList();
        // Keeps only the last ChartPoints entries: 20 points skip 8, while 5 points skip none.
        // When weight is chosen, points with no weight are drawn as 0.
        var readings = recent.Any(point => point.MaxWeight is > 0)
            ? recent.Select(point => point.MaxWeight ?? 0)
            : recent.Any(point => point.Reps > 0)
                ? recent.Select(point => (double)point.Reps)
                : recent.Any(point => point.DurationSec > 0)
                    ? recent.Select(point => (double)point.DurationSec)
                    : recent.Select(point => point.DistanceM);

        // The chart is null for fewer than two readings, and then the row has no image.
        var chart = GymProgressChart(readings.ToList(), 180, 48);
        if (chart != null)
        {
            var picture = new Image { Paintable = chart, Valign = Align.Center };
            picture.SetSizeRequest(180, 48);
            box.Append(picture);
        }

        return box;
    }

    /// <summary>The trend as a line with every point marked. Null when there is nothing to connect.</summary>
    private static Texture? GymProgressChart(List<double> readings, int width, int height)
    {
        // Fewer than two readings would also divide by zero in the x spacing below.
        if (readings.Count < 2)
        {
            return null;
        }

        var min = readings.Min();
        var max = readings.Max();
        // Widening by 1 on each side also avoids dividing by a zero range. For all readings at 50,
        // min 49 and max 51 put y at 48 - 4 - 0.5 × 40 = 24, which is mid-height.
        if (max - min < 1e-9)
        {
            // A flat line at the top or bottom edge says nothing; centre it instead.
            min -= 1;
            max += 1;
        }

        var svg = new System.Text.StringBuilder();
        svg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString1064(), width, height);

        var plotted = new List<string>();
        for (var i = 0; i < readings.Count; i++)
        {
            // The 4-pixel margins spread x evenly from 4 to width - 4, so three points at width
            // 180 sit at 4, 90 and 176. Y is inverted so the minimum sits at height - 4 and the
            // maximum at 4.
            var x = 4 + i * (width - 8.0) / (readings.Count - 1);
            var y = height - 4 - (readings[i] - min) / (max - min) * (height - 8.0);
            // Invariant culture keeps the decimal separator from being a comma, whatever the
            // user's locale.
            plotted.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString1065(), x, y));
        }

        svg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString1066(), Styles.Accent, string.Join(StringTable.GetString25(), plotted));

        // A dot on the most recent point, so the eye lands on where the trend is right now.
        var latest = plotted[^1].Split(',');
        // Splitting the last point on commas relies on the per-point text putting x before the
        // first comma and y after it.
        svg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString1067(), latest[0], latest[1], Styles.Accent);
        svg.Append(StringTable.GetString266());

        // ExerciseImages renders the finished SVG into a texture of the requested size.
        return ExerciseImages.TextureFromSvg(svg.ToString(), width, height);
    }

    /// <summary>
    /// Passed as a delegate so the Describe helpers can translate their labels.
    /// </summary>
    internal static string TranslateText(string label) => Translator.GetString(label);
}
