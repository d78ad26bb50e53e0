/*
 * Produces one dictionary from field name to sample value for a label source, so a template can be
 * shown filled with data. The item sources read the first stored item through
 * LabelRowSource.ItemRow, or take the fixed SampleItemRow when no items exist. For the first-item
 * source, Today then edits that same dictionary in place. The partner path falls through to the
 * placeholder mapping only when there are no partners at all. The placeholder mapping wraps each
 * field name from LabelRowSource.Fields in two fixed strings.
 */
using Localization;

namespace LabelPrinting;

using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Business.Entities;
using Warehouse.Business.Labels;

/// <summary>
/// Sample data rows for a label template, by label source.
/// </summary>
public static class LabelRowBuilder
{
    // Item sources take the first item, and the first-item source also gets
    // the date defaults. The partner source takes the first partner that is
    // not the default one. Every other source lists its fields with
    // placeholder values.
    public static IDictionary<string, string> GetRows(LabelSource p)
    {
        switch (p)
        {
            case LabelSource.Item:
            case LabelSource.FirstItem:
                var t = Item.GetAll().FirstOrDefault();
                // The returned dictionary is the one Today edits in place for the first-item
                // source.
                var u = t != null ? LabelRowSource.ItemRow(t, new LabelPricing(-1)) : SampleItemRow();
                if (p == LabelSource.FirstItem)
                {
                    Today(u);
                }
                return u;
            case LabelSource.Partner:
                var v = Partner.GetAll();
                long w = Partner.GetDefaultId();
                // Falls back to the first partner when every partner has the default id, so a lone
                // default partner still yields a real row instead of placeholders.
                var x = v.FirstOrDefault(partner => partner.Id != w) ?? v.FirstOrDefault();
                if (x != null)
                {
                    return LabelRowSource.PartnerRow(x);
                }
                // Reached only when the partner list is empty.
                break;
        }
        // Each field maps to its own name wrapped by two fixed strings; duplicate field names from
        // Fields would make ToDictionary throw.
        return LabelRowSource.Fields(p).ToDictionary(a => a, q => StringTable.CachedString497() + q + StringTable.CachedString498());
    }

    private static void Today(IDictionary<string, string> p)
    {
        // The first date field is set only when it is missing or empty, so a real value from the
        // item is kept.
        if (!p.ContainsKey(StringTable.CachedString137()) || p[StringTable.CachedString137()] == string.Empty)
        {
            p[StringTable.CachedString137()] = StringTable.CachedString322();
        }
        // The second field keeps any non-empty value and otherwise gets a default; unlike the
        // first, it is always written.
        p.TryGetValue(StringTable.CachedString138(), out string q);
        p[StringTable.CachedString138()] = q is { Length: > 0 } ? q : StringTable.CachedString323();
        // This field is overwritten every time, and the next line writes today's date using a
        // fixed pattern in the current culture.
        p[StringTable.CachedString139()] = StringTable.CachedString324();
        p[StringTable.CachedString141()] = DateTime.Today.ToString(StringTable.CachedString325(), System.Globalization.CultureInfo.CurrentCulture);
    }

    // Item columns with sample values, used when there is no item
    private static IDictionary<string, string> SampleItemRow() => new Dictionary<string, string> {
        [StringTable.CachedString108()] = StringTable.CachedString326(),
        [StringTable.CachedString109()] = string.Empty,
        [StringTable.CachedString111()] = StringTable.CachedString327(),
        [StringTable.CachedString112()] = StringTable.CachedString328(),
        [StringTable.CachedString113()] = string.Empty,
        [StringTable.CachedString115()] = string.Empty,
        [StringTable.CachedString117()] = StringTable.CachedString329(),
        [StringTable.CachedString119()] = string.Empty,
        [StringTable.CachedString121()] = string.Empty,
        [StringTable.CachedString123()] = StringTable.CachedString330(),
        [StringTable.CachedString124()] = StringTable.CachedString331(),
        [StringTable.CachedString311()] = StringTable.CachedString331(),
        [StringTable.CachedString137()] = StringTable.CachedString322(),
        [StringTable.CachedString138()] = string.Empty,
        [StringTable.CachedString139()] = StringTable.CachedString324(),
        [StringTable.CachedString141()] = DateTime.Today.ToString(StringTable.CachedString325(), System.Globalization.CultureInfo.CurrentCulture),
        [StringTable.CachedString125()] = StringTable.CachedString332(),
        [StringTable.CachedString127()] = StringTable.CachedString333(),
        [StringTable.CachedString129()] = StringTable.CachedString334(),
        [StringTable.CachedString133()] = StringTable.CachedString335(),
        [StringTable.CachedString135()] = StringTable.CachedString336(),
        [StringTable.CachedString131()] = StringTable.CachedString337(),
    };
}
