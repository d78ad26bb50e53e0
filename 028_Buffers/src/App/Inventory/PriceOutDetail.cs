/*
 * Price-out operation line that also records the consigned quantity still remaining, set through
 * IConsignedItem when consignment quantities are applied; its sign is 1 and only negative
 * quantities fail validation.
 */
namespace App.Inventory
{
	using Buffers;
	using Warehouse.Business;
	using Warehouse.Data;
	using Warehouse.Data.Model;
	using Warehouse.Business.Operations;
	using Warehouse.Business.Entities;

	public sealed class PriceOutDetail : PriceOutOperationDetail, IConsignedItem
	{
		double remainingConsignedQuantity;
		public double RemainingConsignedQuantity { get { return remainingConsignedQuantity; } set { remainingConsignedQuantity = value; } }

		public PriceOutDetail()
			: base()
		{
			sign = 1;
		}

		protected override bool ValidateQuantityValue()
		{
			return quantity >= 0;
		}
	}
}
