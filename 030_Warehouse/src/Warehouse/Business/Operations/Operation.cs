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
	}
}
