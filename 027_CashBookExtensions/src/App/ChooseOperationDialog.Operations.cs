using System.Collections.Generic;
using Warehouse.Business.Operations;

namespace App
{
	public partial class ChooseOperationDialog
	{
		/// <summary>The document of the row, read in full (its own class and its lines); the row itself when it can't be read.</summary>
		protected Operation TransformBusinessEntityToOperation (Operation entity)
		{
			if (entity == null)
				return null;
			return DocumentOperation.GetById (entity.OperationType, entity.Id) ?? entity;
		}

		/// <summary>The documents already made into others (rows of transformations), by number.</summary>
		protected Dictionary<long, long> GetHighlightedEntityIds ()
		{
			Dictionary<long, long> ids = new Dictionary<long, long> ();
			foreach (OperationTransformation row in Warehouse.Business.BusinessDomain.DataAccessProvider.ExecuteList<OperationTransformation> (
				"SELECT * FROM transformations WHERE FromOperType = @type", new Warehouse.Data.DbParam ("type", (int) cmbOperFrom.GetSelectedValue ())))
				ids [row.FromOperationId] = row.ToOperationId;
			return ids;
		}
	}
}
