using System;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	public partial class Operation
	{
		/// <summary>The name of the user who made the document.</summary>
		public string UserName { get => userName ?? User.Cache.GetById (UserId)?.Name ?? string.Empty; set => userName = value; }

		private string userName;

		/// <summary>The payment of what is still due (a debt), when the document keeps one.</summary>
		public Payment Debt { get; set; }

		/// <summary>The document of the type and number, with its lines; null when there is none.</summary>
		public static Operation GetById (OperationType type, long id)
		{
			if (getByIdHandlers.TryGetValue (type, out GetByIdHandler handler))
				return handler (id);
			return type == OperationType.Sale ? Sale.GetById (id) : null;
		}
	}

	public abstract partial class Sale<TDetail>
	{
		/// <summary>The partner's and location's second names and the user's name, as a receipt prints them.</summary>
		public string PartnerName2 { get; set; } = string.Empty;

		public string Location2 { get; set; } = string.Empty;

		public string UserName2 { get; set; } = string.Empty;

		/// <summary>A new line at the end of the sale.</summary>
		public TDetail AddNewDetail ()
		{
			TDetail detail = (TDetail) Activator.CreateInstance (typeof (TDetail));
			Details.Add (detail);
			return detail;
		}
	}

	public partial class SaleDetail
	{
		/// <summary>Works out the line's price from its original price and discount.</summary>
		public void TotalEvaluate ()
		{
			OriginalPriceOutEvaluate (OriginalPriceOut != 0 ? OriginalPriceOut : PriceOut);
		}

		public object Clone ()
		{
			return MemberwiseClone ();
		}
	}
}

namespace Warehouse.Business.Operations
{
	/// <summary>019's return dialog shows a line's unit price with its VAT.</summary>
	public partial class SaleDetail
	{
		public double PriceOutPlusVAT => PriceOut + VAT;
	}
}
