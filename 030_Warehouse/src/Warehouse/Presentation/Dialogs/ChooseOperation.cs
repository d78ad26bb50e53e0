using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Operations;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>A dialog to choose from a list, with a box where add-ins put more buttons.</summary>
	public abstract class Choose : DialogBase
	{
		protected Dialog dlg;
		protected ListBox list;

		public override Dialog DialogControl => dlg;

		/// <summary>The buttons beside OK and Cancel; add-ins add their own.</summary>
		public Box AdditionalButtons { get; private set; }

		protected abstract string Title { get; }

		protected override void InitializeForm ()
		{
			dlg = new Dialog { Modal = true, TransientFor = PresentationDomain.MainForm?.Window, Title = Title, DefaultWidth = 640, DefaultHeight = 480 };
			Box box = new Box (Orientation.Vertical, 8) { MarginTop = 12, MarginBottom = 12, MarginStart = 12, MarginEnd = 12 };
			list = new ListBox { SelectionMode = SelectionMode.Single };
			box.Append (new ScrolledWindow { Child = list, Vexpand = true, HasFrame = true });
			Box buttons = new Box (Orientation.Horizontal, 6);
			AdditionalButtons = new Box (Orientation.Horizontal, 6) { Hexpand = true };
			buttons.Append (AdditionalButtons);
			Button ok = new Button { Label = Translator.GetString ("OK"), WidthRequest = 100 };
			ok.Clicked += (o, e) => dlg.Respond (ResponseType.Ok);
			buttons.Append (ok);
			Button cancel = new Button { Label = Translator.GetString ("Cancel"), WidthRequest = 100 };
			cancel.Clicked += (o, e) => dlg.Respond (ResponseType.Cancel);
			buttons.Append (cancel);
			box.Append (buttons);
			dlg.ContentArea.Append (box);
			base.InitializeForm ();
		}
	}

	/// <summary>Chooses a document of a type, newest first; opening one is announced to the add-ins.</summary>
	public abstract class ChooseOperation : Choose
	{
		/// <summary>A document chooser opened (the sender); add-ins add their buttons.</summary>
		public static event EventHandler ChooseOperationOpened;

		private readonly List<Operation> operations = new List<Operation> ();

		protected ChooseOperation ()
		{
			Initialize ();
			foreach (Operation operation in LoadOperations ()) {
				operations.Add (operation);
				list.Append (new Label (string.Format ("{0}   {1}   {2}", operation.FormattedOperationNumber,
					BusinessDomain.GetFormattedDate (operation.Date), operation.PartnerName)) { Xalign = 0, MarginStart = 6 });
			}
			ChooseOperationOpened?.Invoke (this, EventArgs.Empty);
		}

		protected abstract IEnumerable<Operation> LoadOperations ();

		public Operation SelectedItem
		{
			get {
				int index = list.SelectedRow?.Index ?? -1;
				return index >= 0 && index < operations.Count ? operations [index] : null;
			}
		}
	}

	public class ChooseSale : ChooseOperation
	{
		protected override string Title => Translator.GetString ("Sales");

		protected override IEnumerable<Operation> LoadOperations ()
		{
			var all = BusinessDomain.DataAccessProvider.GetAllOperations<Sale> (null);
			for (int i = all.Count - 1; i >= 0; i--)
				yield return all [i];
		}
	}

	public class ChooseTransfer : ChooseOperation
	{
		protected override string Title => Translator.GetString ("Transfers");

		protected override IEnumerable<Operation> LoadOperations ()
		{
			var all = BusinessDomain.DataAccessProvider.GetAllOperations<Transfer> (null);
			for (int i = all.Count - 1; i >= 0; i--)
				yield return all [i];
		}
	}
}
