using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business;
using Warehouse.Data;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>
	/// The editor of one entity: a labelled field a row, and OK and Cancel. OK answers only when each
	/// required field holds text.
	/// </summary>
	public partial class EditNewEntity : DialogBase
	{
		private readonly string title;
		private readonly List<(Entry entry, string label)> required = new List<(Entry, string)> ();
		private int rows;

		protected Dialog dlgEditNew;
		protected Grid tblFields;
		protected Button btnOK;
		protected Button btnCancel;

		public EditNewEntity (string title)
		{
			this.title = title;
			Initialize ();
		}

		public override Dialog DialogControl => dlgEditNew;

		protected override bool SaveDialogSettings => false;

		protected override void InitializeForm ()
		{
			dlgEditNew = new Dialog { Title = title ?? string.Empty, DefaultWidth = 420 };
			tblFields = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginTop = 12, MarginStart = 12, MarginEnd = 12 };
			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginTop = 12, MarginBottom = 12, MarginEnd = 12 };
			btnCancel = new Button { Name = "btnCancel", Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgEditNew.Respond (ResponseType.Cancel);
			btnOK = new Button { Name = "btnOK", Label = Translator.GetString ("OK") };
			btnOK.Clicked += (o, e) => {
				var missing = required.FirstOrDefault (r => r.entry.Text.Trim ().Length == 0);
				if (missing.entry == null) {
					dlgEditNew.Respond (ResponseType.Ok);
					return;
				}
				MessageError.ShowDialog (string.Format (Translator.GetString ("Please enter a value for \"{0}\"."), missing.label.TrimEnd (':')), ErrorSeverity.Warning);
				missing.entry.GrabFocus ();
			};
			buttons.Append (btnCancel);
			buttons.Append (btnOK);
			dlgEditNew.ContentArea.Append (tblFields);
			dlgEditNew.ContentArea.Append (buttons);
			base.InitializeForm ();
		}

		private T AddRow<T> (string label, T widget) where T : Widget
		{
			tblFields.Attach (new Label (label) { Xalign = 0 }, 0, rows, 1, 1);
			widget.Hexpand = true;
			tblFields.Attach (widget, 1, rows++, 1, 1);
			return widget;
		}

		/// <summary>A text field; OK asks for text in a required one.</summary>
		public Entry AddEntry (string name, string label, string text, bool isRequired = false)
		{
			Entry entry = AddRow (label, new Entry { Name = name, Text = text ?? string.Empty });
			if (isRequired)
				required.Add ((entry, label));
			return entry;
		}

		/// <summary>A number field; <see cref="GetNumber"/> reads it.</summary>
		public Entry AddNumber (string name, string label, double value)
		{
			return AddEntry (name, label, Number.ToString (value));
		}

		/// <summary>The number typed (an expression, e.g. "12*1.2"), 0 when none.</summary>
		public static double GetNumber (Entry entry)
		{
			return Number.ParseExpression (entry.Text);
		}

		/// <summary>A drop-down of the choices by id, the one of that id chosen; <see cref="GetChoice"/> reads it.</summary>
		public ComboBoxText AddChoice (string name, string label, IEnumerable<KeyValuePair<long, string>> choices, long active)
		{
			ComboBoxText combo = AddRow (label, new ComboBoxText { Name = name });
			foreach (var choice in choices)
				combo.Append (choice.Key.ToString (CultureInfo.InvariantCulture), choice.Value);
			combo.ActiveId = active.ToString (CultureInfo.InvariantCulture);
			return combo;
		}

		/// <summary>The id chosen, or the fallback when none is.</summary>
		public static long GetChoice (ComboBoxText combo, long fallback)
		{
			return long.TryParse (combo.ActiveId, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id) ? id : fallback;
		}

		public CheckButton AddCheck (string name, string label, bool active)
		{
			CheckButton check = new CheckButton (label) { Name = name, Active = active };
			tblFields.Attach (check, 1, rows++, 1, 1);
			return check;
		}
	}
}
