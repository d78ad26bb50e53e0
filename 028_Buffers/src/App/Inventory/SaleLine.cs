/*
 * Consignment sale line that carries the remaining consigned quantity, starts with sign 0 and lot
 * id 1, does not use saved lots, and accepts a zero quantity.
 */
namespace App.Inventory
{
	using Buffers;
	using Warehouse.Business;
	using Warehouse.Data;
	using Warehouse.Data.Model;
	using Warehouse.Business.Operations;
	using Warehouse.Business.Entities;

	public sealed class SaleLine : Warehouse.Business.Operations.SaleDetail, IConsignedItem
	{
		double remainingConsignedQuantity;
		public double RemainingConsignedQuantity { get { return remainingConsignedQuantity; } set { remainingConsignedQuantity = value; } }

		public SaleLine()
			: base()
		{
			sign = 0;
			lotId = 1;
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the sign and lot defaults are already
		/// set when Populate copies from the given detail.
		/// </summary>
		public SaleLine(OperationDetail detail, bool option)
			: this()
		{ this.Populate(detail, option); }

		protected override bool ValidateQuantityValue()
		{
			return quantity >= 0;
		}

		public override bool UsesSavedLots
		{
			get { return false; }
		}
	}
}
