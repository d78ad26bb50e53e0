/*
 * Receipt form for price-out lines with its own translated name, fixed form name and subtitle; the
 * constructor taking a PriceOutOperation hands it to the base form and sets the same subtitle.
 */
namespace Buffers
{
	using App.Inventory;
	using App.Text;
	using Warehouse.Business;
	using Warehouse.Business.Operations;

	public sealed class PriceOutReceiptForm : OperationReceipt2<PriceOutDetail>
	{
		public override string Name { get { return Translator.GetString(StringTable.GetString36()); } }
		public override string FormName { get { return StringTable.GetString37(); } }

		public PriceOutReceiptForm()
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString38());
		}
		public PriceOutReceiptForm(PriceOutOperation operation)
			: base(operation)
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString38());
		}
	}
}
