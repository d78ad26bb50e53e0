using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Warehouse.Data;
using Warehouse.Presentation;

namespace Warehouse.Business.Resv
{
	/// <summary>
	/// The exercise library: the muscles, levels and measures an exercise is described by, the
	/// exercises (retired ones leave the list but stay for the routines that name them), their
	/// photos and the starter catalogue a new gym can load.
	/// </summary>
	public static class GymExercises
	{
		private const string Columns = "ID, Name, MuscleGroup, SecondaryMuscles, EquipmentTypeKey, MeasureKind, DefaultUnit, Level, Instructions, " +
			"VideoUrl, SeedKey, IsActive, CreatedAt, ModifiedAt, Photo IS NOT NULL AS HasPhoto";

		/// <summary>The muscles by key, with their labels (to translate).</summary>
		public static readonly List<KeyValuePair<string, string>> Muscles = new List<KeyValuePair<string, string>> {
			new ("chest", "Chest"), new ("back", "Back"), new ("shoulders", "Shoulders"), new ("biceps", "Biceps"),
			new ("triceps", "Triceps"), new ("forearms", "Forearms"), new ("core", "Core"), new ("glutes", "Glutes"),
			new ("quads", "Quadriceps"), new ("hamstrings", "Hamstrings"), new ("calves", "Calves"), new ("fullbody", "Full body")
		};

		public static readonly List<KeyValuePair<GymExerciseLevel, string>> Levels = new List<KeyValuePair<GymExerciseLevel, string>> {
			new (GymExerciseLevel.Beginner, "Beginner"), new (GymExerciseLevel.Intermediate, "Intermediate"), new (GymExerciseLevel.Advanced, "Advanced")
		};

		public static readonly List<KeyValuePair<GymMeasureKind, string>> Measures = new List<KeyValuePair<GymMeasureKind, string>> {
			new (GymMeasureKind.Reps, "Repetitions"), new (GymMeasureKind.Time, "Time"),
			new (GymMeasureKind.Distance, "Distance"), new (GymMeasureKind.TimeDistance, "Time and distance")
		};

