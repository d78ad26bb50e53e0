/*
 * Consignment sale document built on Sale with SaleLine lines, registering its by-id loader with
 * Operation on first use. Loaders fetch by id or the pending one for a partner and location,
 * returning null when nothing is found and otherwise loading lines and clearing the dirty flag.
 */
namespace Buffers
{
	using System;
	using App.Inventory;
	using Warehouse.Data;
	using Warehouse.Business;
	using Warehouse.Business.Operations;
	using Warehouse.Data.Model;
	using Warehouse.Business.Entities;

	public sealed class SaleOperation2 : Sale<SaleLine>, IAdditionalOperation
	{
		/// <summary>
		/// Returns the constant type rather than reading the stored OperationType.
		/// </summary>
		public OperationType Type { get { return ConsignmentOperation.ConsignmentSaleType; } }

		public SaleOperation2()
			: base()
		{
			OperationType = ConsignmentOperation.ConsignmentSaleType;
		}

		static SaleOperation2()
		{
			Operation.getByIdHandlers.Add(ConsignmentOperation.ConsignmentSaleType, new Operation.GetByIdHandler(SaleOperation2.LoadSaleOperation));
		}

		public static SaleOperation2 LoadSaleOperation(long id)
		{
			SaleOperation2 operation = BusinessDomain.DataAccessProvider.GetOperationWithPartnerById<SaleOperation2>(ConsignmentOperation.ConsignmentSaleType, id);
			if (operation == null) return null;
			operation.LoadDetails();
			operation.IsDirty = false;
			return operation;
		}

		public static SaleOperation2 LoadPendingSaleOperation(long partnerId, long locationId)
		{
			SaleOperation2 operation = BusinessDomain.DataAccessProvider.GetPendingOperationWithPartner<SaleOperation2>(ConsignmentOperation.ConsignmentSaleType, partnerId, locationId);
			if (operation == null) return null;
			operation.LoadDetails();
			operation.IsDirty = false;
			return operation;
		}

		public override Warehouse.Business.Operations.Sale GetSale()
		{
			Warehouse.Business.Operations.Sale sale = Clone<Warehouse.Business.Operations.Sale, Warehouse.Business.Operations.SaleDetail>();

			// Walks backwards so RemoveAt never shifts an index not yet visited: quantities 2, 0,
			// 1 leave two lines, both with sign 0.
			for (var index = sale.Details.Count - 1; index >= 0; index--)
			{
				if (Number.IsZero(sale.Details[index].Quantity))
				{
					sale.Details.RemoveAt(index);
				}
				else
				{
					sale.Details[index].Sign = 0;
				}
			}

			return sale;
		}

		public Warehouse.Business.Operations.Operation GetByOperationId(long id)
		{
			return LoadSaleOperation(id);
		}

		public Warehouse.Business.Operations.Operation GetPendingOperation(long partnerId, long locationId)
		{
			return LoadPendingSaleOperation(partnerId, locationId);
		}

		public override void AppendDetail(OperationDetail detail, bool option)
		{
			// Each appended detail is wrapped in a new SaleLine populated from it, so appended
			// details become SaleLine instances.
			details.Add(new SaleLine(detail, option));
		}
	}
}
