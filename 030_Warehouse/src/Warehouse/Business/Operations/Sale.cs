namespace Warehouse.Business.Operations
{
	/// <summary>A line of a sale.</summary>
	public partial class SaleDetail : PriceOutOperationDetail
	{
	}

	/// <summary>A sale with lines of a type of its own.</summary>
	public abstract partial class Sale<TDetail> : Operation<TDetail> where TDetail : SaleDetail
	{
		/// <summary>The document as a plain sale.</summary>
		public virtual Sale GetSale ()
		{
			Sale sale = Clone<Sale, SaleDetail> ();
			// The copy is paid as the sale is (019 finishes a copy of its sale).
			sale.Payments.AddRange (Payments);
			return sale;
		}

		/// <summary>The sale of that number with its lines; null when there is none.</summary>
		public static Sale GetById (long id)
		{
			Sale sale = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<Sale> (Data.OperationType.Sale, id);
			sale?.LoadDetails ();
			return sale;
		}
	}

	/// <summary>A plain sale.</summary>
	public class Sale : Sale<SaleDetail>
	{
		public Sale ()
		{
			operationType = Data.OperationType.Sale;
		}

		/// <summary>A plain sale is itself, with its payments.</summary>
		public override Sale GetSale ()
		{
			return this;
		}
	}
}
