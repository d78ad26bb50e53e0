using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Data;

namespace Warehouse.Business.Operations
{
	/// <summary>
	/// A recipe of production (026's item page and global production): the ingredients taken and the products made,
	/// each an item and its quantity; kept with the program's other entity files.
	/// </summary>
	public class ComplexRecipe : XmlEntityBase<ComplexRecipe>
	{
		public string Name { get; set; } = string.Empty;

		public List<ComplexRecipeDetail> Ingredients { get; set; } = new List<ComplexRecipeDetail> ();

		public List<ComplexRecipeDetail> DetailsProd { get; set; } = new List<ComplexRecipeDetail> ();

		public void Commit ()
		{
			CommitChanges ();
		}

		public static ComplexRecipe [] GetAll ()
		{
			return new ComplexRecipe ().GetEntities ();
		}
	}

	/// <summary>An item of a recipe and its quantity.</summary>
	public class ComplexRecipeDetail
	{
		public long ItemId { get; set; }

		public double Quantity { get; set; }
	}

	/// <summary>
	/// A production by recipes (global production): its ingredient lines (sign -1) leave the location's stock, its
	/// product lines (sign +1) enter it.
	/// </summary>
	public class ComplexProduction : Operation<ComplexProductionDetail>
	{
		public ComplexProduction ()
		{
			operationType = OperationType.ComplexProducing;
		}
	}

	public class ComplexProductionDetail : PriceInOperationDetail
	{
	}
}

namespace Warehouse.Business
{
	/// <summary>What a message's caller keeps for its answer (026's item page passes it on unread).</summary>
	public class StateHolder
	{
	}
}
