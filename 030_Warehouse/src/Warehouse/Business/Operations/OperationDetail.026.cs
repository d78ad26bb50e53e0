using System;
using Warehouse.Business.Entities;

namespace Warehouse.Business.Operations
{
	/// <summary>An item about to be put on a document's line; a handler may refuse it.</summary>
	public class BeforeItemEvaluateArgs : EventArgs
	{
		public BeforeItemEvaluateArgs (Item item)
		{
			Item = item;
		}

		public Item Item { get; }

		public bool Cancelled { get; set; }
	}

	public abstract partial class OperationDetail
	{
		/// <summary>Raised (with the line as sender) before an item is put on a line (026's guard of non-inventory items).</summary>
		public static event EventHandler<BeforeItemEvaluateArgs> BeforeItemEvaluate;

		/// <summary>False when a handler refused the item for the line.</summary>
		protected bool OnBeforeItemEvaluate (Item item)
		{
			BeforeItemEvaluateArgs args = new BeforeItemEvaluateArgs (item);
			BeforeItemEvaluate?.Invoke (this, args);
			return !args.Cancelled;
		}
	}
}
