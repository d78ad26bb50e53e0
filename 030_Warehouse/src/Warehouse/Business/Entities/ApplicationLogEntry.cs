using System;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>A line of the program's log of what users did (applicationlog).</summary>
	public partial class ApplicationLogEntry
	{
		[DbColumn ("ID")]
		public long Id { get; set; } = -1;

		[DbColumn ("Message")]
		public string Message { get; set; } = string.Empty;

		[DbColumn ("UserID")]
		public long UserId { get; set; }

		[DbColumn ("Timestamp")]
		public DateTime TimeStamp { get; set; }

		[DbColumn ("MessageSource")]
		public string MessageSource { get; set; } = string.Empty;

		/// <summary>Logs the message as the logged user's, now.</summary>
		public static void AddNew (string message)
		{
			AddNew (message, string.Empty);
		}

		/// <summary>Logs the message, from the source named, as the logged user's, now.</summary>
		public static void AddNew (string message, string source)
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("applicationlog", new ApplicationLogEntry {
				Message = message, UserId = BusinessDomain.LoggedUser?.Id ?? 0, TimeStamp = BusinessDomain.Now, MessageSource = source ?? string.Empty
			});
		}
	}
}
