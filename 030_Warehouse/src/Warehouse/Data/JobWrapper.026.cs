namespace Warehouse.Data.ThreadPool
{
	public partial class JobWrapper
	{
		/// <summary>The job is asked to stop (the program is closing); a job that loops reads it.</summary>
		public bool Aborting { get; set; }
	}
}
