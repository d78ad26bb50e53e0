/*
 * Builds an on-screen keyboard as a vertical box of key rows whose buttons edit a target Entry or
 * TextView directly, moving its caret and raising Edited or Accepted. The constructor colours the
 * keys through one CSS provider built from the current palette and a scale factor. A shared shift
 * flag uppercases both the letter labels and the typed letter until one letter is typed. Attach
 * wraps a keyboard in a lazily created popover on the target. It keeps the popover, the watched
 * window and an outside-press gesture in captured locals that Show sets up and Close tears down.
 */
using Gdk;
using Cairo;
using Gtk;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Warehouse.Business;

namespace Warehouse.AxisWidgets
{
    // Soft keyboard painted in code (no image resources), with a compact layout
    // that includes the ñ key. It can sit inline or float over a page and type
    // into an entry or text view (Attach).
    public class AxisKeyboard : Box
    {
        // Global switch; when off, Attach adds no keyboard icon and the keyboard
        // does not pop up.
        public static bool Enabled { get; set; } = true;

        /// <summary>
        /// Each string is one row and each character one key. The constructor finds the last row by
        /// its exact text to put shift and backspace around it, so editing that row means editing
        /// those checks too.
        /// </summary>
        private static readonly string[] Rows =
        {
            "1234567890",
            "qwertyuiop",
            "asdfghjklñ",
            "zxcvbnm"
        };

        // Icon for the entries' keyboard toggle, drawn in code.
        private static Texture iconTexture;
        /// <summary>
        /// Rendered on first read and reused by every later Attach.
        /// </summary>
        public static Texture IconTexture => iconTexture ??= RenderIcon();

        private static Texture RenderIcon()
        {
            const int size = 32;
            // A small keyboard outline with two rows of keys and a space bar.
            const int s = size;
            using var surface = new ImageSurface(Format.Argb32, s, s);
            using var cr = new Context(surface);
            cr.SetSourceRGBA(0.23, 0.29, 0.37, 1);
            // At size 32 the outline starts at (2,8) and is 28 by 17 with 3-pixel corners, drawn
            // as four quarter arcs clockwise from the top right.
            double x = 2, y = 8, w = s - 4, h = s - 15, r = 3;
            cr.NewSubPath();
            cr.Arc(x + w - r, y + r, r, -Math.PI / 2, 0);
            cr.Arc(x + w - r, y + h - r, r, 0, Math.PI / 2);
            cr.Arc(x + r, y + h - r, r, Math.PI / 2, Math.PI);
            cr.Arc(x + r, y + r, r, Math.PI, 3 * Math.PI / 2);
            cr.ClosePath();
            cr.LineWidth = 2.2;
            cr.Stroke();
            for (int row = 0; row < 2; row++)
            {
                for (int col = 0; col < 5; col++)
                {
                    // Two rows of five 2.4-pixel squares with columns 4.4 apart, so the first
                    // column starts at x 6 and the last at 23.6.
                    cr.Rectangle(x + 4 + col * 4.4, y + 3.5 + row * 4, 2.4, 2.4);
                }
            }
            // The space bar runs from x 10 to 22, below the two key rows.
            cr.Rectangle(x + 8, y + 11.5, 12, 2.4);
            cr.Fill();
            // Flush writes pending drawing into the pixel buffer before it is copied out.
            surface.Flush();

            // Stride can exceed width times 4, so the copy takes whole stride rows and the same
            // stride goes to the texture. Cairo's premultiplied Argb32 is laid out as B,G,R,A
            // bytes on little-endian machines, matching the chosen memory format.
            byte[] data = new byte[surface.Stride * size];
            Marshal.Copy(surface.DataPtr, data, 0, data.Length);
            return new Gdk.MemoryTexture(size, size, MemoryFormat.B8g8r8a8Premultiplied,
                new GLib.Bytes(data), (ulong)surface.Stride);
        }

        /// <summary>
        /// Holds only letter keys, so shift relabels letters and leaves digits and punctuation
        /// alone.
        /// </summary>
        private readonly List<Button> letterKeys = new List<Button>();
        private readonly Widget target;
        private readonly CssProvider css;
        private readonly Cairo.Color ink;
        /// <summary>
        /// One-shot shift: the shift key flips it, and Insert flips it back after a single letter.
        /// </summary>
        private bool shift;

        /// <summary>
        /// Wraps an existing native handle without building any keys or setting a target.
        /// </summary>
        protected AxisKeyboard(nint raw) : base(raw)
        {
        }

