using System;
using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>The state of a gym machine. Where the parts name one state by several spellings, the others point at the first.</summary>
	public enum GymEquipmentStatus
	{
		Active = 0,
		TersediaSaja = Active,
		/// <summary>Out of service for a while (maintenance).</summary>
		Dark = 1,
		Diperbaiki = Dark,
		Broken = 2,
		Rusak = Broken
	}

	public enum GymExerciseLevel
	{
		Beginner = 0,
		Intermediate = 1,
		Advanced = 2
	}

	/// <summary>What an exercise's sets are measured in.</summary>
	public enum GymMeasureKind
	{
		Reps = 0,
		Time = 1,
		Distance = 2,
		TimeDistance = 3
	}

	/// <summary>The role of a set within an exercise.</summary>
	public enum GymSetKind
	{
		Normal = 0,
		Working = Normal,
		Reps = Normal,
		Warmup = 1,
		Cooldown = 2,
		Transition = 3,
		Time = 4,
		Distance = 5,
		TimeDistance = 6
	}

	public enum GymProgramStatus
	{
		Active = 1,
		Open = Active,
		Completed = 2,
		/// <summary>Deactivated: no longer listed.</summary>
		Archived = 3
	}

	/// <summary>A kind of gym machine: its key, the category it is listed under and its label.</summary>
	public class GymEquipmentType
	{
		public string Key { get; set; }

		public string Category { get; set; }

		public string Label { get; set; }
	}

	/// <summary>A machine of the gym floor.</summary>
	public class GymEquipmentItem
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("TypeKey")]
		public string TypeKey { get; set; } = string.Empty;

		[DbColumn ("Zone")]
		public string Zone { get; set; } = string.Empty;

		[DbColumn ("SortOrder")]
		public int SortOrder { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("Status")]
		public GymEquipmentStatus Status { get; set; }

		[DbColumn ("StatusNote")]
		public string StatusNote { get; set; } = string.Empty;

		[DbColumn ("StatusAt")]
		public DateTime? StatusAt { get; set; }

		/// <summary>The token of the machine's public page (its QR code's link).</summary>
		[DbColumn ("PublicToken")]
		public string PublicToken { get; set; } = string.Empty;

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }

		[DbColumn ("ModifiedAt")]
		public DateTime ModifiedAt { get; set; }

		/// <summary>Read with the item: whether it has a photo.</summary>
		public bool HasPhoto { get; set; }
	}

	/// <summary>An exercise of the library.</summary>
	public class GymExerciseItem
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		/// <summary>The main muscle's key (<see cref="GymExercises.Muscles"/>).</summary>
		[DbColumn ("MuscleGroup")]
		public string MuscleGroup { get; set; } = string.Empty;

		/// <summary>The other muscles' keys, joined with ",".</summary>
		[DbColumn ("SecondaryMuscles")]
		public string SecondaryMuscles { get; set; } = string.Empty;

		[DbColumn ("EquipmentTypeKey")]
		public string EquipmentTypeKey { get; set; } = string.Empty;

		[DbColumn ("MeasureKind")]
		public GymMeasureKind MeasureKind { get; set; }

		[DbColumn ("DefaultUnit")]
		public string DefaultUnit { get; set; } = string.Empty;

		[DbColumn ("Level")]
		public GymExerciseLevel Level { get; set; }

		[DbColumn ("Instructions")]
		public string Instructions { get; set; } = string.Empty;

		[DbColumn ("VideoUrl")]
		public string VideoUrl { get; set; } = string.Empty;

		/// <summary>The starter catalogue's key of a seeded exercise; empty for the gym's own.</summary>
		[DbColumn ("SeedKey")]
		public string SeedKey { get; set; } = string.Empty;

		[DbColumn ("IsActive")]
		public bool IsActive { get; set; } = true;

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }

		[DbColumn ("ModifiedAt")]
		public DateTime ModifiedAt { get; set; }

		public bool HasPhoto { get; set; }
	}

	/// <summary>A training program: a template (no member) or a member's, of weeks by days of routines.</summary>
	public class GymProgram
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		/// <summary>The member; 0 for a template.</summary>
		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		[DbColumn ("Weeks")]
		public int Weeks { get; set; } = 4;

		[DbColumn ("DaysPerWeek")]
		public int DaysPerWeek { get; set; } = 3;

		[DbColumn ("StartDate")]
		public DateTime? StartDate { get; set; }

		[DbColumn ("Status")]
		public GymProgramStatus Status { get; set; } = GymProgramStatus.Active;

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		[DbColumn ("TrainerUserID")]
		public long TrainerUserId { get; set; }

		/// <summary>The template the program was made from; 0 for none.</summary>
		[DbColumn ("TemplateID")]
		public long TemplateId { get; set; }

		[DbColumn ("CreatedAt")]
		public DateTime CreatedAt { get; set; }

		[DbColumn ("ModifiedAt")]
		public DateTime ModifiedAt { get; set; }

		public bool IsTemplate => PartnerId <= 0;

		/// <summary>The days, when read with them.</summary>
		public List<GymRoutine> Routines { get; set; } = new List<GymRoutine> ();
	}

	/// <summary>One day of a program (week, day) with its exercises.</summary>
	public class GymRoutine
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("ProgramID")]
		public long ProgramId { get; set; }

		[DbColumn ("Week")]
		public int Week { get; set; }

		[DbColumn ("Day")]
		public int Day { get; set; }

		[DbColumn ("Title")]
		public string Title { get; set; } = string.Empty;

		[DbColumn ("PlannedDate")]
		public DateTime? PlannedDate { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		public List<GymRoutineExercise> Exercises { get; set; } = new List<GymRoutineExercise> ();
	}

	/// <summary>An exercise of a routine: its superset group (0 none), setup, unit, rest and sets.</summary>
	public class GymRoutineExercise
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("RoutineID")]
		public long RoutineId { get; set; }

		[DbColumn ("Ordinal")]
		public int Ordinal { get; set; }

		[DbColumn ("ExerciseID")]
		public long ExerciseId { get; set; }

		[DbColumn ("GroupNo")]
		public int GroupNo { get; set; }

		[DbColumn ("Setup")]
		public string Setup { get; set; } = string.Empty;

		[DbColumn ("Unit")]
		public string Unit { get; set; } = string.Empty;

		[DbColumn ("RestSec")]
		public int RestSec { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		public List<GymRoutineSet> Sets { get; set; } = new List<GymRoutineSet> ();
	}

	/// <summary>A planned set: weight, a range of repetitions, a duration or a distance.</summary>
	public class GymRoutineSet
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("RoutineExerciseID")]
		public long RoutineExerciseId { get; set; }

		[DbColumn ("Ordinal")]
		public int Ordinal { get; set; }

		[DbColumn ("Kind")]
		public GymSetKind Kind { get; set; }

		[DbColumn ("Weight")]
		public double? Weight { get; set; }

		[DbColumn ("RepsMin")]
		public int? RepsMin { get; set; }

		[DbColumn ("RepsMax")]
		public int? RepsMax { get; set; }

		[DbColumn ("DurationSec")]
		public int? DurationSec { get; set; }

		[DbColumn ("DistanceM")]
		public double? DistanceM { get; set; }
	}

	/// <summary>A session a member logged: the routine done, when, and the sets performed.</summary>
	public class GymWorkoutLog
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("RoutineID")]
		public long RoutineId { get; set; }

		[DbColumn ("Day")]
		public DateTime Day { get; set; }

		[DbColumn ("StartedAt")]
		public DateTime? StartedAt { get; set; }

		[DbColumn ("FinishedAt")]
		public DateTime? FinishedAt { get; set; }

		[DbColumn ("Note")]
		public string Note { get; set; } = string.Empty;

		/// <summary>Read with the log: the routine's title.</summary>
		public string RoutineTitle { get; set; }

		public List<GymWorkoutSet> Sets { get; set; } = new List<GymWorkoutSet> ();
	}

	/// <summary>A set performed in a logged session, against the planned set it follows (0 none).</summary>
	public class GymWorkoutSet
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("LogID")]
		public long LogId { get; set; }

		[DbColumn ("ExerciseID")]
		public long ExerciseId { get; set; }

		[DbColumn ("RoutineSetID")]
		public long RoutineSetId { get; set; }

		[DbColumn ("Done")]
		public bool Done { get; set; }

		[DbColumn ("Weight")]
		public double? Weight { get; set; }

		[DbColumn ("Reps")]
		public int? Reps { get; set; }

		[DbColumn ("DurationSec")]
		public int? DurationSec { get; set; }

		[DbColumn ("DistanceM")]
		public double? DistanceM { get; set; }
	}

	/// <summary>A member's progress in one exercise: their bests and a point per day they did it.</summary>
	public class GymExerciseProgress
	{
		public long ExerciseId { get; set; }

		public string Unit { get; set; } = string.Empty;

		public double? BestWeight { get; set; }

		public double BestVolume { get; set; }

		/// <summary>By day, oldest first.</summary>
		public List<GymProgressPoint> Points { get; set; } = new List<GymProgressPoint> ();
	}

	/// <summary>What a member did in an exercise on a day: the heaviest weight and the totals.</summary>
	public class GymProgressPoint
	{
		public DateTime Day { get; set; }

		public double? MaxWeight { get; set; }

		public int Reps { get; set; }

		public int DurationSec { get; set; }

		public double DistanceM { get; set; }
	}
}
