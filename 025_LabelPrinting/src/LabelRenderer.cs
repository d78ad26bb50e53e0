/*
 * Draws a label definition through a drawing provider. Label coordinates are millimetres,
 * multiplied by u to reach device units, and the label is placed at an origin the caller gives.
 * RenderLabel paints the optional background and border, then passes each non-null element to
 * DrawElement. DrawElement wraps a rotated element in a quarter-turn transform about its centre
 * and dispatches on its lower-cased type to text, barcode, image, line, rectangle or ellipse
 * drawing. Elements that cannot be drawn, such as an unknown type, an unmapped symbology, invalid
 * barcode data or a missing image, become entries in the returned warning list, and drawing
 * carries on with the next element.
 */
using Cairo;
using Localization;
using Warehouse.Business.Labels;
using Warehouse.Component.Barcodes;
using Warehouse.Component.Documenting;

namespace LabelPrinting
{
    /// <summary>
    /// Draws a <see cref="LabelDefinition"/> onto a drawing provider, scaling its millimetres by
    /// a device-units-per-millimetre factor, and reports the elements it could not draw.
    /// </summary>
    public sealed class LabelRenderer
    {
        const double PxPerMm = 96.0 / 25.4;

        static readonly Cairo.Color Black = new Cairo.Color(0, 0, 0);
        static readonly Cairo.Color Transparent = new Cairo.Color(0, 0, 0, 0);

        readonly IDrawingProvider provider;
        readonly IImageLoader symbols;
        /// <summary>
        /// Device units per millimetre, applied to every position, size and stroke width; font
        /// sizes are passed on unscaled. E.g. with u = 96/25.4, about 3.78, a 50 mm wide label
        /// spans about 189 units.
        /// </summary>
        readonly double u;

        /// <summary>
        /// <paramref name="u"/> is device units per printed mm; a value that is not positive
        /// falls back to 1.
        /// </summary>
        public LabelRenderer(IDrawingProvider provider, IImageLoader symbols = null, double u = 1)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(StringTable.CachedString313());
            this.symbols = symbols;
            // Zero or a negative factor would collapse or mirror every coordinate, so 1 is used
            // instead.
            this.u = u > 0 ? u : 1;
        }

