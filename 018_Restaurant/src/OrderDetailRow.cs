/*
 * Renders one line of an order inside an OrderCard: an optional caption row set by the card, and a
 * body whose content depends on whether the line is a combo child, already sent, or still unsent.
 * The row keeps its detail in CustomData and rebuilds the body's contents on each Refresh, which
 * runs at construction, whenever Chosen changes, and when called. A chosen row gets an editing
 * strip below the line; its buttons and the tap gesture do no work themselves but raise Tapped,
 * StepRequested with −1 or +1, EditRequested and DropRequested for the owner to handle. Combo
 * children get no tap gesture and no strip.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Data;
using Localization;
using GLib;
using Gtk;
using Pango;
using System;

namespace Restaurant
{
    /// <summary>One line row: a caption above the ordered line, with editing tools when chosen.</summary>
    public class OrderDetailRow : Box
    {
        /// <summary>
        /// Builds no children, so the caption, body and info fields stay null.
        /// </summary>
        protected OrderDetailRow (IntPtr handle) : base (handle)
        {
        }

        public OrderDetailRow (OperationDetail detail) : base (Orientation.Vertical, 0)
        {
            CardStyles.EnsureStylesheet ();
            // Stored before the closing Refresh, which reads the detail from CustomData.
            CustomData = detail;
            caption = new Gtk.Box (Orientation.Horizontal, 8) { Visible = false, NoShowAll = true };
            caption.AddCssClass (StringTable.GetString29 ());
            captionLeft = CardStyles.CreateLabel (StringTable.GetString29 (), StringTable.GetString5 (), 0);
            captionLeft.Hexpand = true;
            captionRight = CardStyles.CreateLabel (StringTable.GetString29 (), StringTable.GetString5 (), 1);
            caption.Append (captionLeft);
            caption.Append (captionRight);
            Append (caption);
            body = new Gtk.Box (Orientation.Vertical, 0);
            body.AddCssClass (StringTable.GetString30 ());
            info = new Gtk.Box (Orientation.Vertical, 2);
            body.Append (info);
            Append (body);
            // The gesture sits on the info box, not the whole row, so clicks on the editing
            // strip's buttons do not also raise Tapped.
            if (!detail.IsComboChild) {
                var click = new GestureClick ();
                click.Released += OnTapped;
                info.AddController (click);
            }
            Refresh ();
        }

        #region Properties

        /// <summary>
        /// Refresh reads this as OperationDetail while Detail casts it to RestaurantOrderDetail, so
        /// a detail of another type still renders but Detail returns null for it.
        /// </summary>
        public object CustomData { get; set; }

        public RestaurantOrderDetail Detail { get { return CustomData as RestaurantOrderDetail; } }

        #endregion

        #region Events

        public event EventHandler Tapped;
        public event EventHandler EditRequested;
        /// <summary>
        /// Carries −1 from the minus key and +1 from the plus key.
        /// </summary>
        public event EventHandler<int> StepRequested;
        public event EventHandler DropRequested;

        #endregion

        #region Member methods

        /// <summary>Chosen tints the line and shows its editing tools.</summary>
        public bool Chosen {
            get => chosen;
            set {
                // Setting the same value does nothing, so repeated selection does not rebuild the
                // row.
                if (chosen == value)
                    return;
                chosen = value;
                Refresh ();
            }
        }

        /// <summary>A sent line is one already stored with a detail id.</summary>
        public static bool IsSent (OperationDetail detail) => detail != null && detail.DetailId > 0;

        /// <summary>A line whose lot carries the ready mark.</summary>
        public static bool IsReadyLot (OperationDetail detail) =>
            detail != null && detail.Lot == StringTable.GetString31 ();

        /// <summary>A caption on its own row above the line; no left text hides it.</summary>
        public void SetCaption (string left, string right = null)
        {
            // Visibility follows the left text only: a right text given with a null left text
            // stays hidden.
            caption.Visible = left != null;
            captionLeft.Text = left ?? string.Empty;
            captionRight.Text = right ?? string.Empty;
        }

        public void Refresh ()
        {
            var detail = CustomData as OperationDetail;
            // Info's children and any editor are removed first, so each call starts from an empty
            // body even when the detail is gone.
            while (info.FirstChild != null)
                info.Remove (info.FirstChild);
            if (editor != null) {
                body.Remove (editor);
                editor = null;
            }
            // Without an OperationDetail the row stays empty after clearing.
            if (detail == null)
                return;
            var sent = IsSent (detail);
            // firing holds for sent lines whose lot has the ready mark; produced holds when the
            // unit quantity is zero, and both feed the body classes and the crossed-out text.
            var firing = sent && IsReadyLot (detail);
            var produced = Number.IsZero (detail.UnitQuantity);
            Highlight (body, StringTable.GetString32 (), sent);
            Highlight (body, StringTable.GetString33 (), firing && !produced);
            Highlight (body, StringTable.GetString34 (), chosen);
            // Example: a zero-quantity line is at 0.55 whatever else holds; a sent, unmarked,
            // unchosen line at 0.85; everything else at full opacity.
            body.Opacity = produced ? 0.55 : sent && !firing && !chosen ? 0.85 : 1;
            var format = RestaurantSession.AppConfig.CurrencyPrecision;
            var unitCost = Currency.ToString (detail.UnitPriceOutPlusVAT, format);
            // Example: quantity 3 at 4.50 each gives 13.50, formatted with the configured currency
            // precision.
            var cost = Currency.ToString (detail.UnitQuantity * detail.UnitPriceOutPlusVAT, format);
            var modifiers = FormatModifiers (detail.Note);
            // Combo children return after their nested row, before any editing strip is built, so
            // choosing one never shows tools.
            if (detail.IsComboChild) {
                Highlight (body, StringTable.GetString34 (), false); // combo children own no tap
                Body (detail, produced, cost);
                return;
            }
            if (sent)
                Billed (detail, firing, produced, cost, modifiers);
            else
                Staged (detail, produced, unitCost, cost, modifiers);
            // Sent lines get only the edit button, unsent ones the full stepper; the strip is
            // appended after info, so it sits below the line.
            if (Chosen) {
                editor = sent ? Settlement () : Editor (detail);
                body.Append (editor);
            }
        }

        /// <summary>Combo children nest: indented name with its multiple of the parent and its cost.</summary>
        void Body (OperationDetail detail, bool produced, string cost)
        {
            var row = new Box (Orientation.Horizontal, 8) { MarginStart = 18 };
            var name = CardStyles.CreateLabel (StringTable.GetString35 (), StringTable.GetString5 (), 0);
            name.Hexpand = true;
            name.Ellipsize = EllipsizeMode.End;
            // Starts as prefix plus item name; when the parent's quantity is non-zero and the
            // ratio differs from one, the ratio goes between them. Example: a child of 4 under a
            // parent of 2 shows prefix, 2, separator, name; a child of 2 under a parent of 2 shows
            // no multiple.
            var refill = StringTable.GetString36 () + (detail.UnitItemName ?? string.Empty);
            var parent = detail.ParentDetail;
            if (parent != null && !Number.IsZero (parent.UnitQuantity)) {
                var times = detail.UnitQuantity / parent.UnitQuantity;
                if (!Number.IsEqualTo (times, 1))
                    refill = StringTable.GetString36 () + Quantity (times) + StringTable.GetString37 () + (detail.UnitItemName ?? string.Empty);
            }
            // Escaping comes before crossed adds its markup, so names with angle brackets or
            // ampersands cannot break the markup.
            name.Markup = crossed (GLib.Markup.EscapeText (refill), produced);
            row.Append (name);
            // The price shows only for a positive unit price on a line with non-zero quantity.
            if (detail.UnitPriceOutPlusVAT > 0 && !produced) {
                var money = CardStyles.CreateLabel (StringTable.GetString35 (), StringTable.GetString5 (), 1);
                money.Markup = StringTable.GetString38 () + GLib.Markup.EscapeText (cost);
                row.Append (money);
            }
            info.Append (row);
        }

        /// <summary>A sent line: quantity, name, state pill and cost on one row, modifiers below.</summary>
        void Billed (OperationDetail detail, bool firing, bool produced, string cost, string modifiers)
        {
            var row = new Box (Orientation.Horizontal, 8);
            var quantity = CardStyles.CreateLabel (StringTable.GetString39 (), null, 0);
            quantity.Text = Quantity (detail.UnitQuantity) + StringTable.GetString40 ();
            row.Append (quantity);
            var name = CardStyles.CreateLabel (StringTable.GetString39 (), null, 0);
            name.Hexpand = true;
            name.Ellipsize = EllipsizeMode.End;
            name.Markup = crossed (GLib.Markup.EscapeText (detail.UnitItemName ?? string.Empty), produced);
            row.Append (name);
            // One state pill is chosen in order: unsaved changes first, with its own text when the
            // quantity is zero, then the ready mark, then a neutral pill.
            if (detail.IsDirty)
                row.Append (CardStyles.CreateStyledLabel (produced ? Translator.GetString (StringTable.GetString42 ()) :
                    Translator.GetString (StringTable.GetString41 ()), StringTable.GetString14 ()));
            else if (firing)
                row.Append (CardStyles.CreateStyledLabel (Translator.GetString (StringTable.GetString43 ()), StringTable.GetString10 ()));
            else
                row.Append (CardStyles.CreateStyledLabel (Translator.GetString (StringTable.GetString44 ()), null));
            var money = CardStyles.CreateLabel (StringTable.GetString45 (), null, 1);
            money.Markup = crossed (GLib.Markup.EscapeText (cost), produced);
            row.Append (money);
            info.Append (row);
            if (modifiers.Length > 0)
                info.Append (Modifiers (modifiers));
        }

        /// <summary>An unsent line: the name and cost on top, unit cost times quantity below.</summary>
        void Staged (OperationDetail detail, bool produced, string unitCost, string cost, string modifiers)
        {
            var top = new Box (Orientation.Horizontal, 8);
            var name = CardStyles.CreateLabel (StringTable.GetString39 (), null, 0);
            name.Hexpand = true;
            // Unsent names wrap at word or character boundaries instead of ellipsizing, so long
            // names show in full.
            name.Wrap = true;
            name.LineWrapMode = Pango.WrapMode.WordChar;
            name.Markup = crossed (GLib.Markup.EscapeText (detail.UnitItemName ?? string.Empty), produced);
            top.Append (name);
            var money = CardStyles.CreateLabel (StringTable.GetString45 (), null, 1);
            money.Markup = crossed (GLib.Markup.EscapeText (cost), produced);
            // Keeps the cost on the first line beside a name that wraps onto several.
            money.Valign = Align.Start;
            top.Append (money);
            info.Append (top);
            var quantity = CardStyles.CreateLabel (StringTable.GetString35 (), StringTable.GetString5 (), 0);
            // Below the name: unit cost, a separator, then the quantity, for example 4.50,
            // separator, 3.
            quantity.Text = unitCost + StringTable.GetString46 () + Quantity (detail.UnitQuantity);
            info.Append (quantity);
            if (modifiers.Length > 0)
                info.Append (Modifiers (modifiers));
        }

        static Label Modifiers (string modifiers)
        {
            var remarks = CardStyles.CreateLabel (StringTable.GetString35 (), StringTable.GetString5 (), 0);
            remarks.Wrap = true;
            remarks.LineWrapMode = Pango.WrapMode.WordChar;
            // The modifiers text is escaped and then placed between two markup fragments from the
            // string table.
            remarks.Markup = StringTable.GetString47 () + GLib.Markup.EscapeText (modifiers) + StringTable.GetString48 ();
            return remarks;
        }

        /// <summary>The chosen unsent line's tools: − quantity +, edit and remove.</summary>
        Gtk.Box Editor (OperationDetail detail)
        {
            var tools = new Box (Orientation.Horizontal, 8);
            tools.AddCssClass (StringTable.GetString49 ());
            var pill = new Box (Orientation.Horizontal, 0);
            pill.AddCssClass (StringTable.GetString50 ());
            // The minus key, quantity and plus key share one box, styled as a unit apart from the
            // edit and remove buttons.
            var minus = Keypad (StringTable.GetString51 (), StringTable.GetString52 ());
            minus.Clicked += OnMinus;
            var quantity = CardStyles.CreateLabel (StringTable.GetString53 (), null, 0.5f);
            quantity.Text = Quantity (detail.UnitQuantity);
            var plus = Keypad (StringTable.GetString38 (), StringTable.GetString54 ());
            plus.Clicked += OnPlus;
            pill.Append (minus);
            pill.Append (quantity);
            pill.Append (plus);
            tools.Append (pill);
            var edit = Keypad (StringTable.GetString55 () + Translator.GetString (StringTable.GetString56 ()), StringTable.GetString57 ());
            edit.Hexpand = true;
            edit.Clicked += OnSet;
            tools.Append (edit);
            var remove = new Button {
                Label = StringTable.GetString40 (),
                Name = StringTable.GetString58 (),
                TooltipText = Translator.GetString (StringTable.GetString59 ())
            };
            remove.AddCssClass (StringTable.GetString60 ());
            // The ink goes through SetInkColor, so it takes effect only when the table's entry is
            // a hex colour.
            CardStyles.SetInkColor (remove, StringTable.GetString61 ());
            remove.Clicked += OnDrop;
            tools.Append (remove);
            return tools;
        }

        /// <summary>The chosen sent line's tools: one edit button.</summary>
        Gtk.Box Settlement ()
        {
            var pill = new Box (Orientation.Horizontal, 8);
            pill.AddCssClass (StringTable.GetString49 ());
            var right = Keypad (StringTable.GetString55 () + Translator.GetString (StringTable.GetString62 ()), StringTable.GetString57 ());
            right.Hexpand = true;
            // Raises the same EditRequested as the unsent editor's edit button, so a handler sees
            // one event for both and must look at the detail to tell them apart.
            right.Clicked += OnPrice;
            pill.Append (right);
            return pill;
        }

        static Button Keypad (string symbol, string name)
        {
            var key = new Button {
                Label = symbol,
                Name = name
            };
            key.AddCssClass (StringTable.GetString63 ());
            // A button given a label creates a Label child; ellipsizing it keeps long translated
            // texts from widening the key.
            var keyLabel = key.Child as Label;
            if (keyLabel != null)
                keyLabel.Ellipsize = EllipsizeMode.End;
            return key;
        }

        static string Quantity (double quantity)
        {
            // Values within 1e-7 of a whole number print as that integer with the table's format
            // in the current culture; others go through the entity Quantity formatter. Example:
            // 2.00000001 prints as 2, while 2.5 uses the general formatter.
            var whole = Math.Round (quantity);
            return Math.Abs (quantity - whole) < 1e-7 ?
                                whole.ToString (StringTable.GetString64 (), System.Globalization.CultureInfo.CurrentCulture) :
                                Warehouse.Business.Entities.Quantity.ToString (quantity);
        }

        /// <summary>The note's modifiers joined, followed by its free text.</summary>
        public static string FormatModifiers (string note)
        {
            // Example: modifiers A and B with note X give A, join separator, B, note separator, X;
            // no modifiers gives X alone; no note gives the joined modifiers, which may be empty.
            var parts = KdsNote.Parse (note);
            var prints = string.Join (StringTable.GetString65 (), parts.Modifiers);
            if (parts.Note.Length == 0)
                return prints;
            return prints.Length > 0 ? prints + StringTable.GetString66 () + parts.Note : parts.Note;
        }

        static string crossed (string text, bool enabled)
        {
            // Callers escape the text first, so the two wrapping fragments are the only markup
            // added.
            if (!enabled)
                return text;
            return StringTable.GetString67 () + text + StringTable.GetString68 ();
        }

        static void Highlight (Widget widget, string clazz, bool enabled)
        {
            if (enabled)
                widget.AddCssClass (clazz);
            else
                widget.RemoveCssClass (clazz);
        }

        #endregion

        #region Private fields

        Gtk.Box caption;
        Label captionLeft;
        Label captionRight;
        Gtk.Box body;
        Gtk.Box info;
        /// <summary>
        /// The strip currently appended to body, or null; Refresh detaches it before building anew.
        /// </summary>
        Gtk.Box editor;
        bool chosen;

        #endregion

        #region Private methods

        void OnTapped (object sender, ReleasedArgs e)
        {
            // Each handler only forwards to a public event; with no subscriber nothing happens.
            Tapped?.Invoke (this, EventArgs.Empty);
        }

        void OnMinus (object o, EventArgs evt) => StepRequested?.Invoke (this, -1);

        void OnPlus (object o, EventArgs evt) => StepRequested?.Invoke (this, 1);

        void OnSet (object o, EventArgs evt) => EditRequested?.Invoke (this, EventArgs.Empty);

        void OnDrop (object o, EventArgs evt) => DropRequested?.Invoke (this, EventArgs.Empty);

        void OnPrice (object o, EventArgs evt) => EditRequested?.Invoke (this, EventArgs.Empty);

        #endregion
    }
}
