using System.Collections.Generic;
using System.Linq;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A document of the program (its lines in the table operations).
	/// </summary>
	public partial class Operation
	{
		/// <summary>The operation types a report can choose from, by their code and caption.</summary>
		public static KeyValuePair<int, string> [] GetAllTypeFilters ()
		{
			return new [] {
				new KeyValuePair<int, string> ((int) OperationType.Purchases, Translator.GetString ("Purchase")),
				new KeyValuePair<int, string> ((int) OperationType.Sales, Translator.GetString ("Sale"))
			}.OrderBy (p => p.Value).ToArray ();
		}

		/// <summary>A shallow copy of the document.</summary>
		public object Clone ()
		{
			return MemberwiseClone ();
		}

		/// <summary>Annuls the document: its lines go and the stock they moved comes back; logged when asked.</summary>
		public virtual void Annul (bool logChanges)
		{
			BusinessDomain.DataAccessProvider.DeleteOperationId (operationType, id);
			if (logChanges)
				Entities.ApplicationLogEntry.AddNew (string.Format (Translator.GetString ("Document {0} of {1} annulled"), FormattedOperationNumber, BusinessDomain.GetFormattedDate (date)));
		}
	}
}
