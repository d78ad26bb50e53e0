using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Entities;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// Picks item groups (026's automatic transfer rules): a check button for each group, those given to
	/// <see cref="Refill"/> checked; OK leaves the checked ones in <see cref="Selections"/>.
	/// </summary>
	public class ItemsGroupsSelectorDialog : DialogBase
	{
		private readonly Window parent;
		private Dialog dlgItemsGroupsSelector;
		private Box boxGroups;
		private readonly List<(long id, CheckButton check)> checks = new List<(long, CheckButton)> ();

		public ItemsGroupsSelectorDialog (Window parent)
		{
			this.parent = parent;
			Initialize ();
		}

		public override Dialog DialogControl => dlgItemsGroupsSelector;

		public List<long> Selections { get; private set; } = new List<long> ();

		protected override void InitializeForm ()
		{
			dlgItemsGroupsSelector = new Dialog { Title = Translator.GetString ("Item groups"), TransientFor = parent, DefaultWidth = 320, DefaultHeight = 360 };
			boxGroups = new Box (Orientation.Vertical, 2);
			Box content = new Box (Orientation.Vertical, 8) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			content.Append (new ScrolledWindow { Child = boxGroups, Vexpand = true });
			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End };
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgItemsGroupsSelector.Respond (ResponseType.Cancel);
			Button btnOK = new Button { Label = Translator.GetString ("OK") };
			btnOK.Clicked += (o, e) => {
				Selections = checks.Where (c => c.check.Active).Select (c => c.id).ToList ();
				dlgItemsGroupsSelector.Respond (ResponseType.Ok);
			};
			buttons.Append (btnCancel);
			buttons.Append (btnOK);
			content.Append (buttons);
			dlgItemsGroupsSelector.ContentArea.Append (content);
			base.InitializeForm ();
		}

		/// <summary>Lists every group, the given ones checked.</summary>
		public void Refill (IEnumerable<long> selected)
		{
			HashSet<long> chosen = new HashSet<long> (selected ?? Enumerable.Empty<long> ());
			foreach ((long _, CheckButton check) in checks)
				boxGroups.Remove (check);
			checks.Clear ();
			foreach (ItemsGroup group in ItemsGroup.GetAllFlat ()) {
				CheckButton check = new CheckButton (group.Name) { Active = chosen.Contains (group.Id) };
				checks.Add ((group.Id, check));
				boxGroups.Append (check);
			}
			Selections = chosen.ToList ();
		}
	}
}

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>The item group picker under the name production setup gives it: <see cref="Load"/> the groups checked, <see cref="Save"/> those checked on OK.</summary>
	public class StringListSelectionBox : ItemsGroupsSelectorDialog
	{
		public StringListSelectionBox (Window parent) : base (parent)
		{
		}

		public void Load (IEnumerable<long> groups)
		{
			Refill (groups);
		}

		public List<long> Save ()
		{
			return Selections;
		}
	}
}
