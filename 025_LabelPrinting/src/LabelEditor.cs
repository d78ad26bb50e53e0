using System;
using System.Collections.Generic;
using System.Globalization;
using Cairo;
using Localization;
using Warehouse.Business.Labels;
using Warehouse.Component.Printing;
using Gtk;

namespace LabelPrinting
{
	/// <summary>
	/// Paints a label design to scale. The same code serves the options-page preview (display-only)
	/// and the editor canvas (which adds selection, hit-testing and drag/resize), so what the editor
	/// shows is what the preview shows.
	/// </summary>
	public class LabelEditor : Box
	{
		/// <summary>CSS pixels per millimetre at zoom 1 (96 px/inch).</summary>
		const double PxPerMm = 3.7795275590551185;

		/// <summary>Paper-wide pasteboard grey.</summary>
		static readonly double[] Pasteboard = { 0.78, 0.79, 0.82 };

		/// <summary>Screen gap between the label and the canvas edge - room for the handles that sit on the border.</summary>
		const double Margin = 18;

		/// <summary>Width of the ruler gutters when <see cref="ShowRulers"/> is on.</summary>
		const double RulerPx = 18;

		/// <summary>Side of a selection resize handle, in screen pixels.</summary>
		const double HandlePx = 7;

		readonly CanvasArea canvas;
		readonly ScrolledWindow scroller;
		readonly IImageLoader symbols;

		LabelDefinition definition;
		IDictionary<string, string> sampleRow;

		bool showGrid;
		bool showRulers;
		bool snapToGrid;
		bool locked;

		LabelElement selected;
		bool dragging;
		double dragStartMmX;
		double dragStartMmY;
		double dragElemX;
		double dragElemY;
		/// <summary>-1 = moving the element, 0..7 = the resize handle being dragged (top-left, then clockwise).</summary>
		int resizeHandle = -1;
		(double X, double Y, double Width, double Height) dragBox;

		double zoom = 2;
		/// <summary>Screen position of the label's top-left corner; the rulers live in the area left/above of this.</summary>
		double originX = Margin;
		double originY = Margin;

		/// <summary>Raised when the selection changes so the element-properties page can track it.</summary>
		public event EventHandler SelectionChanged;

		/// <summary>Raised when the elements themselves changed (a drag/resize or a delete); the page refreshes its property fields.</summary>
		public event EventHandler ElementChanged;

		/// <summary>Raised after an arrow-key nudge.</summary>
		public event EventHandler ElementNudged;

		/// <summary>Raised once per draw with the binder/renderer warnings for that frame.</summary>
		public event EventHandler<LabelDrawnEventArgs> LabelDrawn;

		/// <param name="editable">Enables click-to-select, drag and arrow-key nudge (the editor pane only).</param>
		public LabelEditor (bool editable = false, IImageLoader imageLoader = null)
			: base (Orientation.Vertical, 0)
		{
			symbols = imageLoader ?? new LabelImageLoader ();

			canvas = new CanvasArea {
				Name = StringTable.CachedString240 (),
				Hexpand = true,
				Vexpand = true,
				Halign = Align.Fill,
				Valign = Align.Fill
			};
			canvas.DrawRequested += HandleDraw;

			scroller = new ScrolledWindow {
				Hexpand = true,
				Vexpand = true,
				Child = canvas
			};
			Append (scroller);

			if (editable) {
				var click = new GestureClick { Button = 1 };
				click.Pressed += HandlePressed;
				click.Released += HandleReleased;
				canvas.AddController (click);

				var motion = new EventControllerMotion ();
				motion.Motion += HandleMotion;
				canvas.AddController (motion);

				canvas.Focusable = true;

				var keys = new EventControllerKey ();
				keys.KeyPressed += HandleKeyPressed;
				canvas.AddController (keys);
			}
		}

