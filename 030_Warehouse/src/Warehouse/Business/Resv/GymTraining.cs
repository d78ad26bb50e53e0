using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// Reading training programs: templates (no member) and members' programs with their days
	/// (routines), exercises and sets, and how a routine's parts are written out.
	/// </summary>
	public static class GymRoutines
	{
		/// <summary>The units an exercise's load or distance is given in.</summary>
		public static readonly List<string> Units = new List<string> { "kg", "lb", "km", "m", "min", "s" };

		private static readonly string [] GroupColors = { "#e67e22", "#2980b9", "#8e44ad", "#16a085", "#c0392b", "#7f8c8d" };

		/// <summary>The programs of the member (templates for 0) that are not archived, newest first; without their days.</summary>
		public static List<GymProgram> GetPrograms (DataProvider db, long partnerId)
		{
			return db.ExecuteList<GymProgram> ("SELECT * FROM gymprograms WHERE PartnerID = @partner AND Status <> @archived ORDER BY ID DESC",
				new DbParam ("partner", partnerId), new DbParam ("archived", GymProgramStatus.Archived));
		}

		/// <summary>The program, with its days when asked; null when there is none.</summary>
		public static GymProgram GetProgram (DataProvider db, long id, bool withRoutines)
		{
			GymProgram program = db.ExecuteObject<GymProgram> ("SELECT * FROM gymprograms WHERE ID = @id", new DbParam ("id", id));
			if (program != null && withRoutines)
				program.Routines = LoadRoutines (db, "ProgramID = @id", new DbParam ("id", id));
			return program;
		}

		/// <summary>The day with its exercises and sets; null when there is none.</summary>
		public static GymRoutine GetRoutine (DataProvider db, long id)
		{
			return LoadRoutines (db, "ID = @id", new DbParam ("id", id)).FirstOrDefault ();
		}

		private static List<GymRoutine> LoadRoutines (DataProvider db, string where, DbParam param)
		{
			List<GymRoutine> routines = db.ExecuteList<GymRoutine> ($"SELECT * FROM gymroutines WHERE {where} ORDER BY Week, Day, ID", param);
			string ids = "[" + string.Join (",", routines.Select (r => r.Id)) + "]";
			List<GymRoutineExercise> exercises = db.ExecuteList<GymRoutineExercise> (
				"SELECT * FROM gymroutineexercises WHERE RoutineID IN (SELECT value FROM json_each(@ids)) ORDER BY Ordinal, ID", new DbParam ("ids", ids));
			ILookup<long, GymRoutineSet> sets = db.ExecuteList<GymRoutineSet> ("SELECT s.* FROM gymroutinesets s JOIN gymroutineexercises e ON e.ID = s.RoutineExerciseID " +
				"WHERE e.RoutineID IN (SELECT value FROM json_each(@ids)) ORDER BY s.Ordinal, s.ID", new DbParam ("ids", ids)).ToLookup (s => s.RoutineExerciseId);
			foreach (GymRoutineExercise exercise in exercises)
				exercise.Sets = sets [exercise.Id].ToList ();
			ILookup<long, GymRoutineExercise> byRoutine = exercises.ToLookup (e => e.RoutineId);
			foreach (GymRoutine routine in routines)
				routine.Exercises = byRoutine [routine.Id].ToList ();
			return routines;
		}

		/// <summary>The program's days within its weeks and days per week, by week and day.</summary>
		public static List<GymRoutine> WithinProgram (GymProgram program)
		{
			return program.Routines.Where (r => r.Week >= 1 && r.Week <= program.Weeks && r.Day >= 1 && r.Day <= program.DaysPerWeek)
				.OrderBy (r => r.Week).ThenBy (r => r.Day).ToList ();
		}

		/// <summary>The members' programs (not archived) counted by member.</summary>
		public static Dictionary<long, int> CountByPartner (DataProvider db)
		{
			return db.ExecuteList<ObjectsContainer<long, int>> ("SELECT PartnerID AS Value1, COUNT(*) AS Value2 FROM gymprograms " +
				"WHERE PartnerID > 0 AND Status <> @archived GROUP BY PartnerID", new DbParam ("archived", GymProgramStatus.Archived))
				.ToDictionary (c => c.Value1, c => c.Value2);
		}

		/// <summary>The exercises in runs: those next to each other in one superset group (above 0) make one run.</summary>
		public static List<List<GymRoutineExercise>> Runs (List<GymRoutineExercise> exercises)
		{
			List<List<GymRoutineExercise>> runs = new List<List<GymRoutineExercise>> ();
			foreach (GymRoutineExercise exercise in exercises) {
				List<GymRoutineExercise> last = runs.LastOrDefault ();
				if (last != null && exercise.GroupNo > 0 && last [0].GroupNo == exercise.GroupNo)
					last.Add (exercise);
				else
					runs.Add (new List<GymRoutineExercise> { exercise });
			}
			return runs;
		}

		/// <summary>A mark per set: W warm-up, C cool-down, T transition, the working sets numbered.</summary>
		public static List<string> Marks (List<GymRoutineSet> sets)
		{
			int number = 0;
			return sets.Select (s => s.Kind switch {
				GymSetKind.Warmup => "W",
				GymSetKind.Cooldown => "C",
				GymSetKind.Transition => "T",
				_ => (++number).ToString (CultureInfo.InvariantCulture)
			}).ToList ();
		}

		/// <summary>The colour that marks a superset group; null for no group.</summary>
		public static string GroupColor (int groupNo)
		{
			return groupNo > 0 ? GroupColors [(groupNo - 1) % GroupColors.Length] : null;
		}

		/// <summary>The exercise's own unit, else its measure's.</summary>
		public static string UnitFor (GymMeasureKind measure, string defaultUnit)
		{
			return string.IsNullOrWhiteSpace (defaultUnit) ? GymExercises.DefaultUnitFor (measure) : defaultUnit.Trim ();
		}

		public static string Number (double value)
		{
			return value.ToString ("0.##", CultureInfo.CurrentCulture);
		}

		/// <summary>Seconds as "45 s", "2 min" or "1:30 min".</summary>
		public static string Duration (int seconds)
		{
			if (seconds < 60)
				return seconds + " s";
			return seconds % 60 == 0 ? seconds / 60 + " min" : string.Format (CultureInfo.InvariantCulture, "{0}:{1:00} min", seconds / 60, seconds % 60);
		}

		/// <summary>The title a day is shown under; empty for none.</summary>
		public static string TitleName (string title)
		{
			return (title ?? string.Empty).Trim ();
		}

		/// <summary>The planned set as text, e.g. "40 kg · 8–12 reps".</summary>
		public static string Describe (GymRoutineSet set, string unit, Func<string, string> translate)
		{
			string reps = set.RepsMin > 0 ? (set.RepsMax > set.RepsMin ? set.RepsMin + "–" + set.RepsMax : set.RepsMin.ToString ()) : null;
			return Describe (set.Weight, reps, set.DurationSec, set.DistanceM, unit, translate);
		}

		internal static string Describe (double? weight, string reps, int? seconds, double? metres, string unit, Func<string, string> translate)
		{
			List<string> parts = new List<string> ();
			if (weight > 0)
				parts.Add (Number (weight.Value) + " " + (unit == "lb" ? "lb" : "kg"));
			if (!string.IsNullOrEmpty (reps))
				parts.Add (string.Format (translate ("{0} reps"), reps));
			if (seconds > 0)
				parts.Add (Duration (seconds.Value));
			if (metres > 0)
				parts.Add (unit == "km" ? Number (metres.Value / 1000) + " km" : Number (metres.Value) + " m");
			return string.Join (" · ", parts);
		}
	}

	/// <summary>
	/// Writing training programs: a program and its days, a day's exercises, a week copied onto
	/// another, templates assigned to members and programs saved as templates. Messages come back
	/// as text through the caller's translation (null when all went well).
	/// </summary>
	public static class GymTraining
	{
		/// <summary>The text trimmed and cut to the length.</summary>
		public static string Clip (string text, int max)
		{
			text = (text ?? string.Empty).Trim ();
			return text.Length > max ? text.Substring (0, max) : text;
		}

		/// <summary>The members the user picks from the partners.</summary>
		public static List<Partner> ChooseMembers ()
		{
			using ChooseEditPartner dialog = new ChooseEditPartner (true, string.Empty);
			return dialog.Run () == Gtk.ResponseType.Ok ? dialog.SelectedItems.ToList () : new List<Partner> ();
		}

		/// <summary>The day's date in a program starting on the day given: days spread evenly over each week.</summary>
		private static DateTime? PlannedDate (DateTime? start, GymProgram program, int week, int day)
		{
			return start?.Date.AddDays ((week - 1) * 7 + (day - 1) * 7 / Math.Max (1, program.DaysPerWeek));
		}

		/// <summary>
		/// Saves the program and makes the days its weeks and days per week lack; with
		/// shiftAssignments the days' dates follow the program's start again.
		/// </summary>
		public static void SaveProgram (DataProvider db, GymProgram program, bool shiftAssignments, Func<string, string> translate, DateTime now)
		{
			if (Clip (program.Name, 150).Length == 0)
				throw new InvalidOperationException (translate ("The program needs a title."));
			using DbTransaction transaction = new DbTransaction (db);
			bool isNew = program.Id <= 0;
			WriteProgram (db, program, now);
			List<GymRoutine> routines = GymRoutines.GetProgram (db, program.Id, true).Routines;
			foreach (GymRoutine routine in routines.Where (r => shiftAssignments || isNew)) {
				routine.PlannedDate = PlannedDate (program.StartDate, program, routine.Week, routine.Day);
				db.AddUpdateObject ("gymroutines", routine);
			}
			AddMissingDays (db, program, routines);
			transaction.Complete ();
		}

		private static void WriteProgram (DataProvider db, GymProgram program, DateTime now)
		{
			if (program.Id <= 0)
				program.CreatedAt = now;
			program.ModifiedAt = now;
			db.AddUpdateObject ("gymprograms", program);
		}

		private static void AddMissingDays (DataProvider db, GymProgram program, List<GymRoutine> routines)
		{
			for (int week = 1; week <= program.Weeks; week++)
				for (int day = 1; day <= program.DaysPerWeek; day++)
					if (!routines.Any (r => r.Week == week && r.Day == day)) {
						GymRoutine routine = new GymRoutine { ProgramId = program.Id, Week = week, Day = day, PlannedDate = PlannedDate (program.StartDate, program, week, day) };
						db.AddUpdateObject ("gymroutines", routine);
						routines.Add (routine);
					}
		}

		/// <summary>Saves the day with its exercises and sets; exercises and sets taken out are deleted.</summary>
		public static string SaveRoutine (DataProvider db, GymRoutine routine, Func<string, string> translate)
		{
			if (GymRoutines.GetRoutine (db, routine.Id) == null)
				return translate ("This day of the program no longer exists.");
			if (routine.Exercises.Any (e => e.ExerciseId <= 0))
				return translate ("Every exercise of the day must be chosen from the library.");
			using DbTransaction transaction = new DbTransaction (db);
			db.AddUpdateObject ("gymroutines", routine);
			WriteExercises (db, routine);
			transaction.Complete ();
			return null;
		}

		private static void WriteExercises (DataProvider db, GymRoutine routine)
		{
			List<long> exercises = new List<long> ();
			List<long> sets = new List<long> ();
			int ordinal = 0;
			foreach (GymRoutineExercise exercise in routine.Exercises) {
				exercise.RoutineId = routine.Id;
				exercise.Ordinal = ++ordinal;
				db.AddUpdateObject ("gymroutineexercises", exercise);
				exercises.Add (exercise.Id);
				int setOrdinal = 0;
				foreach (GymRoutineSet set in exercise.Sets) {
					set.RoutineExerciseId = exercise.Id;
					set.Ordinal = ++setOrdinal;
					db.AddUpdateObject ("gymroutinesets", set);
					sets.Add (set.Id);
				}
			}
			DbParam routineId = new DbParam ("routine", routine.Id);
			db.ExecuteNonQuery ("DELETE FROM gymroutinesets WHERE RoutineExerciseID IN (SELECT ID FROM gymroutineexercises WHERE RoutineID = @routine) " +
				"AND ID NOT IN (SELECT value FROM json_each(@sets))", routineId, new DbParam ("sets", "[" + string.Join (",", sets) + "]"));
			db.ExecuteNonQuery ("DELETE FROM gymroutineexercises WHERE RoutineID = @routine AND ID NOT IN (SELECT value FROM json_each(@exercises))",
				routineId, new DbParam ("exercises", "[" + string.Join (",", exercises) + "]"));
		}

		private static GymRoutineExercise Copy (GymRoutineExercise e)
		{
			return new GymRoutineExercise {
				ExerciseId = e.ExerciseId, GroupNo = e.GroupNo, Setup = e.Setup, Unit = e.Unit, RestSec = e.RestSec, Note = e.Note,
				Sets = e.Sets.Select (s => new GymRoutineSet {
					Kind = s.Kind, Weight = s.Weight, RepsMin = s.RepsMin, RepsMax = s.RepsMax, DurationSec = s.DurationSec, DistanceM = s.DistanceM
				}).ToList ()
			};
		}

		/// <summary>
		/// Adds each day's exercises of week from to the same day of week to (the program grows to
		/// reach it); with copyTimes the days' dates follow a week later per week. added counts the
		/// exercises added.
		/// </summary>
		public static string CopyWeek (DataProvider db, long programId, int from, int to, bool copyTimes, Func<string, string> translate, DateTime now, ref int added)
		{
			GymProgram program = GymRoutines.GetProgram (db, programId, true);
			if (program == null)
				return translate ("The program was not found.");
			List<GymRoutine> source = program.Routines.Where (r => r.Week == from && r.Exercises.Count > 0).ToList ();
			if (source.Count == 0)
				return translate ("The week to copy has no exercises.");
			if (to < 1 || to > 52 || to == from)
				return translate ("Pick another week to copy to.");

			using DbTransaction transaction = new DbTransaction (db);
			if (to > program.Weeks) {
				program.Weeks = to;
				WriteProgram (db, program, now);
			}
			AddMissingDays (db, program, program.Routines);
			foreach (GymRoutine day in source) {
				GymRoutine target = program.Routines.FirstOrDefault (r => r.Week == to && r.Day == day.Day);
				if (target == null)
					continue;
				target.Exercises.AddRange (day.Exercises.Select (Copy));
				if (string.IsNullOrWhiteSpace (target.Title))
					target.Title = day.Title;
				if (copyTimes && day.PlannedDate != null)
					target.PlannedDate = day.PlannedDate.Value.AddDays (7 * (to - from));
				db.AddUpdateObject ("gymroutines", target);
				WriteExercises (db, target);
				added += day.Exercises.Count;
			}
			transaction.Complete ();
			return null;
		}

		/// <summary>A copy of the program with its days within its weeks, for the member (0 a template), dated from start.</summary>
		private static GymProgram CopyProgram (DataProvider db, GymProgram source, long partnerId, string name, DateTime? start, long templateId, long userId, DateTime now)
		{
			GymProgram copy = new GymProgram {
				PartnerId = partnerId, Name = name, Weeks = source.Weeks, DaysPerWeek = source.DaysPerWeek, StartDate = start?.Date,
				Note = source.Note, TrainerUserId = userId, TemplateId = templateId
			};
			WriteProgram (db, copy, now);
			foreach (GymRoutine day in GymRoutines.WithinProgram (source)) {
				GymRoutine routine = new GymRoutine {
					ProgramId = copy.Id, Week = day.Week, Day = day.Day, Title = day.Title, Note = day.Note,
					PlannedDate = PlannedDate (copy.StartDate, copy, day.Week, day.Day), Exercises = day.Exercises.Select (Copy).ToList ()
				};
				db.AddUpdateObject ("gymroutines", routine);
				WriteExercises (db, routine);
				copy.Routines.Add (routine);
			}
			AddMissingDays (db, copy, copy.Routines);
			return copy;
		}

		/// <summary>Gives each member a copy of the program, starting on the day given.</summary>
		public static void Assign (DataProvider db, GymProgram program, IEnumerable<long> partnerIds, long userId, DateTime? start, Func<string, string> translate, DateTime now)
		{
			using DbTransaction transaction = new DbTransaction (db);
			foreach (long partnerId in partnerIds.Where (id => id > 0))
				CopyProgram (db, program, partnerId, program.Name, start, program.IsTemplate ? program.Id : program.TemplateId, userId, now);
			transaction.Complete ();
		}

		/// <summary>A template copied from the program under the title (the program's own when empty).</summary>
		public static GymProgram SaveAsTemplate (DataProvider db, GymProgram program, string title, long userId, Func<string, string> translate, DateTime now)
		{
			string name = Clip (title, 150);
			using DbTransaction transaction = new DbTransaction (db);
			GymProgram template = CopyProgram (db, program, 0, name.Length > 0 ? name : program.Name, null, 0, userId, now);
			transaction.Complete ();
			return template;
		}

		/// <summary>Archives the program: it leaves the lists; the copies members were given stay.</summary>
		public static string DeleteProgram (DataProvider db, long programId, Func<string, string> translate)
		{
			if (GymRoutines.GetProgram (db, programId, false) == null)
				return translate ("The program was not found.");
			db.ExecuteNonQuery ("UPDATE gymprograms SET Status = @archived WHERE ID = @id", new DbParam ("archived", GymProgramStatus.Archived), new DbParam ("id", programId));
			return null;
		}

		/// <summary>The planned sets of the member's programs by id, each with its exercise.</summary>
		public static Dictionary<long, (GymRoutineSet Set, GymRoutineExercise Entry)> PlannedSets (DataProvider db, long partnerId)
		{
			DbParam partner = new DbParam ("partner", partnerId);
			Dictionary<long, GymRoutineExercise> exercises = db.ExecuteList<GymRoutineExercise> ("SELECT e.* FROM gymroutineexercises e " +
				"JOIN gymroutines r ON r.ID = e.RoutineID JOIN gymprograms p ON p.ID = r.ProgramID WHERE p.PartnerID = @partner", partner).ToDictionary (e => e.Id);
			return db.ExecuteList<GymRoutineSet> ("SELECT s.* FROM gymroutinesets s JOIN gymroutineexercises e ON e.ID = s.RoutineExerciseID " +
				"JOIN gymroutines r ON r.ID = e.RoutineID JOIN gymprograms p ON p.ID = r.ProgramID WHERE p.PartnerID = @partner", partner)
				.Where (s => exercises.ContainsKey (s.RoutineExerciseId)).ToDictionary (s => s.Id, s => (s, exercises [s.RoutineExerciseId]));
		}
	}

	/// <summary>The sessions members logged and what they show of their progress.</summary>
	public static class GymWorkouts
	{
		/// <summary>The member's sessions with their sets, newest first.</summary>
		public static List<GymWorkoutLog> GetLogs (DataProvider db, long partnerId)
		{
			DbParam partner = new DbParam ("partner", partnerId);
			List<GymWorkoutLog> logs = db.ExecuteList<GymWorkoutLog> ("SELECT l.*, r.Title AS RoutineTitle FROM gymworkoutlogs l " +
				"LEFT JOIN gymroutines r ON r.ID = l.RoutineID WHERE l.PartnerID = @partner ORDER BY l.Day DESC, l.ID DESC", partner);
			ILookup<long, GymWorkoutSet> sets = db.ExecuteList<GymWorkoutSet> ("SELECT s.* FROM gymworkoutsets s JOIN gymworkoutlogs l ON l.ID = s.LogID " +
				"WHERE l.PartnerID = @partner ORDER BY s.ID", partner).ToLookup (s => s.LogId);
			foreach (GymWorkoutLog log in logs)
				log.Sets = sets [log.Id].ToList ();
			return logs;
		}

		/// <summary>The sessions logged of each routine.</summary>
		public static Dictionary<long, int> CountByRoutine (DataProvider db, IEnumerable<long> routineIds)
		{
			return db.ExecuteList<ObjectsContainer<long, int>> ("SELECT RoutineID AS Value1, COUNT(*) AS Value2 FROM gymworkoutlogs " +
				"WHERE RoutineID IN (SELECT value FROM json_each(@ids)) GROUP BY RoutineID", new DbParam ("ids", "[" + string.Join (",", routineIds) + "]"))
				.ToDictionary (c => c.Value1, c => c.Value2);
		}

		/// <summary>The weight moved in a set done: weight times repetitions.</summary>
		public static double Volume (GymWorkoutSet set)
		{
			return set.Done ? (set.Weight ?? 0) * (set.Reps ?? 0) : 0;
		}

		/// <summary>The set performed as text, written as its planned set is.</summary>
		public static string Describe (GymWorkoutSet set, string unit, Func<string, string> translate)
		{
			return GymRoutines.Describe (set.Weight, set.Reps > 0 ? set.Reps.ToString () : null, set.DurationSec, set.DistanceM, unit, translate);
		}

		/// <summary>Per exercise, the bests and a point for each day of sets done, oldest first.</summary>
		public static List<GymExerciseProgress> Progress (List<GymWorkoutLog> logs, Dictionary<long, string> units)
		{
			var done = logs.SelectMany (l => l.Sets.Where (s => s.Done).Select (s => (l.Day, set: s)));
			return done.GroupBy (d => d.set.ExerciseId).Select (exercise => {
				List<GymProgressPoint> points = exercise.GroupBy (d => d.Day.Date).OrderBy (d => d.Key).Select (day => new GymProgressPoint {
					Day = day.Key,
					MaxWeight = day.Max (d => d.set.Weight),
					Reps = day.Sum (d => d.set.Reps ?? 0),
					DurationSec = day.Sum (d => d.set.DurationSec ?? 0),
					DistanceM = day.Sum (d => d.set.DistanceM ?? 0)
				}).ToList ();
				return new GymExerciseProgress {
					ExerciseId = exercise.Key,
					Unit = exercise.Select (d => units.TryGetValue (d.set.RoutineSetId, out string unit) ? unit : null).FirstOrDefault (u => !string.IsNullOrEmpty (u)) ?? string.Empty,
					BestWeight = points.Max (p => p.MaxWeight),
					BestVolume = exercise.GroupBy (d => d.Day.Date).Max (day => day.Sum (d => Volume (d.set))),
					Points = points
				};
			}).ToList ();
		}
	}
}
