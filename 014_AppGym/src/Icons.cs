/*
 * Renders named icons from stored path data into GPU textures in a requested colour and size, and
 * keeps each result in a static cache. `CreateIcon` wraps `LoadTexture`, which returns a cached
 * texture or builds the icon text through `BuildSvgUri`. `LoadTexture` then decodes that text with
 * a `Pixbuf` at the device scale and caches the result, failures included.
 */
using System.Collections.Generic;
using App.Strings;
using Gdk;
using Warehouse.Business;
using Warehouse.Component;

namespace App.Gym
{
    /// <summary>Small inline SVG icons, drawn in a given colour and cached as textures.</summary>
    public static class Icons
    {
        /// <summary>
        /// Maps icon keys to their path data; `BuildSvgUri` throws for any key missing here.
        /// </summary>
        static readonly Dictionary<string, string> paths = new Dictionary<string, string>
        {
            [StringTable.GetString57()] = StringTable.GetString268(),
            [StringTable.GetString269()] = StringTable.GetString270(),
            [StringTable.GetString96()] = StringTable.GetString271(),
            [StringTable.GetString46()] = StringTable.GetString272(),
            [StringTable.GetString273()] = StringTable.GetString274(),
            [StringTable.GetString275()] = StringTable.GetString276(),
            [StringTable.GetString277()] = StringTable.GetString278(),
            [StringTable.GetString42()] = StringTable.GetString279(),
            [StringTable.GetString102()] = StringTable.GetString280(),
            [StringTable.GetString139()] = StringTable.GetString281(),
            [StringTable.GetString138()] = StringTable.GetString282(),
            [StringTable.GetString148()] = StringTable.GetString283(),
            [StringTable.GetString157()] = StringTable.GetString284(),
            [StringTable.GetString177()] = StringTable.GetString285(),
            [StringTable.GetString55()] = StringTable.GetString286(),
            [StringTable.GetString161()] = StringTable.GetString287(),
            [StringTable.GetString105()] = StringTable.GetString288(),
            [StringTable.GetString112()] = StringTable.GetString289(),
            [StringTable.GetString60()] = StringTable.GetString290(),
            [StringTable.GetString146()] = StringTable.GetString291(),
            [StringTable.GetString37()] = StringTable.GetString292(),
            [StringTable.GetString93()] = StringTable.GetString293(),
            [StringTable.GetString44()] = StringTable.GetString294(),
            [StringTable.GetString48()] = StringTable.GetString295(),
            [StringTable.GetString164()] = StringTable.GetString296(),
            [StringTable.GetString297()] = StringTable.GetString298(),
            [StringTable.GetString142()] = StringTable.GetString299(),
            [StringTable.GetString171()] = StringTable.GetString300(),
            [StringTable.GetString301()] = StringTable.GetString302(),
            [StringTable.GetString167()] = StringTable.GetString303(),
            [StringTable.GetString304()] = StringTable.GetString305(),
            [StringTable.GetString306()] = StringTable.GetString307(),
            [StringTable.GetString308()] = StringTable.GetString309(),
            [StringTable.GetString175()] = StringTable.GetString310(),
            [StringTable.GetString227()] = StringTable.GetString311(),
            [StringTable.GetString312()] = StringTable.GetString313(),
            [StringTable.GetString314()] = StringTable.GetString315(),
            [StringTable.GetString316()] = StringTable.GetString317(),
            [StringTable.GetString318()] = StringTable.GetString319(),
            [StringTable.GetString320()] = StringTable.GetString321(),
            [StringTable.GetString322()] = StringTable.GetString323(),
            [StringTable.GetString324()] = StringTable.GetString325(),
            [StringTable.GetString326()] = StringTable.GetString327(),
            [StringTable.GetString328()] = StringTable.GetString329(),
            [StringTable.GetString330()] = StringTable.GetString331(),
            [StringTable.GetString332()] = StringTable.GetString333(),
            [StringTable.GetString245()] = StringTable.GetString334(),
            [StringTable.GetString335()] = StringTable.GetString336()
        };

        /// <summary>
        /// Keyed by icon key, tone and logical size. It is static and never emptied, so every
        /// distinct combination stays loaded for the life of the process, including null entries
        /// for failed renders.
        /// </summary>
        static readonly Dictionary<string, Texture> cache = new Dictionary<string, Texture>();

