using System;
using System.Linq;
using Warehouse.Data.Model;

namespace Warehouse.Business.Operations
{
	/// <summary>A line of a restaurant order.</summary>
	public partial class RestaurantOrderDetail : SaleDetail
	{
	}

	/// <summary>An order taken at a table (a sales order) until it is paid as a sale.</summary>
	public partial class RestaurantOrder : Sale<RestaurantOrderDetail>
	{
		public RestaurantOrder ()
		{
			// A table's order (kept in waiterorders, 018), not a sales order document.
			operationType = Data.OperationType.Order;
		}

		/// <summary>The open orders in the date range, of the user, location and partner given (null: any), with their lines.</summary>
		public static LazyListModel<RestaurantOrder> Get (DateTime? from, DateTime? to, long? userId, long? locationId, long? partnerId)
		{
			return new LazyListModel<RestaurantOrder> (() => LoadOpen (from, to, userId, locationId, partnerId));
		}
	}

	/// <summary>The price rules of one kind of document, read once and kept until invalidated.</summary>
	public class PriceRulesManager<TOperation, TDetail> where TOperation : Operation<TDetail> where TDetail : OperationDetail
	{
		/// <summary>Raised when the kept rules are dropped, so the next use reads them again.</summary>
		public event EventHandler Invalidated;

		public void Invalidate ()
		{
			Invalidated?.Invoke (this, EventArgs.Empty);
		}
	}
}
