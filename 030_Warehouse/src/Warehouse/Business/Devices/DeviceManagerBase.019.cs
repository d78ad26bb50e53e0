using Warehouse.Business.Entities;
using Warehouse.Business.Operations;

namespace Warehouse.Business.Devices
{
	public abstract partial class DeviceManagerBase
	{
		/// <summary>
		/// Saves the options' sale when the action books its stock (<see cref="FinalizeAction.BookStock"/>), with its
		/// payments in the current shift when it saves them too (<see cref="FinalizeAction.SavePayment"/>), then tells
		/// the caller (<see cref="FinalizeOperationOptions.OnSaleCommitted"/>).
		/// </summary>
		protected void CommitSale (FinalizeOperationOptions options)
		{
			Sale sale = options.Sale;
			if (sale == null || !options.Action.HasFlag (FinalizeAction.BookStock))
				return;
			sale.Commit ();
			if (options.Action.HasFlag (FinalizeAction.SavePayment)) {
				sale.CommitPayments ();
				BusinessDomain.DataAccessProvider.UpdateShiftIdSaleOperationsAndPayments (sale.Id, Shift.CURRENT_SHIFTID);
			}
			options.OnSaleCommitted?.Invoke ();
		}
	}
}
