namespace Warehouse.Business
{
	/// <summary>What the device layer prints when an operation is finished, and how.</summary>
	public partial class FinalizeOperationOptions
	{
		public string Title { get; set; }

		/// <summary>The title of the order a customer-order printer prints.</summary>
		public string CustomerOrderTitle { get; set; }

		/// <summary>The text of the printout.</summary>
		public string Text { get; set; }

		/// <summary>Prints without asking the user anything.</summary>
		public bool SilentMode { get; set; }

		/// <summary>The sale being finished.</summary>
		public Operations.Sale Sale { get; set; }

		/// <summary>What finishing it does.</summary>
		public FinalizeAction Action { get; set; }
	}
}
