namespace Gsk {

	using System;

	/// <summary>
	/// A GskRenderReplay (GTK 4.22), handed to the replay filters while it rebuilds a node tree.
	/// </summary>
	public class RenderReplay : GLib.Opaque {

		public RenderReplay(IntPtr raw) : base(raw) {}
	}
}
