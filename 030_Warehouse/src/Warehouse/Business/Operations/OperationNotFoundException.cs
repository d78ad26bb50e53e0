using System;

namespace Warehouse.Business.Operations
{
	/// <summary>A document asked for by type and number is not in the database.</summary>
	public class OperationNotFoundException : Exception
	{
		public OperationNotFoundException (Data.OperationType type, long id)
			: base (string.Format (Translator.GetString ("Document {0} of type {1} was not found."), Operation.GetFormattedOperationNumber (id), Translator.GetOperationTypeGlobalName (type)))
		{
			OperationType = type;
			Id = id;
		}

		public Data.OperationType OperationType { get; }

		public long Id { get; }
	}
}
