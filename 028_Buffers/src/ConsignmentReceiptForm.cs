/*
 * Receipt form for consignment lines with a translated name and a fixed form name; both
 * constructors set the same translated subtitle, and the second also passes the operation to print
 * to the base form.
 */
namespace Buffers
{
	using App.Text;
	using Warehouse.Data;
	using Warehouse.Business;

	public class ConsignmentReceiptForm : OperationReceipt2<ConsignmentLine>
	{
		public override string Name { get { return Translator.GetString(StringTable.GetString33()); } }
		public override string FormName { get { return StringTable.GetString34(); } }

		public ConsignmentReceiptForm()
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString35());
		}
		public ConsignmentReceiptForm(Warehouse.Business.Operations.Operation<ConsignmentLine> operation)
			: base(operation)
		{
			ReceiptSubTitle = Translator.GetString(StringTable.GetString35());
		}
	}
}
