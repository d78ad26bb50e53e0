/*
 * Finds the barcode printer device to use, connects to it, prints one bound label per data record
 * (or a single unbound label when there are no records), collects the driver's warnings and
 * disconnects in every outcome. Copy counts come from a per-record field when it holds a number of
 * at least one, otherwise from the sheet options. The same file also builds the list of bindable
 * fields for a label source, pairing each field name with a caption from a static map and falling
 * back to the raw name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Devices;
using Warehouse.Business.Entities;
using Warehouse.Business.Labels;
using Warehouse.Data;

namespace LabelPrinting;

    /// <summary>Resolves the connectable barcode printer the app is configured with.</summary>
    public static class BarcodePrinting
    {
        /// <summary>The first enabled barcode printer device, or else the first barcode printer device, if any.</summary>
        public static Device? FindFirstDevice()
        {
            // An enabled device wins; with none enabled the first device of that type is used, and
            // an empty result gives null.
            var devices = Device.GetAllByType(DeviceType.BarcodePrinter);
            return devices.FirstOrDefault(d => d.Enabled) ?? devices.FirstOrDefault();
        }

        /// <summary>
        /// Queries the device list again on every read rather than caching it.
        /// </summary>
        public static bool HasDevice => FindFirstDevice() is not null;

        /// <summary>Connects that printer and prints the label, disconnecting at the end.</summary>
        public static IReadOnlyList<LabelPrintWarning> PrintLabels(
            LabelDefinition label,
            LabelSheetOptions options,
            IReadOnlyList<IDictionary<string, string>>? records)
        {
            var device = FindFirstDevice();
            // A missing device, a missing driver description or a non-barcode driver all fail
            // here, before any connection is attempted.
            if (device?.DriverInfo is null || !device.DriverInfo.IsBarcodePrinterDriver)
            {
                throw new InvalidOperationException(Translator.GetString("BarcodePrinterNotConfigured"));
            }

            var connected = BusinessDomain.DeviceManager.ConnectDevice(device);
            if (connected is not IBarcodePrinterController printer)
            {
                // The connection is released before throwing, so the device manager is not left
                // holding a connection this method cannot use.
                BusinessDomain.DeviceManager.DisconnectDevice(connected);
                throw new InvalidOperationException(Translator.GetString("BarcodePrinterDriverUnavailable"));
            }

            // Math.Round uses round-half-to-even by default, so a gap of 2.5 becomes 2 and 3.5
            // becomes 4.
            var gap = (int)Math.Round(options.GapY);
            var warnings = new List<LabelPrintWarning>();
            try
            {
                // With no records the label is resolved against a null row and printed once; the
                // copy count is clamped to at least one (Copies 0 gives 1), and CopiesField is not
                // consulted on this path.
                if (records is null || records.Count == 0)
                {
                    warnings.AddRange(printer.PrintLabel(
                        LabelRowBinder.Resolve(label, null), gap, Math.Max(1, options.Copies)));
                    // Returning inside the try still runs the finally block, so the device is
                    // disconnected here too.
                    return warnings;
                }

                // One print call per record, each with its own copy count, with warnings appended
                // in record order.
                foreach (var row in records)
                {
                    // Bind the label onto this record before printing it.
                    warnings.AddRange(printer.PrintLabel(LabelRowBinder.Resolve(label, row), gap, Copies(options, row)));
                }
            }
            finally
            {
                // Runs even when a print call throws, so a failed job never leaves the printer
                // connected.
                BusinessDomain.DeviceManager.DisconnectDevice(connected);
            }

            return warnings;
        }

        /// <summary>
        /// The field named by CopiesField (trimmed) is parsed in the current culture, then in the
        /// invariant culture; values of 1 or more are rounded up ("2.3" gives 3). A missing field,
        /// unparsable text or a value below 1 ("0.5") falls back to options.Copies, itself raised
        /// to 1 when zero or negative.
        /// </summary>
        private static int Copies(LabelSheetOptions options, IDictionary<string, string>? row)
        {
            if (!string.IsNullOrWhiteSpace(options.CopiesField)
                && row is not null
                && row.TryGetValue(options.CopiesField.Trim(), out var value)
                && (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out var n)
                    || double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out n))
                && n >= 1)
            {
                return (int)Math.Ceiling(n);
            }

            return options.Copies <= 0 ? 1 : options.Copies;
        }
    }

/// <summary>A field's technical name paired with how it should read in the field list.</summary>
public sealed class LabelField(string name, string caption)
{
    public string Name { get; } = name;
    public string Caption { get; } = caption;
}

/// <summary>The catalogue of bindable data fields with their display captions.</summary>
public static class LabelFieldCatalog
{
    /// <summary>
    /// Maps field names to display captions; entries whose key and value come from the same call
    /// show the name unchanged. Indexer-style initializers overwrite on a repeated key instead of
    /// throwing.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, string> Captions =
        new System.Collections.Generic.Dictionary<string, string>
        {
            [StringTable.CachedString108()] = StringTable.CachedString108(),
            [StringTable.CachedString109()] = StringTable.CachedString110(),
            [StringTable.CachedString111()] = StringTable.CachedString111(),
            [StringTable.CachedString112()] = StringTable.CachedString73(),
            [StringTable.CachedString113()] = StringTable.CachedString114(),
            [StringTable.CachedString115()] = StringTable.CachedString116(),
            [StringTable.CachedString117()] = StringTable.CachedString118(),
            [StringTable.CachedString119()] = StringTable.CachedString120(),
            [StringTable.CachedString121()] = StringTable.CachedString122(),
            [StringTable.CachedString123()] = StringTable.CachedString123(),
            [StringTable.CachedString124()] = StringTable.CachedString124(),
            [StringTable.CachedString125()] = StringTable.CachedString126(),
            [StringTable.CachedString127()] = StringTable.CachedString128(),
            [StringTable.CachedString129()] = StringTable.CachedString130(),
            [StringTable.CachedString131()] = StringTable.CachedString132(),
            [StringTable.CachedString133()] = StringTable.CachedString134(),
            [StringTable.CachedString135()] = StringTable.CachedString136(),
            [StringTable.CachedString137()] = StringTable.CachedString137(),
            [StringTable.CachedString138()] = StringTable.CachedString138(),
            [StringTable.CachedString139()] = StringTable.CachedString140(),
            [StringTable.CachedString141()] = StringTable.CachedString142(),
            [StringTable.CachedString143()] = StringTable.CachedString143(),
            [StringTable.CachedString144()] = StringTable.CachedString144(),
            [StringTable.CachedString145()] = StringTable.CachedString145(),
            [StringTable.CachedString146()] = StringTable.CachedString146(),
            [StringTable.CachedString147()] = StringTable.CachedString148(),
            [StringTable.CachedString149()] = StringTable.CachedString150(),
            [StringTable.CachedString151()] = StringTable.CachedString151(),
            [StringTable.CachedString152()] = StringTable.CachedString153(),
            [StringTable.CachedString154()] = StringTable.CachedString155(),
            [StringTable.CachedString156()] = StringTable.CachedString157(),
            [StringTable.CachedString158()] = StringTable.CachedString159(),
            [StringTable.CachedString160()] = StringTable.CachedString161(),
            [StringTable.CachedString162()] = StringTable.CachedString163(),
            [StringTable.CachedString164()] = StringTable.CachedString165(),
            [StringTable.CachedString166()] = StringTable.CachedString167(),
            [StringTable.CachedString168()] = StringTable.CachedString168(),
            [StringTable.CachedString169()] = StringTable.CachedString169(),
            [StringTable.CachedString170()] = StringTable.CachedString171(),
            [StringTable.CachedString172()] = StringTable.CachedString173(),
            [StringTable.CachedString174()] = StringTable.CachedString175(),
            [StringTable.CachedString176()] = StringTable.CachedString176(),
            [StringTable.CachedString73()] = StringTable.CachedString73(),
            [StringTable.CachedString177()] = StringTable.CachedString177(),
            [StringTable.CachedString178()] = StringTable.CachedString178(),
            [StringTable.CachedString179()] = StringTable.CachedString179(),
            [StringTable.CachedString180()] = StringTable.CachedString180(),
            [StringTable.CachedString181()] = StringTable.CachedString181(),
            [StringTable.CachedString182()] = StringTable.CachedString182(),
        };

    /// <summary>The source's fields, each with its display caption, in the order the source lists them.</summary>
    public static System.Collections.Generic.IReadOnlyList<LabelField> BuildFieldList(LabelSource source)
    {
        var list = new System.Collections.Generic.List<LabelField>();
        foreach (var name in Warehouse.Business.Labels.LabelRowSource.Fields(source))
        {
            // Names with no caption entry are shown as the name itself; the source's order is kept
            // and repeated names are not removed.
            list.Add(new LabelField(name, Captions.TryGetValue(name, out var caption) ? caption : name));
        }

        return list;
    }
}
