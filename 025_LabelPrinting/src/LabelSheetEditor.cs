/*
 * Builds a GTK panel of rows that edit a shared LabelSheetOptions object in place, and raises
 * Changed after each user edit. Build creates each row with a handler that writes the new value
 * into the options and then calls OnChanged. OnChanged refreshes the per-page text and raises the
 * event. The updating flag stays true while Build fills widgets and sets their start values, so
 * those programmatic changes write nothing back and raise nothing. SetSources supplies callbacks
 * for the label source and the label size. Reload clears and rebuilds every row, so the copies
 * field list follows the current source.
 */
using Localization;

namespace LabelPrinting;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gtk;
using Warehouse.Business.Labels;
using PaperSize = Warehouse.Business.Labels.PaperSize;
using Translator = Warehouse.Business.Translator;

/// <summary>
/// The sheet panel: paper size, orientation, margins and column/row gaps of
/// the page, the copies and an optional per-line copies field. The computed
/// "per page" line is live. Changes go straight to the shared sheet options.
/// </summary>
public class LabelSheetEditor : Box
{
    /// <summary>
    /// Assigned from the caller and mutated by every handler, so other holders of the same options
    /// object see edits at once.
    /// </summary>
    private readonly LabelSheetOptions sheet;
    private readonly Box rowsBox;
    /// <summary>
    /// Appended by Build as the last row rather than in the constructor, so Reload's clearing loop
    /// removes it and Build adds it again.
    /// </summary>
    private readonly Label lblComputed;

    /// <summary>
    /// Defaults used until SetSources is called: the item source and a 50 by 30 mm label.
    /// </summary>
    private Func<LabelSource> getSource = () => LabelSource.Item;
    private Func<(double widthMm, double heightMm)> getSize = () => (50, 30);
    /// <summary>
    /// True while Build runs; each handler checks it so the start Active and Value assignments do
    /// not write into the sheet.
    /// </summary>
    private bool updating;

    public event EventHandler Changed;

    public LabelSheetEditor(LabelSheetOptions p)
    {
        Orientation = Orientation.Vertical;
        sheet = p;
        rowsBox = new Box(Orientation.Vertical, 4) {
            MarginStart = 8,
            MarginEnd = 8,
            MarginTop = 8,
            MarginBottom = 8,
        };
        Append(rowsBox);

        lblComputed = new Label {
            Xalign = 0.0f,
            Wrap = true,
            MarginTop = 6,
            MarginBottom = 6,
        };

        // Runs before any SetSources call, so the first copies field list comes from the default
        // item source.
        Build();
    }

    /// <summary>Rebuilds the rows from the current sheet options.</summary>
    public void Reload()
    {
        // Removes every child, including lblComputed, which Build appends again.
        while (rowsBox.FirstChild != null)
        {
            rowsBox.Remove(rowsBox.FirstChild);
        }
        Build();
        UpdateComputedLabel();
    }

    public void SetSources(Func<LabelSource> source, Func<(double widthMm, double heightMm)> size)
    {
        getSource = source;
        getSize = size;
        // The label size or source may have changed, so the rows, whose copies field lists the
        // source's fields, and the per-page count are built again at once.
        Reload();
    }

    /// <summary>Columns and rows per sheet from the current label size and the
    /// margins/gaps (the usual grid formula); serial paper shows the label size.</summary>
    public void UpdateComputedLabel()
    {
        var size = getSize();
        // Serial paper has no page grid, so only the label size is shown, converted to centimetres
        // by Cm.
        if (sheet.Paper == PaperSize.Serial)
        {
            lblComputed.Text = string.Format(Translator.GetString(StringTable.CachedString338()), Cm(size.widthMm), Cm(size.heightMm));
        }
        else
        {
            Grid(size.widthMm, size.heightMm, out int columns, out int rows);
            // Passes columns, rows and their product, e.g. 3 columns and 8 rows give 3, 8 and 24.
            lblComputed.Text = string.Format(Translator.GetString(StringTable.CachedString339()), columns, rows, columns * rows);
        }
    }

