using AccessRestrictions;
using Localization;
using Warehouse.Business;

namespace Restaurant
{
	/// <summary>The names the reservations' chooser reads from a reservation (its list's columns and filters) and the note's marker.</summary>
	public static class FOIntegration
	{
		public static class Reservation
		{
			public const string ReservationPartnerName = "ReservationPartnerName";
			public const string ReservationPhoneNumber = "ReservationPhoneNumber";
			public const string ReservationEmail = "ReservationEmail";
			public const string Persons = "Persons";
			public const string DateTime = "DateTime";
			public const string Location = "Location";
			public const string ReservationIsActive = "ReservationIsActive";
		}

		public static class Resources
		{
			/// <summary>What separates the reservation's note from the item's own in a pre-ordered line (the editor writes it so).</summary>
			public static string IsRestaurantItem => StringTable.GetString103 ();
		}
	}

	/// <summary>The texts the reservations' start asks with, and the mark that parts a walk-in's name from the note.</summary>
	public static class Constants
	{
		public static class TextsAndValues
		{
			public const string ReservationPartnerSeparator = "||";

			public static string Yes => Translator.GetString ("Yes");

			public static string No => Translator.GetString ("No");
		}
	}

	/// <summary>What the program lets the user do, as the restriction tree says.</summary>
	public static class ProgramProfile
	{
		public static string DeleteReservation => RestrictionChecks.DeleteReservation;

		public static bool IsEnabled (string feature) => RestrictionChecks.IsRestrictionDenied (feature);
	}

	/// <summary>The images of the reservations' chooser.</summary>
	public static class Resources
	{
		public const string Reservations = "Icons.Reservations.png";
		public const string File = "Icons.File.png";
		public const string Play = "Icons.Play.png";
	}
}
