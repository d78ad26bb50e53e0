using System;
using System.Collections.Generic;
using Warehouse.Business.Labels;

namespace LabelPrinting
{
	/// <summary>Paint request carrying the Cairo context to draw into (the platform decides which surface it is).</summary>
	public class DrawRequestedEventArgs : System.EventArgs
	{
		/// <summary>
		/// The context is only valid for the duration of the draw call.
		/// </summary>
		public Cairo.Context Graphics { get; set; }
	}

	/// <summary>Fires once per draw with the binder/renderer warnings produced for the current frame.</summary>
	public class LabelDrawnEventArgs : EventArgs
	{
		/// <summary>
		/// Warnings of a single frame; a new list arrives with each redraw.
		/// </summary>
		public IReadOnlyList<LabelPrintWarning> Warnings { get; set; }
	}
}