    private void Grid(double w, double h, out int columns, out int rows)
    {
        // Paper sizes are in millimetres; the default branch uses A4, 210 by 297, and so also
        // covers Serial and any unlisted size.
        double paperW;
        double paperH;
        switch (sheet.Paper)
        {
            case PaperSize.A5:
                paperW = 148;
                paperH = 210;
                break;
            case PaperSize.Letter:
                paperW = 215.9;
                paperH = 279.4;
                break;
            case PaperSize.Legal:
                paperW = 215.9;
                paperH = 355.6;
                break;
            default:
                paperW = 210;
                paperH = 297;
                break;
        }
        // Landscape swaps width and height before the margins are taken off.
        if (sheet.Orientation == PaperOrientation.Landscape)
        {
            (paperW, paperH) = (paperH, paperW);
        }
        double pageW = paperW - sheet.MarginLeft - sheet.MarginRight;
        double pageH = paperH - sheet.MarginTop - sheet.MarginBottom;
        // n labels need n*w plus (n-1) gaps, so n = floor((page+gap)/(w+gap)). Example: A4
        // portrait with 10 mm side margins, a 2 mm gap and a 50 mm label gives floor(192/52) = 3.
        // At least 1 is returned even if the label is wider than the page.
        columns = Math.Max(1, (int)Math.Floor((pageW + sheet.GapX) / (w + sheet.GapX)));
        // Same rule for rows: a 30 mm label with 10 mm top and bottom margins and a 2 mm gap gives
        // floor(279/32) = 8.
        rows = Math.Max(1, (int)Math.Floor((pageH + sheet.GapY) / (h + sheet.GapY)));
    }