        public AxisKeyboard(Widget target, double scale = 1, bool onTicket = false, bool showEnter = false) : base(Orientation.Vertical, Px(6, scale))
        {
            this.target = target;
            AddCssClass("axis-keyboard");

            // Falls back to the light palette when the default theme is not an AxisThemeAxisWeb.
            AxisWebPalette p = AxisTheme.DefaultTheme is AxisThemeAxisWeb ax ? ax.Palette : AxisWebPalette.Light;
            Cairo.Color basecolor = onTicket ? p.TicketKey : p.Tile;
            // Ticket keys are mixed with white at 0.12 for hover, other keys with the ink colour
            // at 0.08.
            Cairo.Color hovercolor = onTicket ? AxisWebPalette.Mix(p.TicketKey, new Cairo.Color(1, 1, 1), 0.12) : AxisWebPalette.Mix(p.Tile, p.Ink, 0.08);
            ink = onTicket ? p.TicketInk : p.Ink;
            css = new CssProvider();
            // Colours and font sizes are baked in at construction, so a later theme change does
            // not restyle an existing keyboard.
            css.LoadFromData(
                "button.axis-key { padding: 0; border: none; border-radius: 8px; box-shadow: none; background-image: none; background-color: "
                + Hex(basecolor) + "; color: " + Hex(ink) + "; font-size: " + Px(20, scale) + "px; font-weight: 600; }\n" +
                "button.axis-key:hover { background-color: " + Hex(hovercolor) + "; }\n" +
                "button.axis-key:active { background-color: " + Hex(p.Pay) + "; color: #FFFFFF; }\n" +
                "button.axis-key.axis-key-wide { font-size: " + Px(16, scale) + "px; }");

            // Every size scales from design pixels; at scale 1 a key is 64 by 48 with 6-pixel
            // gaps, so a ten-key row is 10*64 + 9*6 = 694 wide.
            int gap = Px(6, scale);
            int key = Px(64, scale);
            int tall = Px(48, scale);
            foreach (string row in Rows)
            {
                Box line = new Box(Orientation.Horizontal, gap) { Halign = Align.Center };
                if (row == "zxcvbnm")
                {
                    // Shift and backspace are one and a half keys plus a gap wide: 64 + 6 + 32 =
                    // 102 at scale 1.
                    Button shiftkey = Key("⇧", "btnKeyShift", key + gap + key / 2, tall, true);
                    shiftkey.Clicked += (o, e) => ToggleShift();
                    line.Append(shiftkey);
                }
                foreach (char c in row)
                {
                    string text = c.ToString();
                    Button b = Key(text, "btnKey", key, tall);
                    // Case is decided at click time from the shift flag, not from the button's
                    // current label.
                    b.Clicked += (o, e) => Insert(shift ? text.ToUpper(CultureInfo.CurrentCulture) : text);
                    if (char.IsLetter(c))
                        letterKeys.Add(b);
                    line.Append(b);
                }
                if (row == "zxcvbnm")
                {
                    Button back = Key("⌫", "btnKeyBackspace", key + gap + key / 2, tall, true);
                    back.Clicked += (o, e) => Backspace();
                    line.Append(back);
                }
                Append(line);
            }
            Box bottom = new Box(Orientation.Horizontal, gap) { Halign = Align.Center };
            foreach (string symbol in new string[] { ",", ".", "-" })
            {
                string text = symbol;
                Button b = Key(text, "btnKey", key, tall);
                b.Clicked += (o, e) => Insert(text);
                bottom.Append(b);
            }
            // Space spans five keys and clear spans two. With the three symbol keys and four gaps,
            // the bottom row is 192 + 344 + 134 + 24 = 694, the width of a ten-key row, unless
            // Enter is added.
            Button space = Key(Translator.GetString("Space"), "btnKeySpace", key * 5 + gap * 4, tall, true);
            space.Clicked += (o, e) => Insert(" ");
            bottom.Append(space);
            Button clear = Key(Translator.GetString("Clear"), "btnKeyClear", key * 2 + gap, tall, true);
            clear.Clicked += (o, e) => ClearText();
            bottom.Append(clear);
            if (showEnter)
            {
                Button enter = Key("↵", "btnKeyEnter", key + gap + key / 2, tall, true);
                enter.Clicked += (o, e) => Enter();
                bottom.Append(enter);
            }
            Append(bottom);
        }

        // Raised by the Enter key.
        public event EventHandler Accepted;

        // Raised after each insert, backspace or clear.
        public event EventHandler Edited;

