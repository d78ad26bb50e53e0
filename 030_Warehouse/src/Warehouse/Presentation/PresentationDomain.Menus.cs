using System;
using Warehouse.Business.Reporting;
using Warehouse.Presentation.OS;

namespace Warehouse.Presentation
{
	public static partial class PresentationDomain
	{
		/// <summary>A dialog is about to open over the main window.</summary>
		public static event EventHandler ShowingDialog;

		public static void OnShowingDialog ()
		{
			ShowingDialog?.Invoke (null, EventArgs.Empty);
		}

		/// <summary>
		/// Runs the report of the menu item activated (the sender): the report of the same name in
		/// <see cref="ReportsTree"/>, its filters asked first.
		/// </summary>
		public static void CreateReport (object sender, object arg1 = null, object arg2 = null, object arg3 = null)
		{
			string name = (sender as MenuItemBase)?.Name ?? sender as string;
			ReportEntryNode node = name == null ? null : ReportsTree.FindNode (name);
			if (node?.Value == null || !typeof (ReportQueryBase).IsAssignableFrom (node.Value))
				return;
			CreateReport (MainForm?.Window, node.Value, node.Args as object [], (sender as MenuItemBase)?.Text ?? name);
		}
	}
}
