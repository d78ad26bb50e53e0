using Warehouse.Business.Entities;

namespace Warehouse.Business.Operations
{
	/// <summary>A line of a return of sold goods: the item at the price of a price group.</summary>
	public partial class SaleReturnDetail : SaleDetail
	{
		/// <summary>Sets the item of the line with its price in the price group (retail or wholesale).</summary>
		public void ItemEvaluate (Item item, PriceGroup priceGroup, bool updatePrice)
		{
			SetItem (item);
			double price = priceGroup == PriceGroup.Wholesale && item.WholesalePrice > 0 ? item.WholesalePrice : item.PriceOut;
			PriceOut = OriginalPriceOut = price;
		}
	}

	/// <summary>A return of sold goods, made after a sale and saved as its own document.</summary>
	public class SaleReturn : Sale<SaleReturnDetail>
	{
		public SaleReturn ()
		{
			operationType = Data.OperationType.SaleReturn;
		}

		/// <summary>
		/// Takes the header of another document (partner, location, user, date) as a new document: the id and
		/// state stay the new document's own, so saving it makes a document of its own.
		/// </summary>
		public void Populate (Operation operation)
		{
			long ownId = Id;
			OperationState ownState = State;
			operation.CopyHeaderTo (this);
			Id = ownId;
			State = ownState;
		}
	}
}

namespace Warehouse.Business.Operations
{
	public abstract partial class Sale<TDetail>
	{
		/// <summary>The sales that pass the query (019's choosers pass the sale type), by number; dispose of the list.</summary>
		public static Data.Model.LazyListModel<Sale> GetAll (Data.DataQuery query, Data.OperationType type)
		{
			return BusinessDomain.DataAccessProvider.GetAllOperations<Sale> (query);
		}
	}

	public partial class Operation
	{
		/// <summary>The document's total as saved, without VAT.</summary>
		public double TotalDB => Total;
	}
}
