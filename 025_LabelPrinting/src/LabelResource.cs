/*
 * Builds a sorted catalog of the label files embedded as manifest resources in this assembly, and
 * serves their bytes on request. Load runs once, on the first read of All. It reads an embedded
 * JSON table into a case-insensitive map from file name to name and group. It then walks the
 * manifest, cuts each label resource name down to its file name, and pairs that file with its
 * table entry or with a fallback. GroupRank orders both the list and the Groups sequence by
 * position in GroupOrder. ReadResource finds a resource by file-name suffix and keeps its bytes,
 * or a miss, in a shared cache.
 */
using Localization;

namespace LabelPrinting;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Warehouse.Business;
using Warehouse.Business.Labels;

/// <summary>
/// An embedded label resource: its file name, display name and group.
/// </summary>
public sealed class LabelResource
{
    public string File
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public string Group
    {
        get;
        set;
    }

    /// <summary>
    /// Appends File to a fixed prefix from the string table and does nothing else to the file name.
    /// </summary>
    public string Address => StringTable.CachedString368() + File;
}

/// <summary>
/// The label resources embedded in this assembly. Name/Group metadata comes
/// from an embedded library table; resources without an entry get their own
/// group.
/// </summary>
public static class EmbeddedLabelCatalog
{
    private const string Marker = ".Symbols.";

    /// <summary>
    /// Rank list for GroupRank, with 10 entries: a group's index here is its sort key, and any
    /// group not listed ranks 10 and so follows all of them.
    /// </summary>
    private static readonly string[] GroupOrder = new[] {
        StringTable.CachedString369(), StringTable.CachedString370(), StringTable.CachedString371(),
        StringTable.CachedString372(), StringTable.CachedString373(), StringTable.CachedString375(),
        StringTable.CachedString376(), StringTable.CachedString374(), StringTable.CachedString377(),
        StringTable.CachedString395(),
    };

    private static readonly Assembly Asm = typeof(EmbeddedLabelCatalog).Assembly;

    /// <summary>
    /// File names are compared ignoring case. A null value records that no resource matched, so a
    /// missing file also costs only one manifest scan.
    /// </summary>
    private static readonly Dictionary<string, byte[]> BytesCache = new(StringComparer.OrdinalIgnoreCase);

    private static List<LabelResource> all;

    /// <summary>
    /// Load runs on the first read and later reads return the same list; if Load throws, all stays
    /// null and the next read tries again.
    /// </summary>
    public static IReadOnlyList<LabelResource> All => all ?? (all = Load());

    /// <summary>
    /// Groups in display order: the known groups first in their fixed order,
    /// any other group after them.
    /// </summary>
    public static IEnumerable<string> Groups => All.Select(p => p.Group).Distinct().OrderBy(GroupRank);

    /// <summary>
    /// Exact, case-sensitive match on Group; the order of All is kept, so the results stay sorted
    /// by translated name.
    /// </summary>
    public static IEnumerable<LabelResource> FilterByGroup(string p) => All.Where(q => q.Group == p);

    public static byte[] ReadResource(string p)
    {
        // Null or empty input returns null without touching the cache.
        if (string.IsNullOrEmpty(p))
        {
            return null;
        }
        if (BytesCache.TryGetValue(p, out var bytes))
        {
            return bytes;
        }
        // Takes the first manifest name that ends with the separator Load cuts at plus the file
        // name, ignoring case, so the match has to start at that separator rather than inside a
        // longer file name.
        string name = Asm.GetManifestResourceNames().FirstOrDefault(q => q.EndsWith(StringTable.CachedString393() + p, StringComparison.OrdinalIgnoreCase));
        byte[] value = null;
        if (name != null)
        {
            using (var d = Asm.GetManifestResourceStream(name))
            using (var ms = new MemoryStream())
            {
                d.CopyTo(ms);
                value = ms.ToArray();
            }
        }
        // Misses are stored as null too, so HasResource on an absent file answers from the cache
        // after its first call.
        BytesCache[p] = value;
        return value;
    }

    /// <summary>
    /// Reads and caches the whole resource just to test whether it exists.
    /// </summary>
    public static bool HasResource(string p) => ReadResource(p) != null;

