using Warehouse.Business.Operations;
using Warehouse.Component.ListView;

namespace Warehouse.Presentation.Preview
{
	/// <summary>
	/// The preview of one kind of document and its lines (018's reservation preview): which columns show, the
	/// document shown, and the hooks a subclass uses to fill and bind the list of lines.
	/// </summary>
	public class PreviewOperation<TOperation, TDetail> : PreviewOperation
		where TOperation : Operation<TDetail> where TDetail : OperationDetail
	{
		protected TOperation operation;

		public bool PartnerVisible { get; set; } = true;

		public bool LocationVisible { get; set; } = true;

		public bool UserVisible { get; set; } = true;

		/// <summary>Shows the document given (of any kind; a preview of another kind shows nothing).</summary>
		public virtual void LoadOperation (object value)
		{
			operation = value as TOperation;
			BindGrid ();
		}

		public override void LoadOperation (Operation value)
		{
			LoadOperation ((object) value);
		}

		/// <summary>The document's total and whether it is edited; a preview never edits.</summary>
		protected virtual void SetOperationTotalAndEditMode ()
		{
		}

		/// <summary>The columns of the lines: the price columns come from the hooks below.</summary>
		protected virtual void InitializeGrid ()
		{
			ColumnController columns = new ColumnController ();
			InitializePurchasePriceColumn (columns);
			InitializeSalePriceColumn (columns);
		}

		protected virtual void InitializePurchasePriceColumn (ColumnController column)
		{
		}

		protected virtual void InitializeSalePriceColumn (ColumnController column)
		{
		}

		/// <summary>Shows the document's head and lines.</summary>
		protected virtual void BindGrid ()
		{
			base.LoadOperation (operation);
		}
	}
}
