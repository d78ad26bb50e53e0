namespace Warehouse.Business.Entities
{
	/// <summary>A line of the program's own log (applicationlog, source "Internal"): what a device without paper, e.g. a log-only register, "prints".</summary>
	public static class InternalLogEntry
	{
		public static void AddNew (string message)
		{
			BusinessDomain.DataAccessProvider.AddUpdateObject ("applicationlog", new ApplicationLogEntry {
				Message = message, UserId = BusinessDomain.LoggedUser?.Id ?? 0, TimeStamp = BusinessDomain.Now, MessageSource = "Internal"
			});
		}
	}
}