        private Button Key(string text, string name, int width, int height, bool wide = false)
        {
            // Keys never take focus, so clicking one leaves the target focused and its caret where
            // it was.
            Button b = new Button { Label = text, Name = name, FocusOnClick = false, CanFocus = false };
            b.AddCssClass("axis-key");
            if (wide)
                b.AddCssClass("axis-key-wide");
            // Added at application priority (600) so these rules override the theme's button
            // styling.
            b.StyleContext.AddProvider(css, 600);
            b.SetSizeRequest(width, height);
            // The label ink is set directly as well as through CSS.
            if (b.Child is Label label)
                AxisSurfaces.SetInk(label, ink);
            return b;
        }

        private void ToggleShift()
        {
            shift = !shift;
            // Uses the current culture, so ñ becomes Ñ and back.
            foreach (Button b in letterKeys)
                b.Label = shift ? b.Label.ToUpper(CultureInfo.CurrentCulture) : b.Label.ToLower(CultureInfo.CurrentCulture);
        }

        private void Insert(string text)
        {
            if (target is Entry entry)
            {
                string value = entry.Text ?? string.Empty;
                // Clamps the caret into the text; for example, a position of 9 in "abc" becomes 3.
                int position = Math.Max(0, Math.Min(entry.Position, value.Length));
                // Text that would pass MaxLength is dropped whole, and Edited is not raised.
                if (entry.MaxLength > 0 && value.Length + text.Length > entry.MaxLength)
                    return;
                entry.Text = value.Insert(position, text);
                entry.GrabFocus();
                // The caret is set after GrabFocus so it ends right after the insert: "abc" at
                // position 1 plus "x" gives "axbc" with the caret at 2.
                entry.Position = position + text.Length;
            }
            else if (target is TextView view)
            {
                TextIter it = view.Buffer.GetIterAtMark(view.Buffer.InsertMark);
                view.Buffer.Insert(ref it, text);
                view.GrabFocus();
            }
            // After one letter, shift turns off and the labels go back to lowercase; digits and
            // symbols leave shift on.
            if (shift && text.Length == 1 && char.IsLetter(text[0]))
                ToggleShift();
            Edited?.Invoke(this, EventArgs.Empty);
        }

        private void Backspace()
        {
            if (target is Entry entry)
            {
                string value = entry.Text ?? string.Empty;
                int position = Math.Max(0, Math.Min(entry.Position, value.Length));
                // At the start there is nothing to delete, so it returns without raising Edited.
                if (position == 0)
                    return;
                // "abc" with the caret at 2 becomes "ac" with the caret at 1.
                entry.Text = value.Remove(position - 1, 1);
                entry.GrabFocus();
                entry.Position = position - 1;
            }
            else if (target is TextView view)
            {
                TextIter it = view.Buffer.GetIterAtMark(view.Buffer.InsertMark);
                TextIter prev = it;
                // BackwardChar fails at the buffer start, so nothing is deleted there, but Edited
                // is still raised.
                if (prev.BackwardChar())
                    view.Buffer.Delete(ref prev, ref it);
                view.GrabFocus();
            }
            Edited?.Invoke(this, EventArgs.Empty);
        }

        private void ClearText()
        {
            if (target is Entry entry)
            {
                entry.Text = string.Empty;
                entry.GrabFocus();
            }
            else if (target is TextView view)
            {
                view.Buffer.Text = string.Empty;
                view.GrabFocus();
            }
            Edited?.Invoke(this, EventArgs.Empty);
        }

        private void Enter()
        {
            // Entries fire their activate signal; text views get a newline at the caret instead.
            if (target is Entry entry)
                entry.Activate();
            else if (target is TextView view)
            {
                TextIter it = view.Buffer.GetIterAtMark(view.Buffer.InsertMark);
                view.Buffer.Insert(ref it, "\n");
            }
            // Raised for both target kinds after the action; Attach closes its popover on it.
            Accepted?.Invoke(this, EventArgs.Empty);
        }

