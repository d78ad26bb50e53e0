using System;
using Gtk;
using Warehouse.Presentation.Dialogs;

namespace Warehouse.Component
{
	/// <summary>The date picker the desk's date buttons open.</summary>
	internal static class RickDatePicker
	{
		/// <summary>The date chosen in the picker over the window, starting at the value (today without one); null when closed without one.</summary>
		public static DateTime? ShowPicker (Widget parent, DateTime? value)
		{
			using (ChooseDate dialog = new ChooseDate (value ?? Warehouse.Business.BusinessDomain.Today)) {
				if (parent is Window window)
					dialog.DialogControl.TransientFor = window;
				return dialog.Run () == ResponseType.Ok ? dialog.Selection : (DateTime?) null;
			}
		}
	}
}

namespace Gtk
{
	/// <summary>The style classes the desk's forms use.</summary>
	internal static class Css
	{
		/// <summary>A hint under a field: GTK's dimmed text.</summary>
		public const string MemoStyleClass = "dim-label";
	}
}