        /// <summary>
        /// Draws <paramref name="d"/> with its (0,0) at
        /// <c>(<paramref name="originMmX"/>·u, <paramref name="originMmY"/>·u)</c> and returns the
        /// warnings for the elements it could not honour.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<LabelPrintWarning> RenderLabel(
            LabelDefinition d, double originMmX, double originMmY)
        {
            var warnings = new System.Collections.Generic.List<LabelPrintWarning>();
            // A null definition draws nothing and reports no warnings.
            if (d == null)
                return warnings;

            // Painted first, so elements sit on top of it. The fallback is transparent, so an
            // unparsable background paints nothing visible.
            if (!string.IsNullOrEmpty(d.Background))
                provider.FillRectangle(originMmX * u, originMmY * u, d.Width * u, d.Height * u, Color(d.Background, Transparent));

            // A 0.2 mm outline drawn inside the label edge; an unparsable colour falls back to
            // black.
            if (!string.IsNullOrEmpty(d.Border))
                provider.DrawInsetRectangle(originMmX * u, originMmY * u, d.Width * u, d.Height * u,
                    0.2 * u, Color(d.Border, Black));

            // Elements are drawn in list order, so later ones paint over earlier ones.
            if (d.Elements != null)
                foreach (var el in d.Elements)
                    if (el != null)
                        DrawElement(el, originMmX, originMmY, warnings);

            return warnings;
        }

        void DrawElement(LabelElement el, double originMmX, double originMmY, System.Collections.Generic.List<LabelPrintWarning> warnings)
        {
            var box = new RectangleD(
                (originMmX + el.X) * u, (originMmY + el.Y) * u,
                el.Width * u, el.Height * u);
            // Default 0.3 mm when the element gives no positive width.
            double strokeW = (el.StrokeWidth > 0 ? el.StrokeWidth : 0.3) * u;

            // Rounds to the nearest quarter turn and folds the result into 0–3, negatives
            // included. E.g. -90 gives -1, and (-1 % 4 + 4) % 4 = 3, the same as 270. A 135-degree
            // rotation gives Math.Round(1.5) = 2 under the default rounding to even.
            int quarter = ((int)System.Math.Round(el.Rotation / 90.0) % 4 + 4) % 4;
            // Rotates about the element's centre, so its box keeps its place on the label.
            if (quarter != 0)
                provider.PushTransform(box.X + box.Width / 2, box.Y + box.Height / 2, quarter);

            try
            {
                string type = (el.Type ?? string.Empty).ToLowerInvariant();
                // The type is compared lower-cased, so the casing used in the definition does not
                // matter; three names all lead to text drawing.
                if (type == StringTable.CachedString5() || type == StringTable.CachedString231() || type == StringTable.CachedString232())
                {
                    DrawText(el, box);
                }
                else if (type == StringTable.CachedString74())
                {
                    DrawSymbol(el, box, warnings);
                }
                else if (type == StringTable.CachedString233())
                {
                    DrawImage(el, box, warnings);
                }
                else if (type == StringTable.CachedString80())
                {
                    // Runs from the box's top-left corner to its bottom-right, so a zero-height
                    // box gives a horizontal line.
                    provider.DrawLine(box.X, box.Y, box.X + box.Width, box.Y + box.Height,
                        strokeW, Color(el.Stroke, Black));
                }
                else if (type == StringTable.CachedString235())
                {
                    // The fill is drawn only when Fill is set. The outline needs both a positive
                    // StrokeWidth and a Stroke colour, so the 0.3 mm default alone adds no
                    // outline.
                    if (!string.IsNullOrEmpty(el.Fill))
                        provider.FillRectangle(box.X, box.Y, box.Width, box.Height, Color(el.Fill, Black));
                    if (el.StrokeWidth > 0 && !string.IsNullOrEmpty(el.Stroke))
                        provider.DrawInsetRectangle(box.X, box.Y, box.Width, box.Height, strokeW, Color(el.Stroke, Black));
                }
                else if (type == StringTable.CachedString234())
                {
                    if (!string.IsNullOrEmpty(el.Fill))
                        provider.FillEllipse(box.X, box.Y, box.Width, box.Height, Color(el.Fill, Black));
                    if (el.StrokeWidth > 0 && !string.IsNullOrEmpty(el.Stroke))
                        provider.DrawEllipse(box.X, box.Y, box.Width, box.Height, strokeW, Color(el.Stroke, Black));
                }
                else
                {
                    // Reports the element's type, or a placeholder when it has none, and skips the
                    // element.
                    warnings.Add(new LabelPrintWarning(StringTable.CachedString314(), el.Type ?? StringTable.CachedString315()));
                }
            }
            finally
            {
                // Runs in finally, so a push is matched by a pop even when drawing throws, and
                // later elements are not drawn rotated.
                if (quarter != 0)
                    provider.PopTransform();
            }
        }

        void DrawText(LabelElement el, RectangleD box)
        {
            string text = el.Text ?? string.Empty;
            if (text.Length == 0)
                return;

            // Size in points, 8 by default.
            var font = new ObjectFont
            {
                Size = (float)(el.FontSize > 0 ? el.FontSize : 8),
                Bold = el.Bold,
                Italic = el.Italic,
                Underline = el.Underline,
            };
            if (!string.IsNullOrEmpty(el.FontFamily))
                font.Name = el.FontFamily;

            var align = Horizontal(el.Align);

            var layout = box;
            string va = (el.VAlign ?? string.Empty).ToLowerInvariant();
            // For two vertical alignment values, the text is measured, wrapped at the box width,
            // and the spare height goes either all above the text or half above it. E.g. a box 20
            // tall with text 8 tall moves the text down 12 or 6. Text as tall as the box or taller
            // stays at the top.
            if (va == StringTable.CachedString274() || va == StringTable.CachedString275())
            {
                var size = provider.MeasureString(text, font, box.Width);
                double slack = box.Height - size.Height;
                if (slack > 0)
                    layout = new RectangleD(box.X, box.Y + (va == StringTable.CachedString275() ? slack : slack / 2), box.Width, size.Height);
            }

            provider.DrawString(layout, text, Color(el.Colour, Black), font,
                System.Drawing.StringTrimming.None, align, true, true);
        }

        void DrawSymbol(LabelElement el, RectangleD box, System.Collections.Generic.List<LabelPrintWarning> warnings)
        {
            // A symbology with no barcode type mapping is reported and not drawn.
            var type = BarcodeMapping.ToBarcodeType(el.Symbology);
            if (type == null)
            {
                warnings.Add(new LabelPrintWarning(StringTable.CachedString316(), el.Symbology.ToString()));
                return;
            }

            string data = el.Text ?? string.Empty;
            var fore = Color(el.Colour, Black);

            var gen = new BarCodeGenerator(new BarCodeSettings
            {
                Type = type.Value,
                Data = data,
                Unit = BarCodeUnit.Millimetre,
            });

            // Data the generator rejects is reported with the generator's own message instead of
            // being drawn.
            if (!gen.Validate(out string problem))
            {
                warnings.Add(new LabelPrintWarning(StringTable.CachedString317(), problem));
                return;
            }

            // Any exception while drawing the barcode is turned into a warning. Bars already
            // painted before the failure are not undone.
            try
            {
                if (BarCodeGenerator.IsMatrix(type.Value))
                    DrawMatrix(gen, box, fore);
                else
                    DrawLinear(gen, el, box, fore, warnings);
            }
            catch (System.Exception ex)
            {
                warnings.Add(new LabelPrintWarning(StringTable.CachedString317(), ex.Message));
            }
        }

        void DrawLinear(BarCodeGenerator gen, LabelElement el, RectangleD box, Cairo.Color fore,
                        System.Collections.Generic.List<LabelPrintWarning> warnings)
        {
            // modules marks the dark modules in order. guard, when not null, flags the modules
            // whose bars extend lower, and quiet is the blank margin in modules on each side.
            var modules = gen.LinearModules(out var guard, out int quiet);
            // The width in modules, margins included. E.g. 95 modules with a quiet zone of 10
            // gives 115, so each module is box.Width / 115 units wide.
            int span = modules.Length + quiet * 2;
            if (span <= 0)
                return;

            // The symbology was already mapped in DrawSymbol, so .Value does not meet a null here.
            string caption = el.ShowText
                ? BarCodeGenerator.HumanReadable(BarcodeMapping.ToBarcodeType(el.Symbology).Value, el.Text ?? string.Empty)
                : string.Empty;

            var capFont = new ObjectFont();
            if (!string.IsNullOrEmpty(el.FontFamily))
                capFont.Name = el.FontFamily;

            double capHeight = 0;
            if (caption.Length > 0)
            {
                // Measure at 10 pt, then scale so the caption fits both the width and its share of the height.
                capFont.Size = 10;
                // The 20-times width keeps the measurement on one line.
                var size = provider.MeasureString(caption, capFont, box.Width * 20);
                double fitWidth = box.Width * 0.92;
                double fitHeight = box.Height * 0.28;
                // Each candidate size scales 10 pt by target over measured. E.g. a box 40 by 15
                // with the caption measuring 50 by 5 at 10 pt gives 10·36.8/50 = 7.36 by width and
                // 10·4.2/5 = 8.4 by height, so 7.36 pt is used; 3 pt is the floor.
                double byWidth = 10 * fitWidth / System.Math.Max(size.Width, 0.1);
                double byHeight = 10 * fitHeight / System.Math.Max(size.Height, 0.1);
                capFont.Size = (float)System.Math.Max(3, System.Math.Min(byWidth, byHeight));
                // The caption band never takes more than half the box height.
                capHeight = System.Math.Min(provider.MeasureString(caption, capFont, box.Width * 20).Height,
                                            box.Height * 0.5);
            }

            double barsHeight = box.Height - capHeight;
            double module = box.Width / span;
            // Guard bars run down into the caption band by the smaller of 60% of the caption
            // height and 12% of the bar height; without guard flags they run zero extra.
            double guardExtra = guard != null ? System.Math.Min(capHeight * 0.6, barsHeight * 0.12) : 0;

            for (int i = 0; i < modules.Length; i++)
            {
                if (!modules[i])
                    continue;
                // Offsetting by quiet leaves the left margin blank, and the right margin comes
                // from the same share of span.
                double x = box.X + (quiet + i) * module;
                double h = barsHeight + (guard != null && guard[i] ? guardExtra : 0);
                provider.FillRectangle(x, box.Y, module, h, fore);
            }

            if (capHeight > 0)
            {
                // The caption band is the bottom capHeight of the box, directly under the normal
                // bars.
                var capRect = new RectangleD(box.X, box.Y + box.Height - capHeight, box.Width, capHeight);
                provider.DrawString(capRect, caption, fore, capFont, System.Drawing.StringTrimming.None,
                    HorizontalAlignment.Center, false, false);
            }
        }

        void DrawMatrix(BarCodeGenerator gen, RectangleD box, Cairo.Color fore)
        {
            var dots = gen.MatrixModules(out int quiet);
            int rows = dots.GetLength(0);
            int cols = dots.GetLength(1);
            // The longer side plus both margins sets the module size, which keeps modules square.
            // E.g. a 21×21 symbol with a quiet zone of 4 in a 20×30 box gives 29 and a module of
            // 20/29.
            int span = System.Math.Max(rows, cols) + quiet * 2;
            if (span <= 0)
                return;

            // Square modules, centred, in the element's own box.
            double module = System.Math.Min(box.Width, box.Height) / span;
            // The leftover space on each axis is split evenly, which centres the symbol; the quiet
            // zone is left blank.
            double x0 = box.X + (box.Width - cols * module) / 2;
            double y0 = box.Y + (box.Height - rows * module) / 2;

            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    if (dots[r, c])
                        provider.FillRectangle(x0 + c * module, y0 + r * module, module, module, fore);
        }

        void DrawImage(LabelElement el, RectangleD box, System.Collections.Generic.List<LabelPrintWarning> warnings)
        {
            // Without an image loader or an image name, the element is reported and skipped.
            if (symbols == null || string.IsNullOrWhiteSpace(el.Image))
            {
                warnings.Add(new LabelPrintWarning(StringTable.CachedString318(), el.Image ?? StringTable.CachedString315()));
                return;
            }

            var pixbuf = symbols.LoadPixbuf(el.Image);
            if (pixbuf == null)
            {
                warnings.Add(new LabelPrintWarning(StringTable.CachedString318(), el.Image));
                return;
            }

            // Full source rectangle scaled to the element's own box.
            var sr = new RectangleD(0, 0, pixbuf.Width, pixbuf.Height);
            // Stretch fills the element's box whatever the image's aspect ratio.
            provider.DrawImage(pixbuf, box, sr, SizeMode.Stretch);
        }

        /// <summary>
        /// Two values are recognised; anything else, null included, aligns left.
        /// </summary>
        static HorizontalAlignment Horizontal(string align)
        {
            string a = (align ?? string.Empty).ToLowerInvariant();
            if (a == StringTable.CachedString270())
                return HorizontalAlignment.Center;
            if (a == StringTable.CachedString271())
                return HorizontalAlignment.Right;
            return HorizontalAlignment.Left;
        }

        /// <summary>
        /// Turns a CSS-like string into a Cairo colour. Blank input returns the fallback. A string
        /// with the functional prefix is parsed by hand, and anything else goes through the HTML
        /// hex parser after the three-digit shorthand is expanded.
        /// </summary>
        static Cairo.Color Color(string css, Cairo.Color fallback)
        {
            if (string.IsNullOrWhiteSpace(css))
                return fallback;

            string s = css.Trim();
            Cairo.Color parsed;
            if (s.StartsWith(StringTable.CachedString319(), System.StringComparison.OrdinalIgnoreCase))
            {
                int open = s.IndexOf('(');
                int close = s.IndexOf(')');
                if (open >= 0 && close > open)
                {
                    // Red, green and blue are read on a 0–255 scale and divided by 255. E.g. 255,
                    // 128 and 0 give 1.0, about 0.502 and 0.
                    var parts = s.Substring(open + 1, close - open - 1).Split(',');
                    if (parts.Length >= 3 &&
                        double.TryParse(parts[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double r) &&
                        double.TryParse(parts[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double g) &&
                        double.TryParse(parts[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double b))
                    {
                        double a = 1;
                        // A fourth part is taken as alpha unchanged. When it does not parse,
                        // TryParse leaves a at 0.
                        if (parts.Length >= 4)
                            double.TryParse(parts[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out a);
                        return new Cairo.Color(r / 255.0, g / 255.0, b / 255.0, a);
                    }
                }
                // Missing parentheses, fewer than three parts or an unparsable channel all give
                // the fallback.
                return fallback;
            }

            // Expand the #rgb shorthand before parsing.
            if (s.Length == 4 && s[0] == '#')
                s = StringTable.CachedString320() + s[1] + s[1] + s[2] + s[2] + s[3] + s[3];

            // E.g. the digits 1a2 become 11aa22 behind the table prefix before this parse.
            parsed = Warehouse.Component.CairoExtensions.FromHTMLColor(s);
            // A result with all four channels zero is treated as no colour, so it gives the
            // fallback; this includes a hex value that spells out fully transparent black.
            return parsed.R == 0 && parsed.G == 0 && parsed.B == 0 && parsed.A == 0 ? fallback : parsed;
        }
    }
}
