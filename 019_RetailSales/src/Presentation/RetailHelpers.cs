using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Component;

namespace Retail.Sales
{
	/// <summary>GTK 3's vertical box.</summary>
	public class VBox : Box
	{
		public VBox () : base (Orientation.Vertical, 0)
		{
		}
	}

	/// <summary>GTK 3's horizontal box.</summary>
	public class HBox : Box
	{
		public HBox () : base (Orientation.Horizontal, 0)
		{
		}
	}

	/// <summary>The names of the documents the page prints (as the printing settings know them).</summary>
	public static class Strings
	{
		public const string PrintSaleReceipt = "PrintSaleReceipt";
	}

	/// <summary>The GTK 3 era and touch calls the page makes on its widgets and texts.</summary>
	public static class RetailWidgetExtensions
	{
		public static void Clear (this TextBuffer buffer)
		{
			buffer.Text = string.Empty;
		}

		/// <summary>The text view framed as a field of the touch theme.</summary>
		public static Widget Field (this TextView view)
		{
			return AxisLayout.Field (view);
		}

		/// <summary>The text as markup of that size.</summary>
		public static string SetStyle (this string text, PangoStyle.TextSize size)
		{
			return new PangoStyle { Text = text, Size = size };
		}

		/// <summary>The button's label in the colour.</summary>
		public static void SetInk (this AxisToggleButton button, Cairo.Color ink)
		{
			AxisSurfaces.SetInk (button.GtkLabel, ink);
		}
	}
}

namespace Warehouse.Business.Entities
{
	/// <summary>The date filters the document choosers keep, under the name 019's chooser calls (the reports' store of them).</summary>
	public static class DocumentQueryState
	{
		public static void SetByClass (string key, Warehouse.Data.DataQuery query)
		{
			Warehouse.Presentation.Reporting.DocumentQueryState.SetByClass (key, query);
		}
	}
}
