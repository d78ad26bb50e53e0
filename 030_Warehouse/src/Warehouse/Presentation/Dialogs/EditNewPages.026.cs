using System.Collections.Generic;
using System.Linq;
using Gtk;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Presentation.Widgets;

namespace Warehouse.Presentation.Dialogs
{
	public partial class EditNewEntity
	{
		/// <summary>
		/// Puts the fields on the first page of a notebook and the pages of the add-in path after it, lowest priority
		/// first; without such pages the editor stays as it is.
		/// </summary>
		protected Notebook AddPages<T> (string path, System.Func<T, int> priority, System.Func<T, Widget> label, IList<T> pages, IEnumerable<Widget> below = null) where T : Widget
		{
			pages.Clear ();
			foreach (T page in AddinManager.GetExtensionNodes (path).OfType<TypeExtensionNode> ().Select (NewPage<T>).Where (p => p != null).OrderBy (priority))
				pages.Add (page);
			List<Widget> widgets = below?.ToList () ?? new List<Widget> ();
			if (pages.Count == 0 && widgets.Count == 0)
				return null;
			Notebook notebook = new Notebook { Vexpand = true, MarginTop = 6, MarginStart = 6, MarginEnd = 6 };
			dlgEditNew.ContentArea.Remove (tblFields);
			Box first = new Box (Orientation.Vertical, 6);
			first.Append (tblFields);
			notebook.AppendPage (first, new Label (Translator.GetString ("General")));
			foreach (T page in pages)
				notebook.AppendPage (page, label (page));
			dlgEditNew.ContentArea.Prepend (notebook);
			return notebook;
		}

		private static T NewPage<T> (TypeExtensionNode node) where T : class
		{
			try {
				return node.CreateInstance () as T;
			} catch (System.Exception ex) {
				// A page that fails to start leaves the others working.
				ErrorHandling.LogException (ex);
				return null;
			}
		}
	}

	public partial class EditNewItem
	{
		private readonly List<EditNewItemPage> pages = new List<EditNewItemPage> ();

		/// <summary>The item's pages of the add-ins and, under the fields, their widgets.</summary>
		private void AddPages ()
		{
			Notebook notebook = AddPages (EditNewItemPage.AddinPath, p => p.Priority, p => p.PageLabel, pages);
			foreach (EditNewItemPage page in pages)
				page.LoadSettings (item);
			if (notebook == null)
				return;
			foreach (EditNewItemMainWidget widget in AddinManager.GetExtensionNodes (EditNewItemMainWidget.AddinPath).OfType<TypeExtensionNode> ()
				.Select (n => n.CreateInstance () as EditNewItemMainWidget).Where (w => w != null)) {
				widget.LoadSettings (item, notebook, pages);
				((Box) notebook.GetNthPage (0)).Append (widget);
			}
		}

		/// <summary>Each page applies its fields to the item; false when one refuses (the editor stays open).</summary>
		private bool ApplyPages ()
		{
			return pages.All (p => p.ApplySettings (item));
		}

		private void SavePages ()
		{
			foreach (EditNewItemPage page in pages)
				page.SaveSettings (item);
		}
	}

	public partial class EditNewPartner
	{
		private readonly List<EditNewPartnerPage> pages = new List<EditNewPartnerPage> ();

		private void AddPages ()
		{
			AddPages (EditNewPartnerPage.AddinPath, p => p.Priority, p => p.PageLabel, pages);
			foreach (EditNewPartnerPage page in pages)
				page.LoadSettings (partner);
		}

		/// <summary>The pages save what they keep once the partner has its id.</summary>
		private void SavePages ()
		{
			if (partner.Id > 0)
				foreach (EditNewPartnerPage page in pages)
					page.SaveSettings (partner);
		}
	}
}
