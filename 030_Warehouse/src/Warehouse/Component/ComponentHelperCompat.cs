using System.Linq;
using Gtk;

namespace Warehouse.Component
{
	/// <summary>Further forms of <see cref="ComponentHelper"/>'s button texts that parts call.</summary>
	public static class ComponentHelperCompat
	{
		/// <summary>The button's label; with useMarkup the text is Pango markup.</summary>
		public static void SetChildLabelText (this Button button, string text, bool useMarkup)
		{
			button.SetChildLabelText (text);
			if (useMarkup && button.Child is Box box)
				foreach (Label label in box.Children.OfType<Label> ())
					label.UseMarkup = true;
		}

		/// <summary>The check button's label.</summary>
		public static void SetChildLabelText (this CheckButton button, string text)
		{
			button.Label = text;
		}
	}
}
