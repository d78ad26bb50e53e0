using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace App.Gym
{
	/// <summary>The dialogs' helpers that stood nowhere: the names the other pieces call them by.</summary>
	public static partial class BookingDialogs
	{
		/// <summary>The height of a machine's photo in its editor.</summary>
		private const int ImageStandardHeight = 96;

		/// <summary>The QR codes of the machines listed, to look at and save as PNG files.</summary>
		public static void ShowEquipmentList (List<GymEquipmentItem> items)
		{
			ExportPhotos (items);
		}

		private static Partner PickMember ()
		{
			return CheckInFlows.ChoosePartner ();
		}

		/// <summary>Minutes from midnight as a time of day.</summary>
		private static string Clock (int minutes)
		{
			return MemberDisplay.FormatMinutes (minutes);
		}

		private static Gdk.Texture MakeTexture (byte [] photo, int size)
		{
			return ExerciseImages.TextureFromBytes (photo, size);
		}

		/// <summary>The pictogram of the machine type, where a photo would be.</summary>
		private static Widget PhotoPlaceholder (string typeKey, int size)
		{
			return ExerciseImages.CreatePictureWidget (ExerciseImages.GetPictogramTexture (typeKey, size), size);
		}

		private static bool IsWithinWeeks (GymProgram program, GymRoutine routine)
		{
			return new CopyWeekState { program = program }.IsWithinWeeks (routine);
		}

		private static bool HasExercisesInWeeks (GymProgram program, GymRoutine routine)
		{
			return new CopyWeekState { program = program }.HasExercisesInWeeks (routine);
		}

		private static int GetRoutineWeek (GymRoutine routine) => SelectorCache.Instance.GetRoutineWeek (routine);

		private static int GetRoutineWeekNumber (GymRoutine routine) => SelectorCache.Instance.GetRoutineWeekNumber (routine);

		private static void OnFromChanged (ComboBoxText cboFrom, SpinButton spbTo)
		{
			new CopyWeekState { cboFrom = cboFrom, ToSpin = spbTo }.OnFromChanged (cboFrom, EventArgs.Empty);
		}

		private static void AddExercise (List<GymExerciseItem> library, Dictionary<long, GymExerciseItem> known, List<GymRoutineExercise> exercises, Action rebuild)
		{
			new ExerciseListBuilder { library = library, known = known, exercises = exercises, rebuild = rebuild }.AddExercise ();
		}

		private static void RebuildList (Box list, List<GymRoutineExercise> exercises, Dictionary<long, GymExerciseItem> known, Action addExercise, Action rebuild)
		{
			new ExerciseListBuilder { list = list, exercises = exercises, known = known, addExercise = addExercise, rebuild = rebuild }.RebuildList ();
		}

		private static Widget BuildExerciseRow (List<GymRoutineExercise> exercises, int index, Dictionary<long, GymExerciseItem> known, Action rebuild)
		{
			return BuildExercise (exercises, index, known, rebuild);
		}
	}
}
