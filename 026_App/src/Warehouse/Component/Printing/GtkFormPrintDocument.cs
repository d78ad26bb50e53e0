using Gtk;
using Warehouse.Component.Documenting;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Component.Printing
{
	/// <summary>
	/// A printed form as a GTK print job (026's document exporter runs it with the Export action, to a PDF): the
	/// page shows the text the print preview renders of what the form was filled from, inside the margins.
	/// </summary>
	public class GtkFormPrintDocument : PrintOperation
	{
		private readonly Form form;
		private double top, left;

		public GtkFormPrintDocument (Form form)
		{
			this.form = form;
			DefaultPageSetup = new PageSetup ();
			NPages = 1;
		}

		/// <summary>The margins of the page, in the unit (as points, millimetres or inches).</summary>
		public void SetDefaultMargins (double top, double bottom, double left, double right, Unit unit)
		{
			double factor = unit == Unit.Mm ? 72 / 25.4 : unit == Unit.Inch ? 72 : 1;
			this.top = top * factor;
			this.left = left * factor;
		}

		/// <summary>The printer the job goes to; null leaves the settings' choice.</summary>
		public void SetPrinterSettings (string printer)
		{
			if (string.IsNullOrWhiteSpace (printer))
				return;
			PrintSettings settings = PrintSettings ?? new PrintSettings ();
			settings.Printer = printer;
			PrintSettings = settings;
		}

		protected override void OnDrawPage (PrintContext context, int pageNr)
		{
			using Cairo.Context cr = context.CairoContext;
			Pango.Layout layout = context.CreatePangoLayout ();
			layout.SetText (form?.SourceObject == null ? string.Empty : PrintPreview.Render (form.SourceObject));
			cr.MoveTo (left, top);
			Pango.CairoHelper.ShowLayout (cr, layout);
		}
	}
}
