using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Warehouse.Business.Labels;

namespace LabelPrinting;

/// <summary>
/// Renders a label image reference into a drawable <see cref="Pixbuf"/>; the result is
/// cached and reused across the many sticker repaints.
/// </summary>
public sealed class LabelImageLoader : IImageLoader
{
    private readonly Dictionary<string, Pixbuf> cache = new Dictionary<string, Pixbuf>();

    /// <summary>The raw image bytes for a reference: the embedded resource named by its last
    /// path segment, else the <see cref="LabelSymbol"/> whose id the reference holds.</summary>
    public static byte[] LoadBytes(string dataUrl)
    {
        // Null, empty and whitespace references give no bytes.
        if (string.IsNullOrWhiteSpace(dataUrl)) { return null; }

        try
        {
            int slash = dataUrl.LastIndexOf('/');
            // Only the part after the last '/' names the embedded resource, so "a/b/logo" looks up
            // "logo".
            byte[] bytes = EmbeddedLabelCatalog.ReadResource(slash >= 0 ? dataUrl.Substring(slash + 1) : dataUrl);
            if (bytes != null) { return bytes; }

            // No embedded payload: resolve the symbol id, given bare or with a prefix,
            // from the stored label symbols.
            if (!long.TryParse(dataUrl, out long bareId))
            {
                // A reference that is not a plain number keeps only its digits; "sym42" gives 42.
                // If no digits are left, the parse fails and the id stays 0, which skips the
                // lookup.
                long.TryParse(new string(dataUrl.Where(char.IsDigit).ToArray()), out bareId);
            }

            // Ids of 0 or below never reach the symbol store.
            if (bareId > 0)
            {
                LabelSymbol library = LabelSymbol.GetById(bareId);
                if (library?.Data != null && library.Data.Length > 0)
                {
                    return library.Data;
                }
            }
        }
        catch
        {
            // Any failure during the lookup counts as "no image".
            return null;
        }

        return null;
    }

    /// <summary>
    /// The lookup order matches LoadBytes: first the embedded resource, then the stored symbol,
    /// with the decoded result cached per reference string.
    /// </summary>
    public Pixbuf LoadPixbuf(string dataUrl)
    {
        if (string.IsNullOrWhiteSpace(dataUrl)) { return null; }
        // A cached null also counts as a hit, so a reference that failed once is not tried again
        // while this loader lives.
        if (cache.TryGetValue(dataUrl, out Pixbuf cached)) { return cached; }

        Pixbuf result = null;
        try
        {
            int slash = dataUrl.LastIndexOf('/');
            byte[] bytes = EmbeddedLabelCatalog.ReadResource(slash >= 0 ? dataUrl.Substring(slash + 1) : dataUrl);
            if (bytes != null)
            {
                result = new Pixbuf(bytes);
            }
            else
            {
                // No embedded payload: the symbol id is the durable reference, so resolve
                // the image from the stored label symbols.
                if (!long.TryParse(dataUrl, out long bareId))
                {
                    long.TryParse(new string(dataUrl.Where(char.IsDigit).ToArray()), out bareId);
                }

                if (bareId > 0)
                {
                    LabelSymbol library = LabelSymbol.GetById(bareId);
                    if (library?.Data != null && library.Data.Length > 0)
                    {
                        result = new Pixbuf(library.Data);
                    }
                }
            }
        }
        catch
        {
            // Bytes that cannot be decoded, and lookup errors, are both treated as no image; they
            // are cached like any other result.
            result = null;
        }

        cache[dataUrl] = result;
        return result;
    }
}
