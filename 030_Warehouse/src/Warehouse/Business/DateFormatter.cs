using System;
using Warehouse.Business.Entities;

namespace Warehouse.Business
{
	/// <summary>Dates and guests as the desk pages show them.</summary>
	public static class DateFormatter
	{
		public static string Format (DateTime date)
		{
			return BusinessDomain.GetFormattedDate (date);
		}

		/// <summary>What tells the guest apart from a namesake: the code, else the phone, else the e-mail, else the name.</summary>
		public static string FormatGuest (Partner guest)
		{
			if (guest == null)
				return string.Empty;
			return !string.IsNullOrWhiteSpace (guest.Code) ? guest.Code : !string.IsNullOrWhiteSpace (guest.Telephone) ? guest.Telephone :
				!string.IsNullOrWhiteSpace (guest.Email) ? guest.Email : guest.Name;
		}
	}
}
