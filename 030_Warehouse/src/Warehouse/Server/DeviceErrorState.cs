namespace Warehouse.Server.Business
{
	/// <summary>Device states the drivers name by a constant (and clear when their device doesn't report them).</summary>
	public static class DeviceErrorState
	{
		public const string DEVICE_ERROR_STATE_PRINTER_PAPER_END = "The printer is out of paper.";
		public const string DEVICE_ERROR_STATE_PROBLEM_ON_FISCAL_MEMOSRY = "The fiscal memory has a problem.";
	}
}