    /// <summary>Translated title of a resource group.</summary>
    public static string GroupTitle(string p)
    {
        // Ordinal string comparisons against nine of the ten keys in GroupOrder; the tenth key and
        // any other group fall through to the shared title at the end.
        if (p == StringTable.CachedString369())
        {
            return Translator.GetString(StringTable.CachedString378());
        }
        if (p == StringTable.CachedString370())
        {
            return Translator.GetString(StringTable.CachedString379());
        }
        if (p == StringTable.CachedString371())
        {
            return Translator.GetString(StringTable.CachedString380());
        }
        if (p == StringTable.CachedString372())
        {
            return Translator.GetString(StringTable.CachedString381());
        }
        if (p == StringTable.CachedString373())
        {
            return Translator.GetString(StringTable.CachedString382());
        }
        if (p == StringTable.CachedString375())
        {
            return Translator.GetString(StringTable.CachedString383());
        }
        if (p == StringTable.CachedString376())
        {
            return Translator.GetString(StringTable.CachedString384());
        }
        if (p == StringTable.CachedString374())
        {
            return Translator.GetString(StringTable.CachedString385());
        }
        if (p == StringTable.CachedString377())
        {
            return Translator.GetString(StringTable.CachedString386());
        }
        // Fallback for every group not matched above, including groups named only in the metadata
        // table.
        return Translator.GetString(StringTable.CachedString387());
    }

    private static List<LabelResource> Load()
    {
        // Metadata from the library's Name/Group table keyed by the file
        // name; resources without an entry get their own group.
        var meta = new Dictionary<string, (string Name, string Group)>(StringComparer.OrdinalIgnoreCase);
        // The metadata table is the first resource whose name ends with a fixed suffix; without
        // it, every resource gets its file name and the fallback group.
        string library = Asm.GetManifestResourceNames().FirstOrDefault(p => p.EndsWith(StringTable.CachedString499(), StringComparison.OrdinalIgnoreCase));
        if (library != null)
        {
            // If parsing fails partway, the entries added before the failure stay in meta.
            try
            {
                using (var stream = Asm.GetManifestResourceStream(library))
                using (var doc = JsonDocument.Parse(stream))
                {
                    // Expects an array property on the root, each element giving a file key, a
                    // name and a group; a later element with the same key overwrites an earlier
                    // one.
                    foreach (var item in doc.RootElement.GetProperty(StringTable.CachedString388()).EnumerateArray())
                    {
                        // A null key becomes the empty string, and Name or Group stay null if
                        // their JSON values are null.
                        meta[item.GetProperty(StringTable.CachedString389()).GetString() ?? string.Empty] = (item.GetProperty(StringTable.CachedString390()).GetString(), item.GetProperty(StringTable.CachedString391()).GetString());
                    }
                }
            }
            catch
                // A broken library file degrades the metadata, not the catalog.
            {
            }
        }
        var list = new List<LabelResource>();
        foreach (string name in Asm.GetManifestResourceNames())
        {
            // Only resources whose names end with the label suffix become catalog entries.
            if (!name.EndsWith(StringTable.CachedString392(), StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            // The last occurrence of the separator is used, so for a name of the form x +
            // separator + y + separator + z the file is z; names without the separator are
            // skipped.
            int separator = name.LastIndexOf(StringTable.CachedString393(), StringComparison.Ordinal);
            if (separator < 0)
            {
                continue;
            }
            string file = name.Substring(separator + StringTable.CachedString393().Length);
            // Entries without metadata use the file name minus its extension as Name, plus a fixed
            // fallback group.
            list.Add(meta.TryGetValue(file, out var info) ? new LabelResource {
                File = file,
                Name = info.Name,
                Group = info.Group,
            } : new LabelResource {
                File = file,
                Name = Path.GetFileNameWithoutExtension(file),
                Group = StringTable.CachedString394(),
            });
        }
        // Sorts by group rank, then by translated name in the current culture ignoring case;
        // OrderBy is stable, so ties keep manifest order.
        return list
            .OrderBy(p => GroupRank(p.Group))
            .ThenBy(p => Translator.GetString(p.Name), StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    private static int GroupRank(string p)
    {
        // Array.IndexOf uses default string equality, so a group differing only in case gets the
        // unknown rank.
        int i = Array.IndexOf(GroupOrder, p);
        return i >= 0 ? i : GroupOrder.Length;
    }
}
