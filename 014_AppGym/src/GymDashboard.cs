/*
 * Prints equipment labels on A4 through the GTK print dialog, ten to a page in a two-by-five grid.
 * Each label has a grey border, the QR code of the machine's public page, and its bold name and
 * zone to the right. Any error is shown in an error dialog instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Resv;
using Warehouse.Component;
using Warehouse.Presentation.Dialogs;

namespace App.Gym
{
	/// <summary>The equipment's labels: each machine's name and zone beside the QR code of its public page.</summary>
	public static class GymDashboard
	{
		/// <summary>Prints a label per machine (two across, five down an A4 page) through the print dialog.</summary>
		public static void DoPrintLabels (IList<GymEquipmentItem> items)
		{
			// A null or empty list opens no print dialog.
			if (items == null || items.Count == 0)
				return;
			try {
				using (LabelPrint print = new LabelPrint (items))
					print.Run (PrintOperationAction.PrintDialog, ComponentHelper.TopWindow);
			} catch (Exception error) {
				MessageError.ShowDialog (error.Message, ErrorSeverity.Error, error);
			}
		}

		private class LabelPrint : PrintOperation
		{
			private const int Across = 2;
			private const int Down = 5;
			private const double Margin = 30;
			private readonly IList<GymEquipmentItem> items;

			public LabelPrint (IList<GymEquipmentItem> items)
			{
				this.items = items;
				Unit = Unit.Points;
				DefaultPageSetup = new PageSetup { PaperSize = new PaperSize ("iso_a4"), Orientation = PageOrientation.Portrait };
			}

			protected override void OnBeginPrint (PrintContext context)
			{
				// This is a ceiling division, so 11 items at 10 per page give (11 + 9) / 10 = 2
				// pages.
				NPages = (items.Count + Across * Down - 1) / (Across * Down);
			}

			protected override void OnDrawPage (PrintContext context, int pageNr)
			{
				double width = (context.Width - 2 * Margin) / Across;
				double height = (context.Height - 2 * Margin) / Down;
				// The QR code takes the smaller of the cell height less 16 and half the cell
				// width, so it stays square inside the cell.
				double qr = Math.Min (height - 16, width / 2);
				using Cairo.Context cr = context.CairoContext;
				for (int i = 0; i < Across * Down; i++) {
					// The page number selects a block of ten items. On page 1, slot 0 is item 10.
					int index = pageNr * Across * Down + i;
					if (index >= items.Count)
						break;
					GymEquipmentItem item = items [index];
					// Slots fill each row from left to right. Slot 3 is column 1, row 1.
					double x = Margin + i % Across * width;
					double y = Margin + i / Across * height;
					cr.SetSourceRGB (0.6, 0.6, 0.6);
					cr.LineWidth = 0.5;
					cr.Rectangle (x + 2, y + 2, width - 4, height - 4);
					cr.Stroke ();
					ExerciseImages.DrawQr (cr, BookingDialogs.GetEquipmentPublicUrl (item), x + 8, y + 8, qr);
					using Pango.Layout layout = context.CreatePangoLayout ();
					layout.FontDescription = Pango.FontDescription.FromString ("Sans 10");
					// The text wraps in the width left of the cell after the QR code and padding,
					// converted to Pango units.
					layout.Width = (int) ((width - qr - 24) * Pango.Scale.PangoScale);
					layout.Wrap = Pango.WrapMode.WordChar;
					// Name and zone are escaped so that markup characters print as text, and a
					// null zone prints nothing.
					layout.SetMarkup ("<b>" + GLib.Markup.EscapeText (item.Name) + "</b>\n" + GLib.Markup.EscapeText (item.Zone ?? string.Empty));
					cr.SetSourceRGB (0, 0, 0);
					cr.MoveTo (x + qr + 16, y + 10);
					Pango.CairoHelper.ShowLayout (cr, layout);
				}
			}
		}
	}
}
