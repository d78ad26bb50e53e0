namespace Warehouse.Business.Entities
{
	/// <summary>The settings of the work shifts of a profile that documents read.</summary>
	public class ShiftSettings
	{
		/// <summary>The cash-book type of returns paid in cash (zero or less: the built-in one).</summary>
		public long ReturnCBType { get; set; }

		/// <summary>Every payment type, not only cash, reaches the cash book.</summary>
		public bool EnablePaymentTypeToCashbook { get; set; }

		/// <summary>The cash-book types of the two entries of a cash transfer (10 or less: a built-in <see cref="TurnoverType"/>).</summary>
		public long TransferCBTypeOut { get; set; } = (long) TurnoverType.EntryExpense;

		public long TransferCBTypeIn { get; set; } = (long) TurnoverType.EntryIncome;
	}

	/// <summary>The shift settings profile in use (the front office reads its tips and cash-book members too).</summary>
	public partial class ShiftSettingsGlobalDB : ShiftSettings
	{
		private static ShiftSettingsGlobalDB current;

		/// <summary>The profile in use; a new default one until one is set.</summary>
		public static ShiftSettingsGlobalDB CurrentProfile (bool reload)
		{
			return current ??= new ShiftSettingsGlobalDB ();
		}
	}

	/// <summary>A lot (batch) of goods.</summary>
	public partial class Lot
	{
		/// <summary>Whether two lot codes name one lot; no code and an empty one are the same.</summary>
		public static bool CompareLots (string first, string second)
		{
			return string.Equals ((first ?? string.Empty).Trim (), (second ?? string.Empty).Trim (), System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
