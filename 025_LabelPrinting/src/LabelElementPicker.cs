/*
 * Shows a label definition's elements as a single-select list, each row with an icon, display text
 * and caption, and raises ElementChosen when the user picks a row. Refresh rebuilds the rows only
 * when a signature of the source and the elements' identities, icons and texts changes, then
 * always reapplies the selection through SelectElement. The lists shown and rows are kept
 * parallel, and the syncing flag keeps programmatic changes from raising ElementChosen. The static
 * helpers map an element's Type, and Symbology for one type, to an icon name, a translated caption
 * and a display text with field placeholders resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Gtk;
using Localization;
using Warehouse.Business;
using Warehouse.Business.Labels;
using Warehouse.Component;

namespace LabelPrinting;

public class LabelElementPicker : Box
{
    private readonly global::Gtk.ListBox list;
    private readonly global::Gtk.Label lblEmpty;

    /// <summary>
    /// Parallel to rows: shown[i] is the element shown by rows[i], both in reverse of the
    /// definition's element order.
    /// </summary>
    private readonly List<LabelElement> shown = new List<LabelElement>();
    private readonly List<ListBoxRow> rows = new List<ListBoxRow>();
    /// <summary>
    /// True while this class removes rows or changes the selection, so the RowSelected handler
    /// ignores those events.
    /// </summary>
    private bool syncing;
    /// <summary>
    /// Signature of the content last built; it starts null, so the first Refresh always builds
    /// rows.
    /// </summary>
    private string signature;
    public event Action<LabelElement> ElementChosen;

    public LabelElementPicker()
        : base(global::Gtk.Orientation.Vertical, 2)
    {
        Label widget = new Label
        {
            Text = Translator.GetString(StringTable.CachedString224()),
            Xalign = 0f,
            MarginStart = 8,
            MarginTop = 6
        };
        widget.AddCssClass(StringTable.CachedString225());
        Append(widget);
        list = new ListBox
        {
            SelectionMode = SelectionMode.Single,
            Name = StringTable.CachedString226()
        };
        list.AddCssClass(StringTable.CachedString227());
        list.RowSelected += delegate
        {
            if (!syncing)
            {
                // Maps the selected row back to its element by its index in rows; no selection or
                // an index outside shown raises ElementChosen with null.
                int selectedIndex = ((list.SelectedRow == null) ? (-1) : rows.IndexOf(list.SelectedRow));
                this.ElementChosen?.Invoke((selectedIndex >= 0 && selectedIndex < shown.Count) ? shown[selectedIndex] : null);
            }
        };
        Append(list);
        lblEmpty = new Label
        {
            Text = Translator.GetString(StringTable.CachedString228()),
            Wrap = true,
            Xalign = 0f,
            MarginStart = 10,
            MarginEnd = 10,
            MarginTop = 4
        };
        lblEmpty.AddCssClass(StringTable.CachedString229());
        Append(lblEmpty);
    }

    public void Refresh(LabelDefinition definition, LabelSource source, LabelElement selected)
    {
        IList<LabelElement> elements = definition?.Elements ?? new List<LabelElement>();
        // RuntimeHelpers.GetHashCode is the identity hash, so replacing an element with another
        // instance normally changes the signature even when its icon and text are the same.
        string newSignature = source.ToString() + StringTable.CachedString230() + string.Join(StringTable.CachedString230(), elements.Select((LabelElement e) => RuntimeHelpers.GetHashCode(e).ToString() + StringTable.CachedString492() + GetIconName(e) + StringTable.CachedString492() + GetElementText(e, source)));
        if (newSignature != signature)
        {
            signature = newSignature;
            syncing = true;
            try
            {
                // Removes every existing row from the widget before the parallel lists are
                // cleared, so neither side keeps a stale entry.
                while (list.FirstChild != null)
                {
                    list.Remove(list.FirstChild);
                }
                shown.Clear();
                rows.Clear();
                IList<LabelElement> current = definition?.Elements ?? new List<LabelElement>();
                // Walks backwards, so the last element is listed first: elements [A, B, C] give
                // rows C, B, A with shown[0] = C.
                for (int num = current.Count - 1; num >= 0; num--)
                {
                    ListBoxRow listBoxRow = new ListBoxRow
                    {
                        Child = BuildRow(current[num], source),
                        CanFocus = false
                    };
                    shown.Add(current[num]);
                    rows.Add(listBoxRow);
                    list.Append(listBoxRow);
                }
                // The empty-state hint is visible only when the definition has no elements or is
                // null.
                lblEmpty.Visible = shown.Count == 0;
            }
            finally
            {
                syncing = false;
            }
        }
        // Runs even when the rows were not rebuilt, so a changed selection alone is still applied.
        SelectElement(selected);
    }

    public void SelectElement(LabelElement element)
    {
        syncing = true;
        try
        {
            // A null element, or one not in shown (found by IndexOf), clears the selection instead
            // of selecting a row.
            int num = ((element == null) ? (-1) : shown.IndexOf(element));
            if (num < 0)
            {
                list.UnselectAll();
            }
            else
            {
                list.SelectRow(rows[num]);
            }
        }
        finally
        {
            syncing = false;
        }
    }

    /// <summary>
    /// Builds one row: a 16-pixel icon in the muted ink colour, the element text expanding and
    /// ellipsized at the end, then the caption.
    /// </summary>
    private static Widget BuildRow(LabelElement element, LabelSource source)
    {
        string text = AppStyle.Hex(AppStyle.Palette.InkMuted);
        Box val = new Box(global::Gtk.Orientation.Horizontal, 8);
        val.Append(TablerIcons.Image(GetIconName(element), text, 16));
        Label val2 = new Label
        {
            Text = GetElementText(element, source),
            Xalign = 0f,
            Hexpand = true,
            Ellipsize = Pango.EllipsizeMode.End
        };
        val.Append(val2);
        Label widget = new Label
        {
            Text = GetElementCaption(element)
        };
        widget.AddCssClass(StringTable.CachedString229());
        val.Append(widget);
        return val;
    }

    /// <summary>
    /// Compares Type with fixed strings; for one type, Symbology QrCode and DataMatrix pick their
    /// own icons, and an unmatched Type gets the final default.
    /// </summary>
    public static string GetIconName(LabelElement element)
    {
        string type = element.Type;
        if (type == StringTable.CachedString231())
        {
            return StringTable.CachedString71();
        }
        if (type == StringTable.CachedString232())
        {
            return StringTable.CachedString92();
        }
        if (type == StringTable.CachedString74())
        {
            if (element.Symbology == Symbology.QrCode)
            {
                return StringTable.CachedString76();
            }
            if (element.Symbology == Symbology.DataMatrix)
            {
                return StringTable.CachedString49();
            }
            return StringTable.CachedString74();
        }
        if (type == StringTable.CachedString233())
        {
            return StringTable.CachedString87();
        }
        if (type == StringTable.CachedString80())
        {
            return StringTable.CachedString80();
        }
        if (type == StringTable.CachedString235())
        {
            return StringTable.CachedString82();
        }
        if (type == StringTable.CachedString234())
        {
            return StringTable.CachedString84();
        }
        return StringTable.CachedString69();
    }

    /// <summary>
    /// Follows the same branches as GetIconName but returns a translated caption, with a translated
    /// default for unmatched types.
    /// </summary>
    public static string GetElementCaption(LabelElement element)
    {
        string type = element.Type;
        if (type == StringTable.CachedString231())
        {
            return Translator.GetString(StringTable.CachedString70());
        }
        if (type == StringTable.CachedString232())
        {
            return Translator.GetString(StringTable.CachedString91());
        }
        if (type == StringTable.CachedString74())
        {
            if (element.Symbology == Symbology.QrCode)
            {
                return Translator.GetString(StringTable.CachedString236());
            }
            if (element.Symbology == Symbology.DataMatrix)
            {
                return Translator.GetString(StringTable.CachedString77());
            }
            return Translator.GetString(StringTable.CachedString73());
        }
        if (type == StringTable.CachedString233())
        {
            return Translator.GetString(StringTable.CachedString86());
        }
        if (type == StringTable.CachedString80())
        {
            return Translator.GetString(StringTable.CachedString79());
        }
        if (type == StringTable.CachedString235())
        {
            return Translator.GetString(StringTable.CachedString81());
        }
        if (type == StringTable.CachedString234())
        {
            return Translator.GetString(StringTable.CachedString83());
        }
        return Translator.GetString(StringTable.CachedString68());
    }

    public static string GetElementText(LabelElement element, LabelSource source)
    {
        // A null Text is treated as empty, and surrounding whitespace is trimmed.
        string text = (element.Text ?? string.Empty).Trim();
        // Elements of one type never show their text and always fall back to the caption, as does
        // an empty text.
        if (text.Length > 0 && element.Type != StringTable.CachedString233())
        {
            IReadOnlyList<LabelField> fields = LabelFieldCatalog.BuildFieldList(source);
            text = Regex.Replace(text, StringTable.CachedString237(), delegate (Match m)
            {
                // Group 1 of each match is compared case-insensitively with the field names of the
                // source's catalog; a known field is replaced by its translated caption, an
                // unknown one by the bare group text.
                LabelField obj = fields.FirstOrDefault((LabelField f) => string.Equals(f.Name, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                return (obj != null) ? Translator.GetString(obj.Caption) : m.Groups[1].Value;
            });
            text = Regex.Replace(text, StringTable.CachedString238(), StringTable.CachedString239());
            // If the replacements leave nothing, the caption is used instead of an empty row.
            if (text.Length > 0)
            {
                return text;
            }
        }
        return GetElementCaption(element);
    }
}