    private void OnChanged()
    {
        // Skips calls made while Build is setting start values.
        if (updating)
        {
            return;
        }
        UpdateComputedLabel();
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void Build()
    {
        updating = true;

        var paper = new ComboBoxText();
        var sizes = new[] {
            (PaperSize.Serial, Translator.GetString(StringTable.CachedString340())),
            (PaperSize.A4, StringTable.CachedString341()),
            (PaperSize.A5, StringTable.CachedString342()),
            (PaperSize.Letter, Translator.GetString(StringTable.CachedString343())),
            (PaperSize.Legal, Translator.GetString(StringTable.CachedString344())),
        };
        // Combo entries follow the order of sizes, which has to match PaperIndex and PaperByIndex:
        // Serial 0, A4 1, A5 2, Letter 3, Legal 4.
        for (int a = 0; a < sizes.Length; a++)
        {
            string b = sizes[a].Item2;
            paper.AppendText(b);
        }
        paper.Active = PaperIndex(sheet.Paper);
        paper.Changed += delegate {
            if (!updating)
            {
                sheet.Paper = PaperByIndex(paper.Active);
                OnChanged();
            }
        };
        AddRow(Translator.GetString(StringTable.CachedString345()), paper);

        var orient = new ComboBoxText();
        orient.AppendText(Translator.GetString(StringTable.CachedString346()));
        orient.AppendText(Translator.GetString(StringTable.CachedString347()));
        // Index 0 is the first text appended, which maps to Portrait; any orientation other than
        // Landscape shows as 0.
        orient.Active = sheet.Orientation == PaperOrientation.Landscape ? 1 : 0;
        orient.Changed += delegate {
            if (!updating)
            {
                sheet.Orientation = orient.Active == 1 ? PaperOrientation.Landscape : PaperOrientation.Portrait;
                OnChanged();
            }
        };
        AddRow(Translator.GetString(StringTable.CachedString348()), orient);

        // Each AddMm row gets a setter lambda that writes one margin or gap field of the sheet.
        AddMm(Translator.GetString(StringTable.CachedString349()), sheet.MarginTop, p => sheet.MarginTop = p);
        AddMm(Translator.GetString(StringTable.CachedString350()), sheet.MarginBottom, p => sheet.MarginBottom = p);
        AddMm(Translator.GetString(StringTable.CachedString351()), sheet.MarginLeft, p => sheet.MarginLeft = p);
        AddMm(Translator.GetString(StringTable.CachedString352()), sheet.MarginRight, p => sheet.MarginRight = p);
        AddMm(Translator.GetString(StringTable.CachedString353()), sheet.GapX, p => sheet.GapX = p);
        AddMm(Translator.GetString(StringTable.CachedString354()), sheet.GapY, p => sheet.GapY = p);

        // Range is 1 to 100000. A stored count below 1 shows as 1 but is not written back until
        // the user changes the value.
        var copies = new SpinButton(1, 100_000, 1) {
            Digits = 0,
            Value = sheet.Copies < 1 ? 1 : sheet.Copies,
        };
        copies.ValueChanged += delegate {
            if (!updating)
            {
                sheet.Copies = (int)copies.Value;
                OnChanged();
            }
        };
        AddRow(Translator.GetString(StringTable.CachedString355()), copies);

        var copiesField = new ComboBoxText();
        // Entry 0 means no copies field, so field i sits at combo index i + 1.
        copiesField.AppendText(Translator.GetString(StringTable.CachedString356()));
        var selectable = LabelFieldCatalog.BuildFieldList(getSource());
        int selected = 0;
        for (int i = 0; i < selectable.Count; i++)
        {
            copiesField.AppendText(Translator.GetString(selectable[i].Caption));
            // Stored field names match ignoring case; if several match, the last one wins, and no
            // match leaves entry 0 selected.
            if (string.Equals(selectable[i].Name, sheet.CopiesField, StringComparison.OrdinalIgnoreCase))
            {
                selected = i + 1;
            }
        }
        copiesField.Active = selected;
        copiesField.Changed += delegate {
            if (updating)
            {
                return;
            }
            // The field list that filled the combo is used, so it is read by the same
            // index as when the combo was filled.
            sheet.CopiesField = copiesField.Active <= 0 ? null : selectable[copiesField.Active - 1].Name;
            OnChanged();
        };
        AddRow(Translator.GetString(StringTable.CachedString357()), copiesField);

        rowsBox.Append(lblComputed);

        updating = false;
        // Called after updating is cleared so the per-page text reflects the freshly built rows;
        // no Changed event is raised here.
        UpdateComputedLabel();
    }

    private void AddRow(string label, Widget content)
    {
        // A fixed 150-pixel caption column keeps the editors aligned, while the content expands to
        // fill the rest.
        var row = new Box(Orientation.Horizontal, 6);
        row.Append(new Label {
            Text = label,
            Xalign = 0.0f,
            WidthRequest = 150,
        });
        content.Hexpand = true;
        row.Append(content);
        rowsBox.Append(row);
    }

    private void AddMm(string label, double value, Action<double> set)
    {
        // Range is 0 to 100000 mm in 0.5 steps, shown with one decimal.
        var spin = new SpinButton(0, 100_000, 0.5) {
            Digits = 1,
            Value = value,
        };
        spin.ValueChanged += delegate {
            if (!updating)
            {
                set(spin.Value);
                OnChanged();
            }
        };
        AddRow(label, spin);
    }

    private static int PaperIndex(PaperSize p)
    {
        switch (p)
        {
            case PaperSize.Serial:
                return 0;
            case PaperSize.A4:
                return 1;
            case PaperSize.A5:
                return 2;
            case PaperSize.Letter:
                return 3;
            case PaperSize.Legal:
                return 4;
            default:
                // Unknown sizes select the Serial entry.
                return 0;
        }
    }

    private static PaperSize PaperByIndex(int p)
    {
        switch (p)
        {
            case 1:
                return PaperSize.A4;
            case 2:
                return PaperSize.A5;
            case 3:
                return PaperSize.Letter;
            case 4:
                return PaperSize.Legal;
            default:
                // Any index outside 1 to 4, including -1 for no selection, maps to Serial.
                return PaperSize.Serial;
        }
    }

    /// <summary>
    /// Divides millimetres by 10 and formats the centimetres with a fixed pattern in the invariant
    /// culture, so the decimal mark does not depend on the user's locale.
    /// </summary>
    private static string Cm(double p) => (p / 10).ToString(StringTable.CachedString358(), CultureInfo.InvariantCulture);
}
