using System.Collections.Generic;
using Gtk;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Widgets
{
	/// <summary>
	/// A page the item editor shows beside its fields ("/Warehouse/Presentation/EditNewItemPage", 026's image page),
	/// lowest priority first: it reads the item, applies its fields to it before the item is saved (false keeps the
	/// editor open) and saves what it keeps itself once the item has its id.
	/// </summary>
	public abstract class EditNewItemPage : Box
	{
		public const string AddinPath = "/Warehouse/Presentation/EditNewItemPage";

		protected EditNewItemPage () : base (Orientation.Vertical, 0)
		{
		}

		public abstract Widget PageLabel { get; }

		public abstract int Priority { get; }

		public abstract void LoadSettings (Item item);

		public virtual bool ApplySettings (Item item) => true;

		public virtual bool SaveSettings (Item item) => true;
	}

	/// <summary>A widget under the item editor's fields ("/Warehouse/Presentation/EditNewItemMainWidget"), given the editor's pages.</summary>
	public abstract class EditNewItemMainWidget : Box
	{
		public const string AddinPath = "/Warehouse/Presentation/EditNewItemMainWidget";

		protected EditNewItemMainWidget () : base (Orientation.Vertical, 0)
		{
		}

		public abstract void LoadSettings (Item item, Notebook nbkMain, List<EditNewItemPage> pages);
	}

	/// <summary>A page the partner editor shows beside its fields ("/Warehouse/Presentation/EditNewPartnerPage"); it saves once the partner has its id (false keeps the editor open).</summary>
	public abstract class EditNewPartnerPage : Box
	{
		public const string AddinPath = "/Warehouse/Presentation/EditNewPartnerPage";

		protected EditNewPartnerPage () : base (Orientation.Vertical, 0)
		{
		}

		public abstract Widget PageLabel { get; }

		public abstract int Priority { get; }

		public abstract void LoadSettings (Partner partner);

		public virtual bool SaveSettings (Partner partner) => true;
	}
}