        // Float a soft keyboard over the page in a popover attached to the target.
        // Entries get a keyboard icon that toggles it; other widgets show it on a
        // click. Escape, losing focus, the window going inactive or a press outside
        // the target close it.
        public static AxisKeyboard Attach(Widget target, double scale = 1, bool onTicket = false, bool showEnter = true)
        {
            if (target == null)
                return null;
            Entry entry = target as Entry;
            // The icon is added only if Enabled is on at attach time, but the icon handler below
            // is wired either way.
            if (entry != null && Enabled)
            {
                entry.SecondaryIconPaintable = IconTexture;
                entry.SecondaryIconActivatable = true;
                entry.SecondaryIconSensitive = true;
                entry.SecondaryIconTooltipText = Translator.GetString("Touch keyboard");
            }
            AxisKeyboard keyboard = new AxisKeyboard(target, scale, onTicket, showEnter) { MarginTop = 6, MarginBottom = 6, MarginStart = 6, MarginEnd = 6 };
            // State shared by the Close and Show closures and the handlers below.
            Popover popover = null;
            Window watched = null;
            GestureClick outside = null;
            keyboard.Accepted += (o, e) => Close();
            EventControllerKey escape = new EventControllerKey { PropagationPhase = PropagationPhase.Capture };
            escape.KeyPressed += (o, args) =>
            {
                // Acts only while the popover is visible, and marks the key handled so it goes no
                // further.
                if ((int)args.Keyval == 65307 && popover != null && popover.Visible)
                {
                    Close();
                    args.RetVal = true;
                }
            };
            target.AddController(escape);
            // Any focus loss on the target closes the keyboard.
            target.FocusOutEvent += (o, args) => Close();

            void Close()
            {
                if (popover != null && popover.Visible)
                    popover.Popdown();
                // The outside-press gesture exists only while the keyboard is open; the next Show
                // installs a new one.
                if (watched != null && outside != null)
                {
                    watched.RemoveController(outside);
                    outside = null;
                    watched = null;
                }
            }
            void Show()
            {
                if (!Enabled)
                    return;
                IRoot root = target.Root;
                // Does nothing until the target sits in a Window.
                if (!(root is Window window))
                    return;
                if (popover == null)
                {
                    // Autohide is off because closing is handled by the handlers here. Parenting
                    // to the target makes the keyboard's keys count as inside the target for the
                    // press check below.
                    popover = new Popover { Child = keyboard, HasArrow = false, Autohide = false, Position = PositionType.Bottom, CanFocus = false };
                    popover.Parent = target;
                    // Registered once each time a popover is built, and closes the keyboard when
                    // the window loses activation.
                    window.AddNotification("is-active", (o, args) => { if (!window.IsActive) Close(); });
                }
                if (!popover.Visible)
                    popover.Popup();
                if (outside == null)
                {
                    // A capture-phase press in the window outside the target (and
                    // the keyboard inside it) closes the keyboard.
                    watched = window;
                    // Button 0 listens to every mouse button, and the capture phase sees the press
                    // before the widget under it does.
                    outside = new GestureClick { Button = 0, PropagationPhase = PropagationPhase.Capture };
                    outside.Pressed += (o, args) =>
                    {
                        // IsAncestor(target) is true for widgets inside the target, including the
                        // keyboard popover, so those presses keep it open.
                        Widget picked = window.Pick(args.X, args.Y, PickFlags.Default);
                        if (picked == null || picked == target || picked.IsAncestor(target))
                            return;
                        Close();
                    };
                    window.AddController(outside);
                }
            }
            if (entry != null)
            {
                entry.IconPress += (o, args) =>
                {
                    // Only the secondary icon, where the keyboard icon sits, toggles the keyboard.
                    if (args.IconPos != EntryIconPosition.Secondary)
                        return;
                    if (popover != null && popover.Visible)
                        Close();
                    else
                    {
                        // Focus comes first so typed keys land in this entry and a later focus-out
                        // can close the popover.
                        if (!entry.HasFocus)
                            entry.GrabFocus();
                        Show();
                    }
                };
            }
            else
            {
                // Other widgets: a click shows the keyboard.
                GestureClick press = new GestureClick();
                // The keyboard shows on release, after the click has finished.
                press.Released += (o, args) => Show();
                target.AddController(press);
            }
            // Drop the keyboard popover with its widget.
            target.Unrealized += (o, args) =>
            {
                // The keyboard is detached before the popover is dropped. The popover is then
                // cleared so the next Show builds a new one around the same keyboard.
                if (popover != null)
                    popover.Child = null;
                popover?.Unparent();
                popover = null;
            };
            return keyboard;
        }

        private static int Px(double design, double scale)
        {
            // For example, Px(64, 1.25) gives 80.
            return (int)Math.Round(design * scale);
        }

        private static string Hex(Cairo.Color c)
        {
            Gdk.Color g = AxisWebPalette.ToGdk(c);
            // Gdk colour channels are 16-bit, so shifting by 8 keeps the high byte: 0xFFFF gives
            // FF.
            return string.Format("#{0:X2}{1:X2}{2:X2}", g.Red >> 8, g.Green >> 8, g.Blue >> 8);
        }
    }
}