		/// <summary>The starter catalogue: key (also the English name), main muscle, other muscles, machine type, measure, level.</summary>
		private static readonly (string name, string muscle, string secondary, string type, GymMeasureKind measure, GymExerciseLevel level) [] Starter = {
			("Bench press", "chest", "triceps,shoulders", "barbell", GymMeasureKind.Reps, GymExerciseLevel.Intermediate),
			("Push-up", "chest", "triceps,core", "bodyweight", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Lat pulldown", "back", "biceps", "cable", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Deadlift", "back", "glutes,hamstrings", "barbell", GymMeasureKind.Reps, GymExerciseLevel.Advanced),
			("Shoulder press", "shoulders", "triceps", "dumbbells", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Biceps curl", "biceps", "forearms", "dumbbells", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Triceps pushdown", "triceps", string.Empty, "cable", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Plank", "core", "shoulders", "bodyweight", GymMeasureKind.Time, GymExerciseLevel.Beginner),
			("Squat", "quads", "glutes,hamstrings,core", "rack", GymMeasureKind.Reps, GymExerciseLevel.Intermediate),
			("Leg curl", "hamstrings", string.Empty, "machine", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Calf raise", "calves", string.Empty, "machine", GymMeasureKind.Reps, GymExerciseLevel.Beginner),
			("Treadmill run", "fullbody", "quads,calves", "treadmill", GymMeasureKind.TimeDistance, GymExerciseLevel.Beginner),
			("Rowing", "back", "fullbody", "rower", GymMeasureKind.Distance, GymExerciseLevel.Intermediate)
		};

		/// <summary>The label of the muscle; null for an unknown key.</summary>
		public static string MuscleName (string key)
		{
			return Muscles.Where (m => m.Key == key).Select (m => m.Value).FirstOrDefault ();
		}

		/// <summary>The label of the level; empty for an unknown one.</summary>
		public static string LevelName (GymExerciseLevel level)
		{
			return Levels.Where (l => l.Key == level).Select (l => l.Value).FirstOrDefault () ?? string.Empty;
		}

		/// <summary>The muscle keys of a joined list.</summary>
		public static List<string> SplitMuscles (string muscles)
		{
			return (muscles ?? string.Empty).Split (',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList ();
		}

		/// <summary>The unit a measure is usually given in.</summary>
		public static string DefaultUnitFor (GymMeasureKind measure)
		{
			switch (measure) {
			case GymMeasureKind.Time: return "min";
			case GymMeasureKind.Distance:
			case GymMeasureKind.TimeDistance: return "km";
			default: return "kg";
			}
		}

		/// <summary>The link as an absolute http(s) address; null when empty or not one.</summary>
		public static string CleanVideoUrl (string url)
		{
			url = (url ?? string.Empty).Trim ();
			return Uri.TryCreate (url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				? uri.AbsoluteUri : null;
		}

		/// <summary>The exercises in use (not retired), by name.</summary>
		public static List<GymExerciseItem> GetAll (DataProvider db)
		{
			return db.ExecuteList<GymExerciseItem> ($"SELECT {Columns} FROM gymexercises WHERE IsActive = 1 ORDER BY Name");
		}

		public static GymExerciseItem GetById (DataProvider db, long id)
		{
			return db.ExecuteList<GymExerciseItem> ($"SELECT {Columns} FROM gymexercises WHERE ID = @id", new DbParam ("id", id)).FirstOrDefault ();
		}

		/// <summary>The exercises of the ids, retired ones too, by id.</summary>
		public static Dictionary<long, GymExerciseItem> GetMany (DataProvider db, IEnumerable<long> ids)
		{
			HashSet<long> wanted = new HashSet<long> (ids ?? Enumerable.Empty<long> ());
			if (wanted.Count == 0)
				return new Dictionary<long, GymExerciseItem> ();
			return db.ExecuteList<GymExerciseItem> ($"SELECT {Columns} FROM gymexercises WHERE ID IN (SELECT value FROM json_each(@ids))",
				new DbParam ("ids", "[" + string.Join (",", wanted) + "]")).ToDictionary (e => e.Id);
		}

		/// <summary>Saves the exercise; returns its id.</summary>
		public static long Save (DataProvider db, GymExerciseItem item, DateTime now)
		{
			if (item.Id <= 0)
				item.CreatedAt = now;
			item.ModifiedAt = now;
			db.AddUpdateObject ("gymexercises", item);
			return item.Id;
		}

		/// <summary>Takes the exercise out of the list; the routines that name it keep it.</summary>
		public static void Retire (DataProvider db, long id)
		{
			db.ExecuteNonQuery ("UPDATE gymexercises SET IsActive = 0 WHERE ID = @id", new DbParam ("id", id));
		}

		public static byte [] GetPhoto (DataProvider db, long id)
		{
			return db.ExecuteScalar<byte []> ("SELECT Photo FROM gymexercises WHERE ID = @id", new DbParam ("id", id));
		}

		public static void SavePhoto (DataProvider db, long id, byte [] photo, string contentType, DateTime now)
		{
			db.ExecuteNonQuery ("UPDATE gymexercises SET Photo = @photo, PhotoType = @type, ModifiedAt = @now WHERE ID = @id",
				new DbParam ("photo", photo), new DbParam ("type", contentType), new DbParam ("now", now), new DbParam ("id", id));
		}

		public static void DeletePhoto (DataProvider db, long id)
		{
			db.ExecuteNonQuery ("UPDATE gymexercises SET Photo = NULL, PhotoType = NULL WHERE ID = @id", new DbParam ("id", id));
		}

		/// <summary>How many exercises of the starter catalogue are not in the library.</summary>
		public static int MissingStarter (DataProvider db)
		{
			HashSet<string> have = new HashSet<string> (db.ExecuteList<string> ("SELECT SeedKey FROM gymexercises WHERE SeedKey <> ''"));
			return Starter.Count (s => !have.Contains (s.name));
		}

		/// <summary>The seeded exercises still named in the catalogue's language where the translation names them otherwise.</summary>
		public static List<GymExerciseItem> Untranslated (DataProvider db, Func<string, string> translate)
		{
			return db.ExecuteList<GymExerciseItem> ($"SELECT {Columns} FROM gymexercises WHERE SeedKey <> '' AND Name = SeedKey")
				.Where (e => translate (e.SeedKey) != e.SeedKey).ToList ();
		}

		/// <summary>Adds the starter exercises the library lacks, named in the translation.</summary>
		public static void LoadStarter (DataProvider db, Func<string, string> translate, DateTime now)
		{
			HashSet<string> have = new HashSet<string> (db.ExecuteList<string> ("SELECT SeedKey FROM gymexercises WHERE SeedKey <> ''"));
			foreach (var s in Starter.Where (s => !have.Contains (s.name)))
				Save (db, new GymExerciseItem {
					Name = translate (s.name), SeedKey = s.name, MuscleGroup = s.muscle, SecondaryMuscles = s.secondary,
					EquipmentTypeKey = s.type, MeasureKind = s.measure, DefaultUnit = DefaultUnitFor (s.measure), Level = s.level
				}, now);
		}

		/// <summary>Names the seeded exercises left in the catalogue's language in the translation.</summary>
		public static void TranslateStarter (DataProvider db, Func<string, string> translate)
		{
			foreach (GymExerciseItem item in Untranslated (db, translate))
				db.ExecuteNonQuery ("UPDATE gymexercises SET Name = @name WHERE ID = @id", new DbParam ("name", translate (item.SeedKey)), new DbParam ("id", item.Id));
		}
	}

	/// <summary>The gym's machines: their types, the machines with their state, and their photos.</summary>
	public static class GymEquipment
	{
		private const string Columns = "e.*, EXISTS (SELECT 1 FROM gymequipmentphotos p WHERE p.EquipmentID = e.ID) AS HasPhoto";

		public static readonly List<GymEquipmentType> Types = new List<GymEquipmentType> {
			new () { Key = "treadmill", Category = "Cardio", Label = "Treadmill" },
			new () { Key = "bike", Category = "Cardio", Label = "Exercise bike" },
			new () { Key = "rower", Category = "Cardio", Label = "Rowing machine" },
			new () { Key = "elliptical", Category = "Cardio", Label = "Elliptical" },
			new () { Key = "machine", Category = "Strength", Label = "Weight machine" },
			new () { Key = "cable", Category = "Strength", Label = "Cable station" },
			new () { Key = "rack", Category = "Strength", Label = "Rack" },
			new () { Key = "bench", Category = "Strength", Label = "Bench" },
			new () { Key = "barbell", Category = "Free weights", Label = "Barbell" },
			new () { Key = "dumbbells", Category = "Free weights", Label = "Dumbbells" },
			new () { Key = "kettlebell", Category = "Free weights", Label = "Kettlebell" },
			new () { Key = "bodyweight", Category = "Other", Label = "Bodyweight" },
			new () { Key = "other", Category = "Other", Label = "Other" }
		};

		/// <summary>The type of the key; null for an unknown one.</summary>
		public static GymEquipmentType TypeOf (string key)
		{
			return Types.FirstOrDefault (t => t.Key == key);
		}

		/// <summary>The machines (in use only, unless asked for all), by zone, order and name.</summary>
		public static List<GymEquipmentItem> GetAll (DataProvider db, bool activeOnly = true)
		{
			return db.ExecuteList<GymEquipmentItem> ($"SELECT {Columns} FROM gymequipment e WHERE e.IsActive = 1 OR @all = 1 ORDER BY e.Zone, e.SortOrder, e.Name",
				new DbParam ("all", activeOnly ? 0 : 1));
		}

		public static GymEquipmentItem GetById (DataProvider db, long id)
		{
			return db.ExecuteList<GymEquipmentItem> ($"SELECT {Columns} FROM gymequipment e WHERE e.ID = @id", new DbParam ("id", id)).FirstOrDefault ();
		}

		/// <summary>Saves the machine (a new one gets the token of its public page); returns its id.</summary>
		public static long Save (DataProvider db, GymEquipmentItem item, DateTime now)
		{
			if (item.Id <= 0)
				item.CreatedAt = now;
			if (string.IsNullOrEmpty (item.PublicToken))
				item.PublicToken = Guid.NewGuid ().ToString ("N");
			item.ModifiedAt = now;
			db.AddUpdateObject ("gymequipment", item);
			return item.Id;
		}

		/// <summary>Sets the machine's state with its reason, from the moment given.</summary>
		public static void SetStatus (DataProvider db, long id, GymEquipmentStatus status, string note, DateTime now)
		{
			db.ExecuteNonQuery ("UPDATE gymequipment SET Status = @status, StatusNote = @note, StatusAt = @now WHERE ID = @id",
				new DbParam ("status", status), new DbParam ("note", note ?? string.Empty), new DbParam ("now", now), new DbParam ("id", id));
		}

		public static void Retire (DataProvider db, long id)
		{
			db.ExecuteNonQuery ("UPDATE gymequipment SET IsActive = 0 WHERE ID = @id", new DbParam ("id", id));
		}

		/// <summary>The machine's first photo; null for none.</summary>
		public static byte [] GetPhoto (DataProvider db, long id)
		{
			int photoId = GymEquipmentPhoto.FirstPhotoId (db, id);
			return photoId > 0 ? GymEquipmentPhoto.Get (db, photoId) : null;
		}

		/// <summary>Puts the photo first among the machine's photos.</summary>
		public static void SavePhoto (DataProvider db, long id, byte [] photo, string contentType, DateTime now)
		{
			db.ExecuteNonQuery ("INSERT INTO gymequipmentphotos (EquipmentID, Ordinal, Data, ContentType, CreatedAt) " +
				"VALUES (@id, IFNULL((SELECT MIN(Ordinal) FROM gymequipmentphotos WHERE EquipmentID = @id), 1) - 1, @data, @type, @now)",
				new DbParam ("id", id), new DbParam ("data", photo), new DbParam ("type", contentType), new DbParam ("now", now));
		}

		/// <summary>Deletes the machine's first photo.</summary>
		public static void DeletePhoto (DataProvider db, long id)
		{
			db.ExecuteNonQuery ("DELETE FROM gymequipmentphotos WHERE ID = @photo", new DbParam ("photo", GymEquipmentPhoto.FirstPhotoId (db, id)));
		}
	}

	/// <summary>The photos of a machine, first by their order.</summary>
	public static class GymEquipmentPhoto
	{
		private static DataProvider Db => BusinessDomain.DataAccessProvider;

		/// <summary>The id of the machine's first photo; 0 for none.</summary>
		public static int FirstPhotoId (DataProvider db, long equipmentId)
		{
			return (int) db.ExecuteScalar<long> ("SELECT IFNULL((SELECT ID FROM gymequipmentphotos WHERE EquipmentID = @id ORDER BY Ordinal, ID LIMIT 1), 0)",
				new DbParam ("id", equipmentId));
		}

		public static byte [] Get (DataProvider db, long photoId)
		{
			return db.ExecuteScalar<byte []> ("SELECT Data FROM gymequipmentphotos WHERE ID = @id", new DbParam ("id", photoId));
		}

		public static int CountForEquipment (long equipmentId)
		{
			return (int) Db.ExecuteScalar<long> ("SELECT COUNT(*) FROM gymequipmentphotos WHERE EquipmentID = @id", new DbParam ("id", equipmentId));
		}

		public static void DeleteForEquipment (long equipmentId)
		{
			Db.ExecuteNonQuery ("DELETE FROM gymequipmentphotos WHERE EquipmentID = @id", new DbParam ("id", equipmentId));
		}

		/// <summary>Adds a photo the user picks from a file to the machine's photos.</summary>
		public static void ManageForEquipment (long equipmentId)
		{
			if (!PresentationDomain.OSIntegration.ChooseFileForOpen (Translator.GetString ("Add a photo"), null, out string file) || !File.Exists (file))
				return;
			string type = Path.GetExtension (file).ToLowerInvariant () == ".png" ? "image/png" : "image/jpeg";
			Db.ExecuteNonQuery ("INSERT INTO gymequipmentphotos (EquipmentID, Ordinal, Data, ContentType, CreatedAt) " +
				"VALUES (@id, IFNULL((SELECT MAX(Ordinal) FROM gymequipmentphotos WHERE EquipmentID = @id), 0) + 1, @data, @type, @now)",
				new DbParam ("id", equipmentId), new DbParam ("data", File.ReadAllBytes (file)), new DbParam ("type", type), new DbParam ("now", DateTime.Now));
		}
	}
}