		/// <summary>The element whose handles are drawn; null for none. Display canvases leave it null.</summary>
		public LabelElement Selected {
			get { return selected; }
			set {
				if (selected == value) {
					return;
				}
				selected = value;
				canvas.QueueDraw ();
				SelectionChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		/// <summary>Magnification factor. 1 = true size; never below 0.1 (10%).</summary>
		public double Zoom {
			get { return zoom; }
			set {
				zoom = value < 0.1 ? 0.1 : value;
				Size_Changed ();
			}
		}

		/// <summary>
		/// The zoom at which the whole label fits the visible viewport, rounded down to 5% steps and
		/// kept between 25% and 800%. Returns the current zoom when the label has a degenerate
		/// dimension or the viewport is not yet laid out.
		/// </summary>
		public double ComputeFitZoom () {
			double viewportW = scroller.Hadjustment?.PageSize ?? 0;
			double viewportH = scroller.Vadjustment?.PageSize ?? 0;
			if (definition == null || definition.Width <= 0 || definition.Height <= 0 || viewportW <= 0 || viewportH <= 0) {
				return zoom;
			}
			// The chrome is the margin and ruler gutter on both sides plus 4 px of slack, taking
			// in the 2 px shadow offset; e.g. with rulers on, (18 + 18) * 2 + 4 = 76 px.
			double chrome = (Margin + Gutter) * 2 + 4;
			double fitted = Math.Min ((viewportW - chrome) / (definition.Width * PxPerMm), (viewportH - chrome) / (definition.Height * PxPerMm));
			// Floor to a 1/20 step rounds down, so the fitted label never overflows; e.g. 1.234
			// becomes 1.20, then it is clamped to 0.25..8.
			return Math.Max (0.25, Math.Min (8, Math.Floor (fitted * 20) / 20));
		}

		/// <summary>Whether the label-space grid is drawn.</summary>
		public bool ShowGrid {
			get { return showGrid; }
			set {
				showGrid = value;
				canvas.QueueDraw ();
			}
		}

		/// <summary>Whether ruler gutters are drawn along the top and left edges.</summary>
		public bool ShowRulers {
			get { return showRulers; }
			set {
				showRulers = value;
				Size_Changed ();
			}
		}

		/// <summary>Gutter width for ruler mode.</summary>
		double Gutter => showRulers ? RulerPx : 0;

		public bool SnapToGrid {
			get { return snapToGrid; }
			set { snapToGrid = value; }
		}

		public bool Locked {
			get { return locked; }
			set { locked = value; }
		}

		public void SetDefinition (LabelDefinition definition, IDictionary<string, string> sampleRow = null) {
			this.definition = definition;
			this.sampleRow = sampleRow;
			// Keep the selection only while it still belongs to the shown definition - after a reload it belongs to the old one.
			if (selected != null && (definition?.Elements == null || !definition.Elements.Contains (selected))) {
				selected = null;
			}
			Size_Changed ();
		}

		public void Redraw () {
			canvas.QueueDraw ();
		}

		double Scale => PxPerMm * zoom;

		void Size_Changed () {
			if (definition == null) {
				canvas.SetSizeRequest (0, 0);
			} else {
				canvas.SetSizeRequest (
					(int) Math.Ceiling (definition.Width * Scale + (Margin + Gutter) * 2),
					(int) Math.Ceiling (definition.Height * Scale + (Margin + Gutter) * 2));
			}
			canvas.QueueDraw ();
		}

		/// <summary>Paints onto whatever Cairo surface the platform provides.</summary>
		void HandleDraw (object o, DrawRequestedEventArgs a) {
			Cairo.Context cr = a.Graphics;
			if (definition == null) {
				return;
			}

			double paperW = definition.Width * Scale;
			double paperH = definition.Height * Scale;
			double gutter = Margin + Gutter;

			// The canvas fills the viewport: resizing the window moves the label inside a larger
			// drawing area instead of extending it. Centring when there is slack keeps small labels
			// off the top-left corner.
			double areaW = Math.Max (canvas.AreaWidth, paperW + gutter * 2);
			double areaH = Math.Max (canvas.AreaHeight, paperH + gutter * 2);
			// Centring uses the larger of the viewport and the label plus gutters, so a label
			// bigger than the viewport keeps its top-left at the gutter and scrolls instead of
			// going off the negative edge.
			originX = Math.Max (gutter, Math.Floor ((areaW - paperW) / 2));
			// Floor keeps the origin on a whole pixel so the half-pixel offsets used for grid and
			// tick lines land on pixel centres.
			originY = Math.Max (gutter, Math.Floor ((areaH - paperH) / 2));

			// Pasteboard, shadow, label.
			cr.Save ();
			cr.SetSourceRGB (Pasteboard [0], Pasteboard [1], Pasteboard [2]);
			cr.Rectangle (0, 0, areaW, areaH);
			cr.Fill ();
			cr.Restore ();

			cr.Save ();
			cr.SetSourceRGBA (0, 0, 0, 0.28);
			cr.Rectangle (originX + 2, originY + 2, paperW, paperH);
			cr.Fill ();
			cr.SetSourceRGB (1, 1, 1);
			cr.Rectangle (originX, originY, paperW, paperH);
			cr.Fill ();
			cr.Restore ();

			if (showGrid) {
				Draw_Grid (cr, paperW, paperH);
			}
			if (showRulers) {
				Draw_Rulers (cr, paperW, paperH);
			}

			// Everything below is drawn in label millimetres.
			cr.Save ();
			cr.Translate (originX, originY);
			// The transform scales by zoom only, not by PxPerMm; the renderer is given PxPerMm
			// itself, so both factors must not be applied twice.
			cr.Scale (zoom, zoom);
			IReadOnlyList<LabelPrintWarning> warnings;
			using (Pango.Layout layout = Pango.CairoHelper.CreateLayout (cr)) {
				DrawingProviderCairo provider = new DrawingProviderCairo (cr, layout) {
					DrawingScaleX = 1,
					DrawingScaleY = 1
				};
				using (DrawingProviderCairo p = provider) {
					// Resolve bindings against the sample row so text, barcodes and images show real
					// data, exactly as the print will (no-op for designs without bindings).
					LabelDefinition resolved = LabelRowBinder.Resolve (definition, sampleRow);
					LabelRenderer renderer = new LabelRenderer (p, symbols, PxPerMm);
					// Warnings come from the resolved copy, so they reflect the sample row rather
					// than the raw design.
					warnings = renderer.RenderLabel (resolved, 0, 0);
				}
			}
			cr.Restore ();

			// Selection, in screen space so the handles keep a constant size at any zoom.
			if (selected != null && definition.Elements != null && definition.Elements.Contains (selected)) {
				Draw_Selection (cr, selected);
			}

			LabelDrawn?.Invoke (this, new LabelDrawnEventArgs { Warnings = warnings });
		}

		void Draw_Grid (Cairo.Context cr, double paperW, double paperH) {
			// 1 mm grid (5 mm when zoomed out); every 10 mm a darker line.
			double step = Scale >= 6 ? 1 : 5;
			cr.Save ();
			cr.Rectangle (originX, originY, paperW, paperH);
			cr.Clip ();
			cr.LineWidth = 1;
			for (int pass = 0; pass < 2; pass++) {
				bool major = pass == 1;
				cr.SetSourceRGBA (0.13, 0.42, 0.86, major ? 0.16 : 0.07);
				for (double mm = step; mm < definition.Width; mm += step) {
					// The minor pass skips multiples of 10 and the major pass draws only them; the
					// 0.001 tolerance absorbs floating-point drift from adding step repeatedly.
					if (Math.Abs (mm % 10) < 0.001 != major) {
						continue;
					}
					double x = Math.Floor (originX + mm * Scale) + 0.5;
					cr.MoveTo (x, originY);
					cr.LineTo (x, originY + paperH);
				}
				for (double mm = step; mm < definition.Height; mm += step) {
					if (Math.Abs (mm % 10) < 0.001 != major) {
						continue;
					}
					double y = Math.Floor (originY + mm * Scale) + 0.5;
					cr.MoveTo (originX, y);
					cr.LineTo (originX + paperW, y);
				}
				cr.Stroke ();
			}
			cr.Restore ();
		}

		void Draw_Rulers (Cairo.Context cr, double paperW, double paperH) {
			// The rulers sit 2 px off the label's outer edge, inside the gutter that Size_Changed
			// and ComputeFitZoom reserve.
			double top = originY - Gutter - 2;
			double left = originX - Gutter - 2;

			// Ruler backgrounds.
			cr.Save ();
			cr.SetSourceRGB (0.97, 0.97, 0.98);
			cr.Rectangle (originX, top, paperW, RulerPx);
			cr.Rectangle (left, originY, RulerPx, paperH);
			cr.Fill ();

			cr.SetSourceRGB (0.35, 0.37, 0.42);
			cr.LineWidth = 1;
			cr.SelectFontFace (StringTable.CachedString241 (), FontSlant.Normal, FontWeight.Normal);
			cr.SetFontSize (9);
			// Tick every 5 mm (every mm once a millimetre spans at least 4 pixels); a longer tick and a number every 10 mm.
			bool fine = Scale >= 4;
			for (int mm = 0; mm <= Math.Floor (definition.Width); mm++) {
				if (!fine && mm % 5 != 0) {
					continue;
				}
				double x = Math.Floor (originX + mm * Scale) + 0.5;
				double len = mm % 10 == 0 ? 9.9 : (mm % 5 == 0 ? 6.3 : 3.6);
				cr.MoveTo (x, top + RulerPx);
				cr.LineTo (x, top + RulerPx - len);
				// Stroke before moving to the text position, since MoveTo would otherwise start a
				// new subpath and ShowText would not draw the pending tick.
				if (mm % 10 == 0) {
					cr.Stroke ();
					cr.MoveTo (x + 2, top + 9);
					cr.ShowText (mm.ToString (CultureInfo.InvariantCulture));
				}
			}
			cr.Stroke ();
			for (int mm = 0; mm <= Math.Floor (definition.Height); mm++) {
				if (!fine && mm % 5 != 0) {
					continue;
				}
				double y = Math.Floor (originY + mm * Scale) + 0.5;
				double len = mm % 10 == 0 ? 9.9 : (mm % 5 == 0 ? 6.3 : 3.6);
				cr.MoveTo (left + RulerPx, y);
				cr.LineTo (left + RulerPx - len, y);
				// The vertical ruler skips the 0 label so it does not collide with the 0 on the
				// horizontal ruler at the corner.
				if (mm % 10 == 0 && mm > 0) {
					cr.Stroke ();
					cr.MoveTo (left + 1, y - 2);
					cr.ShowText (mm.ToString (CultureInfo.InvariantCulture));
				}
			}
			cr.Stroke ();
			cr.Restore ();
		}

		void Draw_Selection (Cairo.Context cr, LabelElement element) {
			(double x, double y, double w, double h) = Screen_Box (element);
			double sx = originX + x * Scale;
			double sy = originY + y * Scale;
			double sw = w * Scale;
			double sh = h * Scale;

			cr.Save ();
			cr.SetSourceRGBA (0.13, 0.42, 0.86, 1);
			cr.LineWidth = 1;
			cr.Rectangle (sx - 0.5, sy - 0.5, sw + 1, sh + 1);
			cr.Stroke ();

			foreach ((double hx, double hy) in Handles (sx, sy, sw, sh)) {
				cr.Rectangle (hx - HandlePx / 2, hy - HandlePx / 2, HandlePx, HandlePx);
				cr.SetSourceRGB (1, 1, 1);
				cr.FillPreserve ();
				cr.SetSourceRGBA (0.13, 0.42, 0.86, 1);
				cr.Stroke ();
			}
			cr.Restore ();
		}

		/// <summary>Resize handles, top-left -> clockwise, in screen coordinates; hit-testing and drawing share this so they can't drift apart.</summary>
		static IEnumerable<(double x, double y)> Handles (double x, double y, double width, double height) {
			yield return (x, y);
			yield return (x + width / 2, y);
			yield return (x + width, y);
			yield return (x, y + height / 2);
			yield return (x + width, y + height / 2);
			yield return (x, y + height);
			yield return (x + width / 2, y + height);
			yield return (x + width, y + height);
		}

		static bool Rotated_Sideways (LabelElement e) {
			// Rounding to the nearest quarter turn and folding negatives keeps the result in 0..3;
			// e.g. -90 gives -1, then (-1 + 4) % 4 = 3, which counts as sideways.
			int quarters = ((int) Math.Round (e.Rotation / 90) % 4 + 4) % 4;
			return quarters == 1 || quarters == 3;
		}

		/// <summary>The element's visible bounds; a sideways element spans its height horizontally.</summary>
		static (double X, double Y, double Width, double Height) Screen_Box (LabelElement e) {
			if (!Rotated_Sideways (e)) {
				return (e.X, e.Y, e.Width, e.Height);
			}
			double cx = e.X + e.Width / 2;
			double cy = e.Y + e.Height / 2;
			// A quarter turn swaps the extents about the same centre; e.g. a 40 x 10 box at (0,0)
			// shows as 10 x 40 at (15,-15).
			return (cx - e.Height / 2, cy - e.Width / 2, e.Height, e.Width);
		}

		/// <summary>Writes a resized screen box back to the element, splitting it across width/height when rotated sideways.</summary>
		void Set_Box (LabelElement e, double x, double y, double width, double height) {
			if (!Rotated_Sideways (e)) {
				e.X = Snap (x);
				e.Y = Snap (y);
				e.Width = Snap (width);
				e.Height = Snap (height);
				return;
			}
			double cx = x + width / 2;
			double cy = y + height / 2;
			e.Width = Snap (height);
			e.Height = Snap (width);
			// X and Y come from the snapped width and height so the centre stays put after the
			// swap.
			e.X = Snap (cx - e.Width / 2);
			e.Y = Snap (cy - e.Height / 2);
		}

		/// <summary>Topmost element under the pointer, or null.</summary>
		LabelElement Element_At (double screenX, double screenY) {
			if (definition?.Elements == null) {
				return null;
			}
			double mmX = (screenX - originX) / Scale;
			double mmY = (screenY - originY) / Scale;
			double slop = 3 / Scale;   // a few screen pixels of grab tolerance, at any zoom
			for (int i = definition.Elements.Count - 1; i >= 0; i--) {
				(double x, double y, double width, double height) = Screen_Box (definition.Elements [i]);
				if (mmX >= x - slop && mmX <= x + width + slop && mmY >= y - slop && mmY <= y + height + slop) {
					return definition.Elements [i];
				}
			}
			return null;
		}

		void Pointer_Pressed (double screenX, double screenY) {
			// Handles are only tested on a selection that still belongs to the definition, because
			// Screen_Box reads the selected element.
			int handle = selected != null && definition?.Elements != null && definition.Elements.Contains (selected)
				? Handle_At (screenX, screenY)
				: -1;
			// A handle hit keeps the current selection even when another element lies on top at
			// that point.
			LabelElement hit = handle >= 0 ? selected : Element_At (screenX, screenY);
			Selected = hit;
			// Take the keyboard focus at a click so the arrow keys reach the canvas.
			canvas.GrabFocus ();
			// Selection still changes while locked; only dragging is refused.
			if (hit == null || locked) {
				return;
			}
			dragging = true;
			resizeHandle = handle;
			dragStartMmX = (screenX - originX) / Scale;
			dragStartMmY = (screenY - originY) / Scale;
			dragElemX = hit.X;
			dragElemY = hit.Y;
			// The drag starts from positions captured here so each motion applies the total offset
			// from the press, not an increment, and snapping does not accumulate error.
			dragBox = Screen_Box (hit);
		}

		void Pointer_Moved (double screenX, double screenY) {
			if (!dragging || selected == null) {
				return;
			}
			double dx = (screenX - originX) / Scale - dragStartMmX;
			double dy = (screenY - originY) / Scale - dragStartMmY;
			if (resizeHandle < 0) {
				Moved (dx, dy);
			} else {
				Resized (resizeHandle, dx, dy);
			}
			canvas.QueueDraw ();
		}

		void Moved (double dx, double dy) {
			// Clamping is done on the visible box, so a sideways element stops with its drawn edge
			// at 0, not its stored X.
			double x = Math.Max (0, dragBox.X + dx);
			double y = Math.Max (0, dragBox.Y + dy);
			selected.X = Snap (dragElemX + (x - dragBox.X));
			selected.Y = Snap (dragElemY + (y - dragBox.Y));
		}

		void Resized (int handle, double dx, double dy) {
			bool left = handle == 0 || handle == 3 || handle == 5;
			bool right = handle == 2 || handle == 4 || handle == 7;
			bool top = handle == 0 || handle == 1 || handle == 2;
			bool bottom = handle == 5 || handle == 6 || handle == 7;
			(double X, double Y, double Width, double Height) b = dragBox;

			if (left) {
				// The left or top edge stops 1 mm before the opposite edge and at 0, so size stays
				// positive and the box stays on the label.
				double x = Math.Min (b.X + dx, b.X + b.Width - 1);   // keep at least 1 mm wide
				if (x < 0) {
					x = 0;
				}
				b.Width = b.X + b.Width - x;
				b.X = x;
			} else if (right) {
				// The right and bottom edges keep a 1 mm minimum too; the box is not limited at
				// the label's far edge.
				b.Width = Math.Max (1, b.Width + dx);
			}

			if (top) {
				double y = Math.Min (b.Y + dy, b.Y + b.Height - 1);
				if (y < 0) {
					y = 0;
				}
				b.Height = b.Y + b.Height - y;
				b.Y = y;
			} else if (bottom) {
				b.Height = Math.Max (1, b.Height + dy);
			}

			Set_Box (selected, b.X, b.Y, b.Width, b.Height);
		}

		double Snap (double mm) {
			// With snap on, values round to whole millimetres; e.g. 12.46 becomes 12, otherwise
			// 12.5.
			return snapToGrid ? Math.Round (mm) : Math.Round (mm * 10) / 10;   // else round to 0.1 mm
		}

		/// <summary>Arrow = 0.5 mm, shift+arrow = 5 mm (a grid step); Delete removes the selection.</summary>
		bool Key_Pressed (Gdk.Key key, Gdk.ModifierType modifiers) {
			if (locked || selected == null || definition?.Elements == null || !definition.Elements.Contains (selected)) {
				return false;
			}
			double step = (modifiers & Gdk.ModifierType.ShiftMask) != 0 ? 5 : 0.5;
			double dx = 0;
			double dy = 0;
			switch (key) {
			case Gdk.Key.Left:
			case Gdk.Key.KP_Left:
				dx = -step;
				break;
			case Gdk.Key.Right:
			case Gdk.Key.KP_Right:
				dx = step;
				break;
			case Gdk.Key.Up:
			case Gdk.Key.KP_Up:
				dy = -step;
				break;
			case Gdk.Key.Down:
			case Gdk.Key.KP_Down:
				dy = step;
				break;
			case Gdk.Key.Delete:
			case Gdk.Key.KP_Delete:
			case Gdk.Key.BackSpace:
				// Delete and BackSpace remove the element from the shown definition itself; the
				// event tells the page to refresh.
				definition.Elements.Remove (selected);
				Selected = null;
				canvas.QueueDraw ();
				ElementChanged?.Invoke (this, EventArgs.Empty);
				return true;
			default:
				return false;
			}
			(double x, double y, _, _) = Screen_Box (selected);
			double nx = Math.Max (0, x + dx);
			double ny = Math.Max (0, y + dy);
			selected.X = Snap (selected.X + (nx - x));
			selected.Y = Snap (selected.Y + (ny - y));
			canvas.QueueDraw ();
			ElementNudged?.Invoke (this, EventArgs.Empty);
			return true;
		}

		/// <summary>-1 when the point is not on a handle.</summary>
		int Handle_At (double screenX, double screenY) {
			(double x, double y, double width, double height) = Screen_Box (selected);
			double sx = originX + x * Scale;
			double sy = originY + y * Scale;
			double sw = width * Scale;
			double sh = height * Scale;
			// The grab area is a full handle side on each side of the centre, twice the drawn
			// handle, so small handles stay easy to hit.
			double slop = HandlePx;
			int i = 0;
			foreach ((double hx, double hy) in Handles (sx, sy, sw, sh)) {
				if (Math.Abs (screenX - hx) <= slop && Math.Abs (screenY - hy) <= slop) {
					return i;
				}
				i++;
			}
			return -1;
		}

		void Interaction_Ended () {
			if (!dragging) {
				return;
			}
			dragging = false;
			resizeHandle = -1;
			ElementChanged?.Invoke (this, EventArgs.Empty);
		}

		void HandlePressed (object o, PressedArgs args) {
			Pointer_Pressed (args.X, args.Y);
		}

		void HandleReleased (object o, ReleasedArgs args) {
			Interaction_Ended ();
		}

		void HandleMotion (object o, MotionArgs args) {
			Pointer_Moved (args.X, args.Y);
		}

		void HandleKeyPressed (object o, KeyPressedArgs args) {
			// Setting RetVal only for handled keys lets other keys, like Tab, keep their normal
			// behaviour.
			if (Key_Pressed ((Gdk.Key) (int) args.Keyval, args.State)) {
				args.RetVal = true;
			}
		}

		/// <summary>Thin subclass so the Cairo handler can be hooked up without overriding GTK virtuals.</summary>
		sealed class CanvasArea : Gtk.DrawingArea
		{
			/// <summary>Viewport width, cached in the resize callback.</summary>
			public int AreaWidth { get; private set; }
			public int AreaHeight { get; private set; }

			protected override void OnResize (int width, int height) {
				AreaWidth = width;
				AreaHeight = height;
				base.OnResize (width, height);
				QueueDraw ();
			}

			public event EventHandler<DrawRequestedEventArgs> DrawRequested;

			protected override void OnSnapshot (Gtk.Snapshot s) {
				base.OnSnapshot (s);
			}

			/// <summary>
			/// Returning true marks the paint as handled once the handler has drawn.
			/// </summary>
			protected override bool OnDrawn (Cairo.Context cr) {
				DrawRequested?.Invoke (this, new DrawRequestedEventArgs { Graphics = cr });
				return true;
			}
		}
	}
}
