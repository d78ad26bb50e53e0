using Warehouse.Business.Operations;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>A dialog that takes the payments of an operation; the payment validators read it.</summary>
	public abstract class EditNewPaymentBase : DialogBase
	{
		/// <summary>The operation paid.</summary>
		public Operation Operation { get; set; }
	}
}
