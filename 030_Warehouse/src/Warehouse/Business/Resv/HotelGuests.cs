using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Resv
{
	/// <summary>What the hotel keeps of a guest beyond the partner: preferences, the agency that sends them, birthday, document.</summary>
	public class HotelGuestInfo : DbEntity<HotelGuestInfo>
	{
		protected override string TableName => "resvguests";

		[DbColumn ("PartnerID")]
		public long PartnerId { get; set; }

		[DbColumn ("Preferences")]
		public string Preferences { get; set; } = string.Empty;

		[DbColumn ("AgencyPartnerID")]
		public long AgencyPartnerId { get; set; }

		[DbColumn ("Birthday")]
		public DateTime? Birthday { get; set; }

		[DbColumn ("DocumentNumber")]
		public string DocumentNumber { get; set; } = string.Empty;

		[DbColumn ("Nationality")]
		public string Nationality { get; set; } = string.Empty;

		internal static HotelGuestInfo GetByPartner (long partnerId)
		{
			return Load ("PartnerID = @partner", new DbParam ("partner", partnerId)).FirstOrDefault ();
		}
	}

	public static class HotelGuests
	{
		/// <summary>The guest's hotel card; an empty one (not saved) when there is none.</summary>
		public static HotelGuestInfo Load (long partnerId)
		{
			return HotelGuestInfo.GetByPartner (partnerId) ?? new HotelGuestInfo { PartnerId = partnerId };
		}

		/// <summary>The guest's contact and document in one line: phone, e-mail, document, nationality.</summary>
		public static string Line (Partner guest, HotelGuestInfo info)
		{
			return string.Join (" · ", new [] { guest?.Telephone, guest?.Email, info?.DocumentNumber, info?.Nationality }.Where (s => !string.IsNullOrWhiteSpace (s)));
		}

		/// <summary>Whether the guest's birthday falls on a day from arrival to departure.</summary>
		public static bool HasBirthdayDuring (Partner guest, DateTime arrival, DateTime departure)
		{
			DateTime? birthday = guest == null ? null : HotelGuestInfo.GetByPartner (guest.Id)?.Birthday;
			if (birthday == null)
				return false;
			for (DateTime day = arrival.Date; day <= departure.Date; day = day.AddDays (1))
				if (day.Month == birthday.Value.Month && day.Day == birthday.Value.Day)
					return true;
			return false;
		}
	}

	/// <summary>A person staying with the main guest.</summary>
	public class HotelCompanion : DbEntity<HotelCompanion>
	{
		protected override string TableName => "resvcompanions";

		[DbColumn ("BookingID")]
		public long BookingId { get; set; }

		[DbColumn ("Name")]
		public string Name { get; set; } = string.Empty;

		internal static List<HotelCompanion> GetForBooking (long bookingId)
		{
			return Load ("BookingID = @booking", new DbParam ("booking", bookingId));
		}
	}

	public static class HotelCompanions
	{
		public static List<HotelCompanion> Load (long stayId)
		{
			return HotelCompanion.GetForBooking (stayId);
		}

		public static string Names (IEnumerable<HotelCompanion> companions)
		{
			return string.Join (", ", companions.Select (c => c.Name).Where (n => !string.IsNullOrWhiteSpace (n)));
		}
	}
}
