using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A line of a stock-taking: the quantity expected at the location and the one counted; the
	/// line moves the stock by their difference.
	/// </summary>
	public class StockTakingOperationDetail : OperationDetail
	{
		private double expectedQuantity;
		private double enteredQuantity;

		public Item Item
		{
			set => SetItem (value);
		}

		public double ExpectedQuantity
		{
			get => expectedQuantity;
			set { expectedQuantity = value; Quantity = enteredQuantity - expectedQuantity; }
		}

		public double EnteredQuantity
		{
			get => enteredQuantity;
			set { enteredQuantity = value; Quantity = enteredQuantity - expectedQuantity; }
		}
	}

	/// <summary>A stock-taking (a revision of the stock, type AdminRevision): the differences counted.</summary>
	public class StockTakingOperation : Operation<StockTakingOperationDetail>
	{
		public StockTakingOperation ()
		{
			operationType = OperationType.AdminRevision;
		}

		/// <summary>The user who made the document.</summary>
		public long LoggedUserId { get; set; }

		/// <summary>A new line, already added to the document.</summary>
		public StockTakingOperationDetail AddNewDetail ()
		{
			StockTakingOperationDetail detail = new StockTakingOperationDetail ();
			Details.Add (detail);
			return detail;
		}
	}
}
