/*
 * Builds a dialog of three spin buttons for red, green and blue, each from 0 to 255 in steps of 1,
 * with Cancel and OK buttons that answer the dialog with their response. CairoColor reads the spin
 * buttons at the moment it is asked, so it has values only after InitializeForm has created them.
 */
using Gtk;
using Warehouse.Business;

namespace Warehouse.Presentation.Dialogs
{
	/// <summary>Picks a colour (026's item page fills a picture with it): its red, green and blue, 0 to 255.</summary>
	public class ChooseColor : DialogBase
	{
		private Dialog dlgChooseColor;
		private SpinButton spbRed;
		private SpinButton spbGreen;
		private SpinButton spbBlue;

		public ChooseColor ()
		{
			Initialize ();
		}

		public override Dialog DialogControl => dlgChooseColor;

		/// <summary>The colour picked, opaque.</summary>
		public Cairo.Color CairoColor => new Cairo.Color (spbRed.Value / 255, spbGreen.Value / 255, spbBlue.Value / 255, 1);

		protected override void InitializeForm ()
		{
			dlgChooseColor = new Dialog { Title = Translator.GetString ("Choose a colour") };
			Grid grid = new Grid { RowSpacing = 6, ColumnSpacing = 8, MarginTop = 12, MarginStart = 12, MarginEnd = 12 };
			spbRed = AddRow (grid, 0, Translator.GetString ("Red:"));
			spbGreen = AddRow (grid, 1, Translator.GetString ("Green:"));
			spbBlue = AddRow (grid, 2, Translator.GetString ("Blue:"));
			Box buttons = new Box (Orientation.Horizontal, 6) { Halign = Align.End, MarginTop = 12, MarginBottom = 12, MarginEnd = 12 };
			Button btnCancel = new Button { Label = Translator.GetString ("Cancel") };
			btnCancel.Clicked += (o, e) => dlgChooseColor.Respond (ResponseType.Cancel);
			Button btnOK = new Button { Label = Translator.GetString ("OK") };
			btnOK.Clicked += (o, e) => dlgChooseColor.Respond (ResponseType.Ok);
			buttons.Append (btnCancel);
			buttons.Append (btnOK);
			dlgChooseColor.ContentArea.Append (grid);
			dlgChooseColor.ContentArea.Append (buttons);
			base.InitializeForm ();
		}

		private static SpinButton AddRow (Grid grid, int row, string label)
		{
			SpinButton spin = new SpinButton (0, 255, 1);
			grid.Attach (new Label (label) { Xalign = 0 }, 0, row, 1, 1);
			grid.Attach (spin, 1, row, 1, 1);
			return spin;
		}
	}
}
