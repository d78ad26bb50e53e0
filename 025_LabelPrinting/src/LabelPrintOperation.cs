/*
 * Prints label definitions through the GTK print pipeline, either one label per sheet of custom
 * paper sized to the label or as a grid of labels on a standard sheet. The constructor turns each
 * data row into resolved label instances, repeated by a per-row or sheet-wide copy count, then
 * lays out the page: it picks the paper, computes how many columns and rows fit and sets the page
 * count. GTK then calls OnDrawPage for each page, which draws that page's slice of the instances
 * and collects the renderer's warnings. Warnings is only complete after the print has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Warehouse.Business.Labels;
using Warehouse.Component;
using Warehouse.Component.Printing;

namespace LabelPrinting;

/// <summary>
/// GTK print pipeline.
/// GTK page size uses the same unit as <see cref="LabelDefinition"/>: millimetres.
/// </summary>
public sealed class LabelPrintOperation : Gtk.PrintOperation
{
    /// <summary>
    /// Template label; its Width and Height (mm) set both the custom paper size and the grid pitch.
    /// </summary>
    readonly LabelDefinition                          definition;
    readonly LabelSheetOptions                        sheet;
    /// <summary>
    /// One entry per printed label, copies included, in print order; OnDrawPage reads this list by
    /// page and slot.
    /// </summary>
    readonly List<LabelDefinition>                    instances = [];
    /// <summary>
    /// Optional image loader passed on to the renderer; it may be null.
    /// </summary>
    readonly IImageLoader symbols;
    /// <summary>
    /// columns, rows and perPage describe the grid and are set by ConfigurePage; they start at 1,
    /// which is also the custom-paper layout.
    /// </summary>
    int columns = 1;

    readonly List<LabelPrintWarning> warnings = [];
    int rows = 1;

    int perPage = 1;

    /// <summary>
    /// SetRows must run before ConfigurePage, because the page count is derived from the number of
    /// instances.
    /// </summary>
    public LabelPrintOperation(LabelDefinition        definition,
                               LabelSheetOptions      sheet,
                               IReadOnlyList<IDictionary<string, string>>? dataSource,
                               IImageLoader? symbols = null)
    {
        this.definition = definition ?? throw new ArgumentNullException(nameof(definition));
        this.sheet = sheet ?? new LabelSheetOptions();
        this.symbols = symbols;

        SetRows(dataSource);
        ConfigurePage();
    }

    /// <summary>
    /// Warnings collected during the print.
    /// Populated while pages are drawn — read after the print completes.
    /// </summary>
    public IReadOnlyList<LabelPrintWarning> Warnings => warnings;

    void SetRows(IReadOnlyList<IDictionary<string, string>>? dataSource)
    {
        // With no data rows, a single label is resolved with a null row, so a print always has at
        // least one label.
        if(dataSource is null || dataSource.Count == 0)
        {
            instances.Add(LabelRowBinder.Resolve(definition, null));
            return;
        }

        foreach(var row in dataSource)
        {
            var resolved = LabelRowBinder.Resolve(definition, row);
            // The resolved label is added copies times as the same object; for example a copy
            // count of 3 gives three identical entries in a row.
            var copies = GetRowCopies(row);
            for(var copy = 0; copy < copies; copy++)
                instances.Add(resolved);
        }

        if(instances.Count == 0)
            instances.Add(LabelRowBinder.Resolve(definition, null));
    }

    /// <summary>
    /// Uses the row's CopiesField value when it parses as a number of at least 1, rounding up, so
    /// "2.5" gives 3; otherwise falls back to sheet.Copies, and to 1 when that is zero or negative.
    /// </summary>
    int GetRowCopies(IDictionary<string, string>? row)
    {
        // The field name is trimmed before lookup, and the value is parsed with the current
        // culture first and the invariant culture second, so both "2,5" and "2.5" can be read
        // depending on the locale.
        if(!String.IsNullOrWhiteSpace(sheet.CopiesField) &&
           row is not null &&
           row.TryGetValue(sheet.CopiesField.Trim(), out var raw) &&
           (Double.TryParse(raw, NumberStyles.Any, CultureInfo.CurrentCulture, out var value) ||
            Double.TryParse(raw, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) &&
           value >= 1)
            return (Int32)Math.Ceiling(value);

        return sheet.Copies > 0 ? sheet.Copies : 1;
    }

    void ConfigurePage()
    {
        var page = new Gtk.PageSetup
                   {
                       Orientation = sheet.Orientation == PaperOrientation.Landscape
                                         ? Gtk.PageOrientation.Landscape
                                         : Gtk.PageOrientation.Portrait
                   };

        // Custom paper is exactly one label in size, so the layout is fixed at one label per page.
        if(sheet.Paper == PaperSize.Custom)
        {
            page.PaperSize = new Gtk.PaperSize(LabelTranslations.CustomPaperName,
                                               LabelTranslations.CustomPaperDisplay,
                                               definition.Width,
                                               definition.Height,
                                               Gtk.Unit.Mm);
            columns = rows = perPage = 1;
        } else
        {
            page.PaperSize = new Gtk.PaperSize(GetPaperName(sheet.Paper));

            var pageWidth  = page.PaperSize.GetWidth(Gtk.Unit.Mm);
            var pageHeight = page.PaperSize.GetHeight(Gtk.Unit.Mm);

            // GTK reports paper dimensions without rotation, so they are swapped to follow the
            // chosen orientation before the grid is computed.
            if(sheet.Orientation == PaperOrientation.Landscape)
            {
                (pageWidth, pageHeight) = (pageHeight, pageWidth);
            }

            var usableWidth  = pageWidth  - sheet.MarginLeft - sheet.MarginRight;
            var usableHeight = pageHeight - sheet.MarginTop  - sheet.MarginBottom;

            // A gap is added to both sides of the division because n labels need only n-1 gaps;
            // for example, a usable width of 190 with 50 mm labels and 5 mm gaps gives
            // floor(195/55) = 3 columns, and Max keeps at least 1 even if the label is wider than
            // the sheet.
            columns = Math.Max(1, (Int32)Math.Floor((usableWidth  + sheet.GapX) / (definition.Width  + sheet.GapX)));
            rows = Math.Max(1, (Int32)Math.Floor((usableHeight + sheet.GapY) / (definition.Height + sheet.GapY)));
            perPage = columns * rows;
        }

        DefaultPageSetup = page;
        // The sheet's own margins place the labels, so the origin is the paper's corner.
        UseFullPage = true;
        // Settings are created if absent, then given the same paper and orientation so the print
        // dialog starts with the computed layout.
        PrintSettings ??= new Gtk.PrintSettings();
        PrintSettings.PaperSize = page.PaperSize;
        PrintSettings.Orientation = page.Orientation;

        // Ceiling division of labels by slots; for example 50 labels at 24 per page give 3 pages,
        // the last one partly filled.
        NPages = Math.Max(1, (Int32)Math.Ceiling((Double)instances.Count / perPage));
    }

    static string GetPaperName(PaperSize paper) => paper switch
                                                   {
                                                       PaperSize.A4     => LabelTranslations.PaperA4,
                                                       PaperSize.A5     => LabelTranslations.PaperA5,
                                                       PaperSize.Letter => LabelTranslations.PaperLetter,
                                                       PaperSize.Legal  => LabelTranslations.PaperLegal,
                                                       _                => LabelTranslations.PaperA4
                                                   };

    public Gtk.PrintOperationResult RunOperation(Gtk.PrintOperationAction action)
    {
        // Runs with the application's top window as the dialog parent; Warnings can be read after
        // this returns.
        return base.Run(action, ComponentHelper.TopWindow);
    }

    protected override void OnDrawPage(Gtk.PrintContext context, Int32 pageNr)
    {
        // The print context, Cairo and Pango objects and the drawing provider are all disposed
        // when the page has been drawn.
        using(context)
        using(var cairo = context.CairoContext)
        using(var pango = context.CreatePangoLayout())
        using(var provider = new DrawingProviderCairo(cairo, pango)
                             {
                                 DrawingScaleX = 1,
                                 DrawingScaleY = 1
                             })
        {
            // Device units per millimetre.
            var mmToPt = context.DpiX / 25.4;
            var renderer = new LabelRenderer(provider, symbols, mmToPt);

            // Single-label pages draw at the page origin on custom paper sized to the label, and
            // at the sheet margins otherwise.
            if(perPage == 1)
            {
                // With one label per page, the page number is also the index into instances; the
                // bounds check skips any page without a matching label.
                var index = pageNr;
                var isCustom = sheet.Paper == PaperSize.Custom;
                if(index >= 0 && index < instances.Count)
                    warnings.AddRange(renderer.RenderLabel(instances[index],
                                                           isCustom ? 0 : sheet.MarginLeft,
                                                           isCustom ? 0 : sheet.MarginTop));
                return;
            }

            // Slots are filled row by row; for example, with 3 columns, slot 7 lands in column 1,
            // row 2.
            var start = pageNr * perPage;
            for(var slot = 0; slot < perPage; slot++)
            {
                var index = start + slot;
                // Stops at the end of the list, leaving the remaining slots on the last page
                // empty.
                if(index >= instances.Count)
                    break;

                var column = slot % columns;
                var row = slot / columns;
                // Each origin steps by one label plus one gap from the sheet margin, matching the
                // pitch used to compute columns and rows.
                var originX = sheet.MarginLeft + column * (definition.Width + sheet.GapX);
                var originY = sheet.MarginTop + row * (definition.Height + sheet.GapY);

                warnings.AddRange(renderer.RenderLabel(instances[index], originX, originY));
            }
        }
    }
}
