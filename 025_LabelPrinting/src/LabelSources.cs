/*
 * Lists the label sources offered for selection, says which of them can be used and gives each a
 * translated title. IsAvailable always allows the item, first-item and partner sources, asks
 * LabelRowSource about the document source and refuses every other source. GetTitle translates
 * each known source with one shared second argument, and GetDisplayText inserts that title into a
 * translated format string.
 */
using Localization;

namespace LabelPrinting;

using Warehouse.Business.Labels;

/// <summary>
/// Label sources: the data objects a label template is bound to, with their
/// titles and availability.
/// </summary>
public static class LabelSources
{
    private const string Context = "Label source";

    /// <summary>
    /// This is the order in which the sources are offered; Audit, Project and Service are listed
    /// even though IsAvailable returns false for them.
    /// </summary>
    public static readonly LabelSource[] Selectable = new[] {
        LabelSource.Item,
        LabelSource.FirstItem,
        LabelSource.Partner,
        LabelSource.Document,
        LabelSource.Audit,
        LabelSource.Project,
        LabelSource.Service,
    };

    public static bool IsAvailable(LabelSource p)
    {
        switch (p)
        {
            case LabelSource.Item:
            case LabelSource.FirstItem:
            case LabelSource.Partner:
                return true;
            case LabelSource.Document:
                // Availability of the document source is decided by LabelRowSource at call time.
                return LabelRowSource.IsAvailable(LabelSource.Document);
            default:
                return false;
        }
    }

    public static string GetTitle(LabelSource p)
    {
        // Every known source is translated with the same second argument, while an unlisted source
        // falls back to its untranslated enum name.
        return p switch
        {
            LabelSource.Item => Warehouse.Business.Translator.GetString(StringTable.CachedString359(), StringTable.CachedString360()),
            LabelSource.FirstItem => Warehouse.Business.Translator.GetString(StringTable.CachedString361(), StringTable.CachedString360()),
            LabelSource.Partner => Warehouse.Business.Translator.GetString(StringTable.CachedString362(), StringTable.CachedString360()),
            LabelSource.Document => Warehouse.Business.Translator.GetString(StringTable.CachedString363(), StringTable.CachedString360()),
            LabelSource.Audit => Warehouse.Business.Translator.GetString(StringTable.CachedString364(), StringTable.CachedString360()),
            LabelSource.Project => Warehouse.Business.Translator.GetString(StringTable.CachedString365(), StringTable.CachedString360()),
            LabelSource.Service => Warehouse.Business.Translator.GetString(StringTable.CachedString366(), StringTable.CachedString360()),
            _ => p.ToString(),
        };
    }

    /// <summary>
    /// The translated format string receives the title as its only argument.
    /// </summary>
    public static string GetDisplayText(LabelSource p) => string.Format(Warehouse.Business.Translator.GetString(StringTable.CachedString367()), GetTitle(p));
}
