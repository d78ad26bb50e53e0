// The files of this part import these namespaces of the program, but call nothing in them: a namespace only
// exists in C# with a type in it, so each holds this part's internal marker until the core brings its own types.
namespace Warehouse.Business.Security { internal static class CashBookExtensionsNamespace { } }
namespace Warehouse.Business.Parsing { internal static class CashBookExtensionsNamespace { } }
namespace Warehouse.Data.Calculator { internal static class CashBookExtensionsNamespace { } }
namespace Warehouse.Presentation.Documenting { internal static class CashBookExtensionsNamespace { } }
namespace Warehouse.Business.Parameters { internal static class CashBookExtensionsNamespace { } }

namespace Warehouse.Business.Common { internal static class CashBookExtensionsNamespace { } }

namespace Warehouse.Component.Dialogs
{
	using Warehouse.Data;

	/// <summary>
	/// The fields of a document that the returns' reports filter and sort by: those the documents' query
	/// has by their fields, the others by name (no column of this database holds them).
	/// </summary>
	internal static class Operation
	{
		public static readonly DbField DocDateFld = DataField.OperationDate;
		public static readonly DbField DocTimeFld = DataField.OperationDate;
		public static readonly DbField DocDateTimeFld = DataField.OperationDateTime;
		public static readonly DbField DocNumberFld = DataField.OperationNumber;
		public static readonly DbField DocSeriesFld = (DbField) "DocSeries";
		public static readonly DbField FlagsFld = (DbField) "Flags";
		public static readonly DbField ParentIDFld = (DbField) "ParentID";
		public static readonly DbField DocumentIDFld = DataField.DocumentId;
		public static readonly DbField DocumentNotesFld = (DbField) "DocumentNotes";
		public static readonly DbField NotesFld = (DbField) "Note";
		public static readonly DbField ShippingNotesFld = (DbField) "ShippingNotes";
		public static readonly DbField NodeNumberFld = DataField.OperationNode;
		public static readonly DbField JournalIDFld = (DbField) "JournalID";
		public static readonly DbField TagsFld = (DbField) "Tags";
		public static readonly DbField PaymentMethodIDFld = (DbField) "PaymentMethodID";
		public static readonly DbField CardIDFld = (DbField) "CardID";
		public static readonly DbField AttributesFld = (DbField) "Attributes";
		public static readonly DbField ShippingTransportFld = (DbField) "ShippingTransport";
		public static readonly DbField DocTotalFld = DataField.OperationTotal;
		public static readonly DbField DebtAmntFld = (DbField) "DebtAmnt";
		public static readonly DbField LogFld = (DbField) "Log";
	}
}
