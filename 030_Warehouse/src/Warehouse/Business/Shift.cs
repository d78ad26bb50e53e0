namespace Warehouse.Business
{
	/// <summary>
	/// The work shift the program's records are written in. While disabled (a cash-book dialog is
	/// open), new records take no shift. A shift itself (opened, counted and closed) is in Shift.Entity.cs.
	/// </summary>
	public partial class Shift
	{
		private static int disabled;

		public static bool ShiftIdEnabled => disabled == 0;

		public static void DisableShiftID ()
		{
			disabled++;
		}

		public static void EnableShiftID ()
		{
			if (disabled > 0)
				disabled--;
		}
	}
}
