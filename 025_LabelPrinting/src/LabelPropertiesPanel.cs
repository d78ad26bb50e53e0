/*
 * Builds a GTK editor panel for one label element, plus a dropdown for the label's data source.
 * SetElement stores the element and Rebuild clears every row and recreates them, choosing rows by
 * the element's type string. Each row's handler writes straight into the element and then raises
 * Changed. The _updating flag is held true while rows are built, so handlers neither write back
 * nor raise events during that time. Source feeds the source dropdown and the field lists; picking
 * another source raises SourceChanged but does not rebuild the rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Gtk;
using Warehouse.Business;
using Warehouse.Business.Labels;

namespace LabelPrinting
{
    /// <summary>
    /// A vertical Box whose only child is _rowsBox; every editor row goes into _rowsBox, so
    /// clearing it empties the panel.
    /// </summary>
    public class LabelPropertiesPanel : Box
    {
        private readonly Box _rowsBox;
        private LabelElement _element;
        /// <summary>
        /// True only inside Rebuild; every widget handler and OnChanged check it so that building
        /// rows never edits the element or notifies listeners.
        /// </summary>
        private bool _updating;

        public LabelPropertiesPanel()
            : base(Orientation.Vertical, 0)
        {
            _rowsBox = new Box(Orientation.Vertical, 4)
            {
                MarginStart = 8, MarginEnd = 8, MarginTop = 8, MarginBottom = 8
            };
            Append(_rowsBox);
        }

        /// <summary>Fires whenever a user edit changes the element.</summary>
        public event EventHandler Changed;

        /// <summary>Fires when the source dropdown changes.</summary>
        public event EventHandler SourceChanged;

        /// <summary>
        /// Read by BindSource, BindFieldPicker and BindHideIfEmpty on each Rebuild, so a value set
        /// from outside shows in the rows only after the next SetElement.
        /// </summary>
        public LabelSource Source { get; set; }

        /// <summary>
        /// A null element is allowed and gives the source dropdown plus a hint, with no property
        /// rows.
        /// </summary>
        public void SetElement(LabelElement element)
        {
            _element = element;
            Rebuild();
        }

        private void OnChanged()
        {
            // Raises Changed only for user edits, not while Rebuild is running.
            if (!_updating)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Rebuild()
        {
            // Set before the old rows are removed so nothing fired while tearing down or
            // rebuilding reaches the element.
            _updating = true;
            while (_rowsBox.FirstChild != null) _rowsBox.Remove(_rowsBox.FirstChild);

            if (_element == null)
            {
                // The label's data source always shows — even with no
                // element to configure — so it can be chosen up front.
                BindSource();
                _rowsBox.Append(new Label
                {
                    Text = Translator.GetString("Select an element to configure it."),
                    Xalign = 0f, Wrap = true, MarginTop = 8
                });
                _updating = false;
                return;
            }

            BindSource();
            AddHeading(_element.Type);

            // The type is compared in lower case, and null becomes empty; an unknown type still
            // gets position, size, rotation and "Hide if empty".
            string type = (_element.Type ?? string.Empty).ToLowerInvariant();
            bool hasText = type == "text" || type == "field" || type == "messageformat";
            bool isBarcode = type == "barcode";
            bool isImage = type == "image";
            bool hasStroke = type == "rectangle" || type == "square" || type == "line";

            // Position and size share the range 0 to 100000 in steps of 0.5.
            AddRow(Translator.GetString("Position X"),
                _element.X, 0, 100000, 0.5, v => _element.X = v);
            AddRow(Translator.GetString("Position Y"),
                _element.Y, 0, 100000, 0.5, v => _element.Y = v);
            AddRow(Translator.GetString("Width"),
                _element.Width, 0, 100000, 0.5, v => _element.Width = v);
            AddRow(Translator.GetString("Height"),
                _element.Height, 0, 100000, 0.5, v => _element.Height = v);

            BindRotation();

            // Text-like elements and barcodes both take a data-field template and the field
            // picker; only text-like ones get the font rows.
            if (hasText || isBarcode)
            {
                AddRow(Translator.GetString("Data field"),
                    _element.Text, v => _element.Text = v);
                BindFieldPicker();
            }
            if (hasText)
            {
                AddRow(Translator.GetString("Font size"),
                    _element.FontSize, 1, 300, 0.5, v => _element.FontSize = v);
                AddRow(Translator.GetString("Font family"),
                    _element.FontFamily, v => _element.FontFamily = v);
                AddRow(Translator.GetString("Bold"),
                    _element.Bold, v => _element.Bold = v);
                AddRow(Translator.GetString("Italic"),
                    _element.Italic, v => _element.Italic = v);
                AddRow(Translator.GetString("Underline"),
                    _element.Underline, v => _element.Underline = v);
                AddRow(Translator.GetString("Align"),
                    new[] { "left", "center", "right" },
                    _element.Align ?? "left", v => _element.Align = v);
                AddRow(Translator.GetString("V align"),
                    new[] { "top", "middle", "bottom" },
                    _element.VAlign ?? "top", v => _element.VAlign = v);
                AddRow(Translator.GetString("Colour (#RRGGBB)"),
                    _element.Colour, v => _element.Colour = v);
            }

            // Only "messageformat" elements get a multiplier, with a finer step of 0.01.
            if (type == "messageformat")
            {
                AddRow(Translator.GetString("Multiplier"),
                    _element.Multiplier, 0, 1000000, 0.01, v => _element.Multiplier = v);
            }
            if (isBarcode)
            {
                BindSymbologyPicker();
                AddRow(Translator.GetString("Show text"),
                    _element.ShowText, v => _element.ShowText = v);
                AddRow(Translator.GetString("Colour (#RRGGBB)"),
                    _element.Colour, v => _element.Colour = v);
            }
            if (isImage)
            {
                AddRow(Translator.GetString("Image path"),
                    _element.Image, v => _element.Image = v);
            }
            if (hasStroke)
            {
                AddRow(Translator.GetString("Stroke colour"),
                    _element.Stroke, v => _element.Stroke = v);
                AddRow(Translator.GetString("Stroke width"),
                    _element.StrokeWidth, 0, 100, 0.1, v => _element.StrokeWidth = v);
                // Rectangles and squares get a fill colour; a line has stroke only.
                if (type != "line")
                    AddRow(Translator.GetString("Fill colour"),
                        _element.Fill, v => _element.Fill = v);
            }

            BindHideIfEmpty();
            // Cleared here and on the early-return path above, so it is false whenever Rebuild
            // ends normally.
            _updating = false;
        }

        private void AddHeading(string value)
        {
            // The type text is escaped so characters such as < or & cannot break the Pango markup.
            _rowsBox.Append(new Label
            {
                Markup = "<b>" + Translator.GetString("Element property") + ": " + GLib.Markup.EscapeText(value ?? string.Empty) + "</b>",
                Xalign = 0f, MarginBottom = 4
            });
        }

        private void AddRow(string label, Widget field)
        {
            // One row: a caption at a fixed 120-pixel width and a field that takes the rest of the
            // width.
            var box = new Box(Orientation.Horizontal, 6);
            box.Append(new Label { Text = label, Xalign = 0f, WidthRequest = 120 });
            field.Hexpand = true;
            box.Append(field);
            _rowsBox.Append(box);
        }

        private void AddRow(string label, double value, double min, double max,
                            double step, Action<double> set)
        {
            // Two decimal places are shown; the start value is set before the handler is attached.
            var spin = new SpinButton(min, max, step) { Digits = 2 };
            spin.Value = value;
            spin.ValueChanged += (o, e) =>
            {
                if (!_updating) { set(spin.Value); OnChanged(); }
            };
            AddRow(label, spin);
        }

        private void AddRow(string label, string value, Action<string> set)
        {
            var entry = new Entry { Text = value ?? string.Empty };
            entry.Changed += (o, e) =>
            {
                if (!_updating) { set(entry.Text); OnChanged(); }
            };
            AddRow(label, entry);
        }

        private void AddRow(string label, bool value, Action<bool> set)
        {
            var check = new CheckButton { Active = value };
            check.Toggled += (o, e) =>
            {
                if (!_updating) { set(check.Active); OnChanged(); }
            };
            AddRow(label, check);
        }

        /// <summary>
        /// If the value matches no option, the first option is shown, e.g. an Align of "justify"
        /// shows "left", but the element keeps "justify" until the user picks one.
        /// </summary>
        private void AddRow(string label, string[] options, string value, Action<string> set)
        {
            var combo = new ComboBoxText();
            int selected = 0;
            for (int i = 0; i < options.Length; i++)
            {
                combo.AppendText(options[i]);
                if (string.Equals(options[i], value, StringComparison.OrdinalIgnoreCase))
                    selected = i;
            }
            combo.Active = selected;
            combo.Changed += (o, e) =>
            {
                // ActiveText can be null when nothing is selected; that case writes nothing.
                if (!_updating && combo.ActiveText != null)
                {
                    set(combo.ActiveText);
                    OnChanged();
                }
            };
            AddRow(label, combo);
        }

        /// <summary>0/90/180/270 rotation dropdown.</summary>
        private void BindRotation()
        {
            var combo = new ComboBoxText { Name = "label.Element.Rotation" };
            var angles = new[] { 0, 90, 180, 270 };
            int selected = 0;
            for (int i = 0; i < angles.Length; i++)
            {
                combo.AppendText(angles[i].ToString(CultureInfo.InvariantCulture) + "°");
                // The angle is folded into 0 to 359 first, e.g. -90 gives ((-90 % 360) + 360) %
                // 360 = 270 and 450 gives 90; an angle not a multiple of 90 displays as 0°.
                if (((_element.Rotation % 360) + 360) % 360 == angles[i])
                    selected = i;
            }
            combo.Active = selected;
            combo.Changed += (o, e) =>
            {
                if (_updating) return;
                // A negative Active index is treated as 0°.
                _element.Rotation = angles[combo.Active < 0 ? 0 : combo.Active];
                OnChanged();
            };
            AddRow(Translator.GetString("Rotation"), combo);
        }

        /// <summary>Barcode symbology dropdown.</summary>
        private void BindSymbologyPicker()
        {
            var combo = new ComboBoxText { Name = "barcode.Element.Symbology" };
            // Entries follow the enum's declared order, so fields indexes match combo indexes; if
            // the element's value matches no entry, nothing is preselected.
            var values = (Symbology[])Enum.GetValues(typeof(Symbology));
            for (int i = 0; i < values.Length; i++)
            {
                combo.AppendText(values[i].ToString());
                if (values[i] == _element.Symbology)
                    combo.Active = i;
            }
            combo.Changed += (o, e) =>
            {
                // With no entry selected the element is left unchanged.
                if (_updating || combo.Active < 0) return;
                _element.Symbology = values[combo.Active];
                OnChanged();
            };
            AddRow(Translator.GetString("Barcode kind"), combo);
        }

        /// <summary>
        /// Data-source dropdown: the selectable sources plus whatever source
        /// the label already uses.
        /// </summary>
        private void BindSource()
        {
            // A copy, so adding the current source does not touch LabelSources.Selectable; a
            // source outside the selectable set stays visible and selected.
            var sources = new List<LabelSource>(LabelSources.Selectable);
            if (!sources.Contains(Source))
                sources.Add(Source);
            var combo = new ComboBoxText { Name = "label.Element.Source" };
            foreach (var s in sources)
                combo.AppendText(LabelSources.GetTitle(s));
            // Source is always in the list at this point, so an entry is selected.
            combo.Active = sources.IndexOf(Source);
            combo.Changed += (o, e) =>
            {
                // Choosing the entry already in use does nothing; the field pickers built from the
                // old source stay until the next Rebuild.
                if (_updating || combo.Active < 0 || sources[combo.Active] == Source) return;
                Source = sources[combo.Active];
                SourceChanged?.Invoke(this, EventArgs.Empty);
            };
            _rowsBox.Append(new Label
            {
                Markup = "<b>" + GLib.Markup.EscapeText(Translator.GetString("Data source")) + "</b>",
                Xalign = 0f
            });
            _rowsBox.Append(combo);
            _rowsBox.Append(new Label
            {
                Text = Translator.GetString("The list that the data fields below belong to."),
                Xalign = 0f, Wrap = true
            });
        }

        /// <summary>
        /// Dropdown of the available fields for the data source — picking one
        /// appends its {{Name}} token to the "Data field" text.
        /// </summary>
        private void BindFieldPicker()
        {
            // With no fields for the source, no picker row is added.
            var fields = LabelFieldCatalog.BuildFieldList(Source);
            if (fields.Count == 0) return;
            var combo = new ComboBoxText();
            // Index 0 is a placeholder, so field i sits at combo index i + 1.
            combo.AppendText(Translator.GetString("Insert field…"));
            foreach (var f in fields)
                combo.AppendText(Translator.GetString(f.Caption) + " — {{" + f.Name + "}}");
            combo.Active = 0;
            combo.Changed += (o, e) =>
            {
                if (_updating || combo.Active <= 0) return;
                var f = fields[combo.Active - 1];
                // The token is appended, not inserted at the cursor, e.g. Text "Qty: " with field
                // Name "Quantity" becomes "Qty: {{Quantity}}".
                _element.Text = (_element.Text ?? string.Empty) + "{{" + f.Name + "}}";
                // Going back to the placeholder fires Changed again, but the Active <= 0 guard
                // makes that a no-op.
                combo.Active = 0;
                // Rebuild recreates the "Data field" entry so it shows the new text; OnChanged
                // comes after, once _updating is false again.
                Rebuild();            // shows the spliced field
                OnChanged();
            };
            AddRow(Translator.GetString("Insert field"), combo);
        }

        /// <summary>
        /// "Hide if empty" dropdown: hide the element when the named field is empty.
        /// </summary>
        private void BindHideIfEmpty()
        {
            var fields = LabelFieldCatalog.BuildFieldList(Source);
            if (fields.Count == 0) return;
            var combo = new ComboBoxText();
            // Index 0 stands for no field and is stored as null.
            combo.AppendText(Translator.GetString("(never)"));
            int selected = 0;
            for (int i = 0; i < fields.Count; i++)
            {
                combo.AppendText(fields[i].Name);
                // Matched ignoring case; picking a field stores the catalog's own spelling of its
                // name.
                if (string.Equals(fields[i].Name, _element.HideIfEmpty,
                                  StringComparison.OrdinalIgnoreCase))
                    selected = i + 1;
            }
            combo.Active = selected;
            combo.Changed += (o, e) =>
            {
                if (_updating) return;
                _element.HideIfEmpty =
                    combo.Active <= 0 ? null : fields[combo.Active - 1].Name;
                OnChanged();
            };
            AddRow(Translator.GetString("Hide if empty"), combo);
        }
    }
}
