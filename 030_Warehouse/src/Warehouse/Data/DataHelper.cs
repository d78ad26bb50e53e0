using System;
using System.Threading.Tasks;
using Warehouse.Business;

namespace Warehouse.Data
{
	/// <summary>
	/// The program's branding, which the program sets at start, and the run modes.
	/// </summary>
	public static partial class DataHelper
	{
		public static string ProductName = "ValtaTro";
		public static string ProductFullName = string.Empty;
		public static string CompanyName = string.Empty;
		public static string CompanyPhone = string.Empty;
		public static string CompanyAddress = string.Empty;
		public static string CompanyWebSite = string.Empty;
		public static string ProductSupportEmail = string.Empty;
		public static string HelpUrl = string.Empty;

		/// <summary>The beauty salon and spa mode (the "Saloon" switch).</summary>
		public static bool SpaSaloonMode;

		/// <summary>The assembly holding the program's images (set with the resources provider).</summary>
		public static System.Reflection.Assembly ResourcesAssembly;

		/// <summary>Days run from midnight to midnight instead of by work sessions.</summary>
		public static bool Is24HoursMode;

		/// <summary>The pool of the background jobs of the data models.</summary>
		public static ThreadPool.JobPool ModelThreadPool = new ThreadPool.JobPool ();

		/// <summary>The font of exported and printed documents.</summary>
		public static string DefaultDocumentsFont = "DejaVu Sans";

		/// <summary>
		/// True on a database without the program's extra tables (custom configuration); the SQLite
		/// database always has them.
		/// </summary>
		public static bool StandardDBNoExtraTables;

		/// <summary>
		/// Runs the action on the thread pool; an exception is logged, not thrown.
		/// </summary>
		public static void FireAndForget (Action action)
		{
			Task.Run (() => {
				try {
					action ();
				} catch (Exception ex) {
					ErrorHandling.LogException (ex);
				}
			});
		}
	}
}
