/*
 * Builds a scrollable symbol picker with a search entry above one section per catalog group, where
 * each section holds a flow box of image buttons decoded from embedded resources. The constructor
 * records each tile it adds, together with its section, in a shared list. Filter walks that list
 * on every keystroke to hide tiles that don't match and sections left with none. Clicking a tile
 * raises SymbolChosen with its symbol. A separate static mapping converts label symbologies to
 * barcode engine types and returns null where there is no counterpart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Business.Labels;
using Warehouse.Component;
using Warehouse.Component.Barcodes;
using Warehouse.Presentation;

namespace LabelPrinting
{
    /// <summary>
    /// A searchable, tiled grid of label symbols, grouped by category.
    /// Clicking a tile raises <see cref="SymbolChosen"/>.
    /// </summary>
    public class SymbolPicker : Gtk.Box
    {
        private readonly Gtk.Entry search;
        /// <summary>
        /// Holds only tiles that loaded and got a FlowBoxChild wrapper, keyed by their section, so
        /// Filter can toggle the wrapper cells and decide each section's visibility.
        /// </summary>
        private readonly List<(Gtk.Box group, Gtk.FlowBoxChild child, LabelResource symbol)> tiles =
            new List<(Gtk.Box group, Gtk.FlowBoxChild child, LabelResource symbol)>();

        /// <summary>
        /// Raised with the symbol whose tile was clicked.
        /// </summary>
        public event Action<LabelResource> SymbolChosen;

        public SymbolPicker() : base(Orientation.Vertical, 4)
        {
            this.search = new Gtk.Entry
            {
                PlaceholderText = Translator.GetString(StringTable.CachedString396()),
                MarginStart = 6,
                MarginEnd = 6,
                MarginTop = 6
            };
            // Re-filters on every text change, so typing and clearing the entry both take effect
            // at once.
            this.search.Changed += (o, e) => this.Filter(this.search.Text);
            this.Append(this.search);

            // Horizontal scrolling is disabled so the flow boxes wrap their tiles into rows
            // instead of growing sideways.
            Gtk.ScrolledWindow scroller = new Gtk.ScrolledWindow
            {
                HscrollbarPolicy = Gtk.PolicyType.Never,
                VscrollbarPolicy = Gtk.PolicyType.Automatic,
                Vexpand = true
            };
            Gtk.Box column = new Gtk.Box(Orientation.Vertical, 6)
            {
                MarginStart = 6,
                MarginEnd = 6,
                MarginBottom = 6
            };
            scroller.Child = column;
            this.Append(scroller);

            foreach (String group in EmbeddedLabelCatalog.Groups)
            {
                Gtk.Box section = new Gtk.Box(Orientation.Vertical, 2)
                {
                    MarginTop = 4
                };

                // The title is escaped before being placed between the two cached markup strings,
                // so characters such as & or < in a group title can't break markup parsing.
                Gtk.Label heading = new Gtk.Label
                {
                    Markup = StringTable.CachedString214() +
                             GLib.Markup.EscapeText(EmbeddedLabelCatalog.GroupTitle(group)) +
                             StringTable.CachedString216(),
                    Xalign = 0f
                };
                section.Append(heading);

                Gtk.FlowBox flow = new Gtk.FlowBox
                {
                    SelectionMode = Gtk.SelectionMode.None,
                    MaxChildrenPerLine = 5,
                    MinChildrenPerLine = 3,
                    RowSpacing = 2,
                    ColumnSpacing = 2,
                    Homogeneous = true
                };
                section.Append(flow);

                column.Append(section);

                foreach (LabelResource symbol in EmbeddedLabelCatalog.FilterByGroup(group))
                {
                    Gtk.Widget tile = this.CreateTile(symbol);
                    // A symbol whose image fails to load is skipped silently, so a section can
                    // show a heading with fewer tiles, or none.
                    if (tile == null)
                    {
                        continue;
                    }
                    flow.Append(tile);

                    // FlowBox wraps an appended button in a FlowBoxChild. Filter hides that
                    // wrapper rather than the button, which would otherwise leave an empty cell in
                    // the grid.
                    Gtk.FlowBoxChild parent = tile.Parent as Gtk.FlowBoxChild;
                    if (parent != null)
                    {
                        parent.Focusable = false;
                        this.tiles.Add((section, parent, symbol));
                    }
                }
            }
        }

        /// <summary>
        /// One flat button showing the symbol's image at 30x30. Returns null
        /// when the image can't be read or decoded.
        /// </summary>
        private Gtk.Widget CreateTile(LabelResource symbol)
        {
            try
            {
                byte[] imageBytes = EmbeddedLabelCatalog.ReadResource(symbol.File);
                if (imageBytes == null)
                {
                    return null;
                }

                Gtk.Image image = ComponentHelper.CreateSizedImage(new Gdk.Pixbuf(imageBytes), 30, 30);
                Gtk.Button tile = new Gtk.Button
                {
                    Child = image,
                    TooltipText = Translator.GetString(symbol.Name),
                    HasFrame = false,
                    Name = symbol.File
                };
                // The handler captures this iteration's symbol, so each button reports its own
                // symbol.
                tile.Clicked += (o, e) => this.SymbolChosen?.Invoke(symbol);
                return tile;
            }
            catch
            {
                // Any exception, for example from Pixbuf decoding bad bytes, is reported the same
                // way as a missing resource.
                return null;
            }
        }

        /// <summary>
        /// Hides tiles that don't match the (case-insensitive) query, and
        /// the group sections that end up empty. An empty query shows all.
        /// </summary>
        private void Filter(String text)
        {
            // Null becomes empty, and the text is trimmed and lowercased, so "  Fragile " becomes
            // "fragile".
            String query = (text == null ? String.Empty : text).Trim().ToLowerInvariant();
            Dictionary<Gtk.Box, bool> anyVisible = new Dictionary<Gtk.Box, bool>();

            foreach ((Gtk.Box group, Gtk.FlowBoxChild child, LabelResource symbol) in this.tiles)
            {
                // The query matches as a substring of either the translated name or the file name.
                // For example, "box" matches a file named "Box_Up.png" even if the translated name
                // differs.
                Boolean match = query.Length == 0 ||
                                Translator.GetString(symbol.Name).ToLowerInvariant().Contains(query) ||
                                symbol.File.ToLowerInvariant().Contains(query);

                child.Visible = match;

                if (match)
                {
                    // Once a section has any match it stays true, and later non-matching tiles
                    // can't reset it.
                    anyVisible[group] = true;
                }
                else if (!anyVisible.ContainsKey(group))
                {
                    anyVisible[group] = false;
                }
            }

            foreach (KeyValuePair<Gtk.Box, Boolean> pair in anyVisible)
            {
                pair.Key.Visible = pair.Value;
            }
        }
    }

    /// <summary>
    /// Maps a label's <see cref="Symbology"/> onto the barcode engine's
    /// <see cref="BarCodeType"/>. Symbologies without a counterpart
    /// return null.
    /// </summary>
    public static class BarcodeMapping
    {
        /// <summary>
        /// Only the nine listed symbologies have a counterpart. Any other value reaches the default
        /// branch, so callers must handle null before creating a barcode.
        /// </summary>
        public static BarCodeType? ToBarcodeType(Symbology symbology)
        {
            switch (symbology)
            {
                case Symbology.Gs1_128: return BarCodeType.Gs1_128;
                case Symbology.Qr: return BarCodeType.Qrcode;
                case Symbology.Code128: return BarCodeType.Code128;
                case Symbology.Code39: return BarCodeType.Code39;
                case Symbology.Code39Extended: return BarCodeType.Code39Extended;
                case Symbology.Code93: return BarCodeType.Code93;
                case Symbology.Ean13: return BarCodeType.Ean13;
                case Symbology.Ean8: return BarCodeType.Ean8;
                case Symbology.Isbn: return BarCodeType.Isbn;
                default: return null;
            }
        }
    }
}