        /// <summary>
        /// Named keys for callers; an icon draws only when `paths` holds the same string as a key,
        /// otherwise `CreateIcon` yields an empty image.
        /// </summary>
        public const string DoorEnter = "door-enter";
        public const string Users = "users";
        public const string Ticket = "ticket";
        public const string Calendar = "calendar";
        public const string ChartBar = "chart-bar";
        public const string Settings = "settings";
        public const string Scan = "scan";
        public const string CircleCheck = "circle-check";
        public const string AlertTriangle = "alert-triangle";
        public const string CircleX = "circle-x";
        public const string Snowflake = "snowflake";
        public const string Refresh = "refresh";
        public const string Minus = "minus";
        public const string Id = "id";
        public const string UserPlus = "user-plus";
        public const string Player = "player-play";
        public const string X = "x";
        public const string Search = "search";
        public const string Plus = "plus";
        public const string LogIn = "login";
        public const string Clock = "clock";
        public const string Cash = "cash";
        public const string ChevronLeft = "chevron-left";
        public const string ChevronRight = "chevron-right";
        public const string Receipt = "receipt";
        public const string ShoppingCart = "shopping-cart";
        public const string Trash = "trash";
        public const string Lock = "lock";
        public const string LockOpen = "lock-open";
        public const string LogOut = "logout";
        public const string Fingerprint = "fingerprint";
        public const string Barbell = "barbell";
        public const string Run = "run";
        public const string ClipboardList = "clipboard-list";
        public const string QrCode = "qrcode";
        public const string Photo = "photo";
        public const string Copy = "copy";
        public const string Pencil = "pencil";
        public const string ArrowUp = "arrow-up";
        public const string ArrowDown = "arrow-down";
        public const string History = "history";
        public const string ChartLine = "chart-line";
        public const string Tool = "tool";
        public const string Template = "template";
        public const string FileExport = "file-export";
        public const string Archive = "archive";
        public const string Download = "download";
        public const string Link = "link";
        /// <summary>The classes' icon: a key of the paths (the calendar).</summary>
        public const string ACADEMY = Calendar;

        public static string BuildSvgUri(string key, string tone)
        {
            string path;
            // An unknown key throws `ArgumentOutOfRangeException`, carrying the key as the actual
            // value.
            if (!paths.TryGetValue(key, out path))
                throw new System.ArgumentOutOfRangeException(StringTable.GetString258(), key, StringTable.GetString259());
            var svg = new System.Text.StringBuilder();
            // The tone is inserted into the header text exactly as given, so it must already be in
            // a form the decoder accepts.
            svg.Append(StringTable.GetString260()).Append(tone).Append(StringTable.GetString261());
            // The path data is split on a separator, with empty pieces removed. Each piece is
            // wrapped in the same opening and closing text, and a piece that lacks the required
            // leading text gets it prepended, so the stored data may omit it.
            foreach (var line in path.Split(new string[] { StringTable.GetString262() }, System.StringSplitOptions.RemoveEmptyEntries))
                svg.Append(StringTable.GetString263()).Append(line.StartsWith(StringTable.GetString264()) ? line : StringTable.GetString264() + line).Append(StringTable.GetString265());
            svg.Append(StringTable.GetString266());
            return svg.ToString();
        }

        public static Texture LoadTexture(string key, string tone, int size)
        {
            // The size is formatted with the invariant culture so the cache id does not change
            // with the locale. Key, tone and size are joined by one separator, so the same icon in
            // another tone or size is cached separately.
            var id = key + StringTable.GetString267() + tone + StringTable.GetString267() + size.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Texture texture;
            if (cache.TryGetValue(id, out texture))
                return texture;
            try
            {
                // The raster is rendered at the logical size times the device scale; for example,
                // size 24 at scale 2 decodes a 48 by 48 image.
                var scaled = size * ScreenInfo.DeviceScale;
                // The pixbuf is disposed once the texture has been built from it.
                using (var pixbuf = new Pixbuf(System.Text.Encoding.UTF8.GetBytes(BuildSvgUri(key, tone)), scaled, scaled))
                    texture = new Texture(pixbuf);
            }
            catch (System.Exception ex)
            {
                ErrorHandling.LogException(ex);
                texture = null;
            }
            // Failures are cached as null too, so later calls with the same id return null at once
            // without logging or rendering again.
            cache[id] = texture;
            return texture;
        }

        public static Gtk.Image CreateIcon(string key, string tone, int size)
        {
            // `PixelSize` sets the logical display size, while the texture holds pixels scaled for
            // the device.
            var image = new Gtk.Image { PixelSize = size, Halign = Gtk.Align.Center, Valign = Gtk.Align.Center };
            var texture = LoadTexture(key, tone, size);
            // A null texture leaves the image blank rather than throwing, so a missing icon only
            // shows as an empty space.
            if (texture != null)
                image.Paintable = texture;
            return image;
        }
    }
}
