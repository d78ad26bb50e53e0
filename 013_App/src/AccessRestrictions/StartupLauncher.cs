namespace AccessRestrictions
{
	using System;
	using Warehouse.Business;
	using Warehouse.Presentation;

	/// <summary>
	/// Startup launcher that starts the customer screen.
	/// </summary>
	[ValtaTro.Addins.Extension("/Warehouse/Presentation/StartUp")]
	public sealed class StartupLauncher : IStartupLauncher
	{
		#region IStartupLauncher methods
		/// <summary>
		/// Custom launch for this startup launcher.
		/// </summary>
		public void Launch(MessageHandler callback)
		{
			// A failure while starting the customer screen is logged and not rethrown, so the rest
			// of startup still runs.
			try
			{
				CustomerScreenController.Start();
			}
			catch (Exception ex)
			{
				ErrorHandling.LogException(ex, ErrorSeverity.Error);
			}
		}
		#endregion
	}
}
