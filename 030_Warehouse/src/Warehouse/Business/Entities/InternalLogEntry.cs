using System.Collections.Generic;
using Warehouse.Data;

namespace Warehouse.Business.Entities
{
	/// <summary>
	/// A line of the program's own log (applicationlog) under a section (its source): "Internal" for
	/// what a device without paper, e.g. a log-only register, "prints"; "PrintServer" and an address
	/// for the receipts another station queues for 026's print server.
	/// </summary>
	public class InternalLogEntry
	{
		[DbColumn ("ID")]
		public long Id { get; set; }

		[DbColumn ("Message")]
		public string Message { get; set; } = string.Empty;

		[DbColumn ("MessageSource")]
		public string Section { get; set; } = string.Empty;

		public static void AddNew (string message)
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("applicationlog", new ApplicationLogEntry {
				Message = message, UserId = BusinessDomain.LoggedUser?.Id ?? 0, TimeStamp = BusinessDomain.Now, MessageSource = "Internal"
			});
		}

		/// <summary>The entries of the section, oldest first.</summary>
		public static List<InternalLogEntry> GetAll (string section)
		{
			return BusinessDomain.DataAccessProvider.ExecuteList<InternalLogEntry> (
				"SELECT ID, Message, MessageSource FROM applicationlog WHERE MessageSource = @section ORDER BY ID", new DbParam ("section", section));
		}

		public static void Delete (long id)
		{
			BusinessDomain.DataAccessProvider.ExecuteNonQuery ("DELETE FROM applicationlog WHERE ID = @id", new DbParam ("id", id));
		}
	}
}
