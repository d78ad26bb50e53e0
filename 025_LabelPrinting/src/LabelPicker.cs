/*
 * Shows a modal OK/Cancel dialog listing every non-deleted label template with its name and size,
 * flags those whose source is unavailable, and reports the row the user picked through SelectedId.
 */
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Business.Labels;
using Warehouse.Presentation.Dialogs;

namespace LabelPrinting;

/// <summary>
/// "New from template": modal picker listing every saved label template.
/// Resolve the chosen id with <see cref="SelectedId"/>.
/// </summary>
public class LabelPicker : Message
{
	private readonly TreeView tree;
	private readonly ListStore store;

	public LabelPicker()
		: base(Translator.GetString(StringTable.CachedString0(), null), StringTable.CachedString1(), Translator.GetString(StringTable.CachedString2(), null), StringTable.CachedString1())
	{
		// Column 0 holds the display text and column 1 the template id, which SelectedId reads
		// back.
		store = new ListStore(typeof(string), typeof(long));
		foreach (LabelTemplate template in LabelTemplate.GetAll(includeDeleted: false))
		{
			string desc = string.Format(StringTable.CachedString3(), template.Name, template.Width, template.Height);
			// A template whose source is unavailable stays in the list, with the source title
			// appended after a StringTable separator.
			if (!LabelSources.IsAvailable(template.Source))
			{
				desc = desc + StringTable.CachedString4() + LabelSources.GetTitle(template.Source);
			}

			store.AppendValues(desc, template.Id);
		}

		tree = new TreeView(store) { HeadersVisible = false, SearchColumn = 0 };
		var col = new TreeViewColumn { Expand = true };
		var cell = new CellRendererText();
		col.PackStart(cell, true);
		// The attribute named by StringTable.CachedString5() binds the renderer to column 0, the
		// description.
		col.AddAttribute(cell, StringTable.CachedString5(), 0);
		tree.AppendColumn(col);
		// Preselecting the first row lets SelectedId return an id without a click whenever at
		// least one template exists.
		if (store.GetIterFirst(out TreeIter first))
		{
			tree.Selection.SelectIter(first);
		}

		var scroller = new ScrolledWindow
		{
			HscrollbarPolicy = PolicyType.Automatic,
			VscrollbarPolicy = PolicyType.Automatic,
			Child = tree,
		};

		scroller.SetSizeRequest(360, 280);
		scroller.Show();
		BoxPacking.PackStartClassic(vboContents, scroller, true, true, 5);
		Buttons = MessageButtons.OkCancel;
	}

	public long SelectedId
	{
		get
		{
			if (tree.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
			{
				return (long)model.GetValue(iter, 1);
			}

			// With nothing selected, which includes an empty template list, the result is -1.
			return -1;
		}
	}
}
