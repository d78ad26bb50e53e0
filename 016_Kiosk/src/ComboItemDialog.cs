/*
 * Builds the kiosk's item dialogs and the layout and profile settings they use. ComboItemDialog
 * shows one item with its picture, its combo option groups, free modifier chips, a quantity
 * stepper and a running total. Each tap on a combo chip goes through OptionToggled, which enforces
 * the group's selection cap and then calls RefreshFinal; RefreshFinal re-validates and re-prices
 * the selection and enables or disables the window's options button. ScreenLayout turns the kiosk
 * config and screen size into orientation, grid counts and one scale factor that every pixel size
 * goes through. ItemNoteDialog edits an existing sale line's modifiers and free-text note, and
 * KioskProfile keeps a named profile in an XML entity store.
 */
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Resources;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Operations;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.Data;
using Timer = System.Timers.Timer;

namespace Kiosk
{
    public sealed partial class ComboItemDialog
    {
        private readonly Item item;
        /// <summary>
        /// Base unit price shown beside the title; it becomes the total only when the item has no
        /// combo definition.
        /// </summary>
        private readonly double price;
        private readonly ScreenLayout layout;

        /// <summary>
        /// Free modifier toggles only; combo option chips are tracked in optionChips instead.
        /// </summary>
        private readonly List<ToggleButton> chips = new();
        private readonly Gtk.Label qtyLabel;
        private readonly Gtk.Label finalLabel;
        private readonly Gtk.Label hintLabel;
        private readonly ComboDefinition def;
        private readonly PriceGroup priceGroup;
        /// <summary>
        /// Kept as an empty set for non-combo items, so the sold-out list is fetched only when
        /// combo options need it.
        /// </summary>
        private readonly ISet<long> soldOut;
        /// <summary>
        /// Starts at 1, and ChangeQuantity never lets it drop below 1.
        /// </summary>
        private double quantity = 1;
        /// <summary>
        /// Maps each combo chip to its option. Selection reads the active chips from it, and
        /// OptionToggled uses it to ignore buttons that are not combo chips.
        /// </summary>
        private readonly Dictionary<ToggleButton, ComboOption> optionChips = new();
        /// <summary>
        /// Maps each option back to its owning group, filled in BuildGroup. OptionToggled uses it
        /// to find the chips in the same group.
        /// </summary>
        private readonly Dictionary<ComboOption, ComboGroup> groupOf = new();
        /// <summary>
        /// Re-entrancy guard: setting Active on other chips inside OptionToggled fires their
        /// Toggled events again.
        /// </summary>
        private bool settingChips;

        public ComboItemDialog(Item item, double price, ScreenLayout layout, bool promptModifiers,
            PriceGroup priceGroup = PriceGroup.Public)
        {
            this.item = item;
            this.price = price;
            this.layout = layout;
            this.priceGroup = priceGroup;
            // A null definition means a plain item. The group sections, the scroller, Selection
            // and the combo branch of RefreshFinal are all skipped in that case.
            def = ComboDefinition.Cache.Get(item.Id);
            soldOut = def == null ? new HashSet<long>() : SoldOutList.Get();
            // A fixed square request at the layout's sheet size keeps the picture from stretching
            // with the panel.
            Widget sheetImage = ItemImages.CreateItemPicture(item, layout.SheetImage, StringResources.GetString2());
            sheetImage.SetSizeRequest(layout.SheetImage, layout.SheetImage);
            sheetImage.Hexpand = false;
            sheetImage.Halign = Align.Center;

            // ticket panel: title, price, group sections, optional modifiers, quantity, total
            var sheet = new Box(Gtk.Orientation.Vertical, layout.Scaled(10)) { Hexpand = true, Valign = Align.Center };

            var titleRow = new Box(Gtk.Orientation.Horizontal, layout.Scaled(16));
            Gtk.Label titleLabel = KioskStyles.CreateLabel(StringResources.GetString36(), item.Name, 0f);
            titleLabel.Hexpand = true;
            titleLabel.Wrap = true;
            titleLabel.LineWrapMode = Pango.WrapMode.WordChar;
            KioskStyles.SetWidgetInk(titleLabel, StringResources.GetString37());
            titleRow.Append(titleLabel);

            // Always shows the passed-in price, even for combos whose quoted total can differ.
            Gtk.Label basePriceLabel = KioskStyles.CreateLabel(StringResources.GetString38(), Currency.ToString(price), 1.0f);
            basePriceLabel.Valign = Gtk.Align.Start;
            KioskStyles.SetWidgetInk(basePriceLabel, StringResources.GetString37());
            titleRow.Append(basePriceLabel);

            sheet.Append(titleRow);

            // Group sections are appended before the modifiers and the quantity row, so the combo
            // choices come first.
            if (def != null)
            {
                foreach (ComboGroup group in def.VisibleGroups)
                    sheet.Append(BuildGroup(group));
            }

            if (promptModifiers)
            {
                // If this section is skipped, chips stays empty and SelectedModifiers returns an
                // empty list.
                List<string> extras = ProductModifiers(item);
                if (extras.Count > 0)
                {
                    Gtk.Label optionsTitle = KioskStyles.CreateLabel(StringResources.GetString39(), Translator.GetString(StringResources.GetString40()), 0f);
                    KioskStyles.SetWidgetInk(optionsTitle, StringResources.GetString41());
                    optionsTitle.MarginTop = layout.Scaled(8);
                    sheet.Append(optionsTitle);
                    FlowBox panel = Panel();
                    foreach (string extra in extras)
                    {
                        // These toggles have no Toggled handler, so they affect neither the total
                        // nor the validity check.
                        var toggle = new ToggleButton { Label = extra, Name = "OptionButton" };
                        toggle.AddCssClass("option-button");
                        chips.Add(toggle);
                        panel.Append(toggle);
                    }
                    sheet.Append(panel);
                }
            }

            var quantityRow = new Box(Gtk.Orientation.Horizontal, layout.Scaled(16)) { MarginTop = layout.Scaled(12) };
            var quantityGroup = new Box(Gtk.Orientation.Vertical, layout.Scaled(6)) { Hexpand = true };
            Gtk.Label qtyTitle = KioskStyles.CreateLabel(StringResources.GetString39(), Translator.GetString(StringResources.GetString44()), 0f);
            KioskStyles.SetWidgetInk(qtyTitle, StringResources.GetString41());
            quantityGroup.Append(qtyTitle);
            var qtyRow = new Box(Gtk.Orientation.Horizontal, layout.Scaled(12));
            Gtk.Button dec = KioskStyles.CreateNamedButton(StringResources.GetString12(), StringResources.GetString9(), "option-button");
            dec.Clicked += Dec;
            // Starts at "1" to match quantity; RefreshFinal rewrites it on every change.
            qtyLabel = KioskStyles.CreateLabel(StringResources.GetString46(), "1", 0.5f);
            KioskStyles.SetWidgetInk(qtyLabel, StringResources.GetString37());
            Gtk.Button inc = KioskStyles.CreateNamedButton(StringResources.GetString15(), StringResources.GetString9(), "qty-plus");
            inc.Clicked += Inc;
            qtyRow.Append(dec);
            qtyRow.Append(qtyLabel);
            qtyRow.Append(inc);
            quantityGroup.Append(qtyRow);
            quantityRow.Append(quantityGroup);

            var totalGroup = new Box(Gtk.Orientation.Vertical, layout.Scaled(6)) { Halign = Align.End };
            Gtk.Label totalTitle = KioskStyles.CreateLabel(StringResources.GetString39(), Translator.GetString(StringResources.GetString49()), 1f);
            KioskStyles.SetWidgetInk(totalTitle, StringResources.GetString41());
            totalGroup.Append(totalTitle);
            // Placeholder total; the RefreshFinal call at the end of the constructor replaces it
            // with the validated quote.
            finalLabel = KioskStyles.CreateLabel(StringResources.GetString50(), Currency.ToString(price), 1f);
            KioskStyles.SetWidgetInk(finalLabel, StringResources.GetString37());
            totalGroup.Append(finalLabel);
            quantityRow.Append(totalGroup);
            sheet.Append(quantityRow);

            // Holds the validation mismatch text and stays hidden while the selection is valid.
            hintLabel = KioskStyles.CreateLabel(StringResources.GetString39(), string.Empty, 0f);

            hintLabel.Wrap = true;
            KioskStyles.SetWidgetInk(hintLabel, StringResources.GetString51());
            hintLabel.Visible = false;
            sheet.Append(hintLabel);

            // portrait keeps the image above the panel; landscape puts it beside, vertically centred
            Widget body;
            if (layout.Vertical)
            {
                var stack = new Box(Gtk.Orientation.Vertical, layout.Scaled(16));
                stack.Append(sheetImage);
                stack.Append(sheet);
                body = stack;
            }
            else
            {
                var row = new Box(Gtk.Orientation.Horizontal, layout.Scaled(24));
                sheetImage.Valign = Align.Center;
                row.Append(sheetImage);
                row.Append(sheet);
                body = row;
            }

            // Only combo dialogs are wrapped in a scroller, because their group count decides the
            // height.
            if (def != null)
            {
                // combo options must never be clipped off-screen
                var scroller = new ScrolledWindow
                {
                    HscrollbarPolicy = PolicyType.Never,
                    VscrollbarPolicy = PolicyType.Automatic,
                    KineticScrolling = true
                };
                scroller.Add(body);
                // Height is the smaller of the screen height minus a scaled margin and a scaled
                // cap. For example, on a 1600x900 screen the scale is 900/1080≈0.833, giving
                // min(900−183, 633) = 633.
                scroller.SetSizeRequest(-1, Math.Min(ScreenInfo.Height - layout.Scaled(220), layout.Scaled(760)));
                body = scroller;
            }

            // For example, on a 1920x1080 landscape screen at scale 1.0 the width is min(1920−40,
            // 1200) = 1200.
            int width = Math.Min(ScreenWidth() - layout.Scaled(40), layout.Scaled(layout.Vertical ? 900 : 1200));
            Window = new AxisWindow(body, "kiosk-dialog", WindowType.Toplevel, false, width)
            {
                Heading = item.Name
            };
            Window.OptionsButton.Label = Translator.GetString(StringResources.GetString35());
            Window.OptionsButton.GtkLabel.Markup = AppHost.Markup(Window.OptionsButton.Label, PangoStyle.TextSize.L1, null, true, false, false, false);
            Window.OptionsButton.SetSizeRequest(layout.Scaled(260), layout.Scaled(56));
            Window.HideButton.Label = Translator.GetString(StringResources.GetString53());
            Window.HideButton.GtkLabel.Markup = AppHost.Markup(Window.HideButton.Label, PangoStyle.TextSize.L1, null, true, false, false, false);
            Window.HideButton.SetSizeRequest(layout.Scaled(200), layout.Scaled(56));
            // Sets the first total, hint and button state from the preselected chips before the
            // dialog is shown.
            RefreshFinal();
        }

        /// <summary>Resulting quantity</summary>
        public double Quantity => quantity;
        public AxisWindow Window { get; }

        /// <summary>
        /// Returns the labels of the active modifier chips, in the order they were added.
        /// </summary>
        public List<string> SelectedModifiers =>
            chips.Where(c => c.Active).Select(c => c.Label).ToList();

        /// <summary>
        /// Builds a new selection on each read: every active combo chip adds its option id with
        /// count 1. RefreshFinal reads it twice per refresh.
        /// </summary>
        public ComboSelection Selection
        {
            get
            {
                // null when no combo configuration applies
                if (def == null) return null;
                var selection = new ComboSelection { ItemId = def.ItemId };
                foreach (var entry in optionChips.Where(e => e.Key.Active))
                    selection.Add(entry.Value.Id, 1);
                return selection;
            }
        }

        public AxisDialogResult ShowDialog() => Window.Run(false);

        /// <summary>
        /// Chips wrap at 3 per line in portrait and 4 in landscape. Selection mode None leaves the
        /// on/off state to the toggle buttons themselves.
        /// </summary>
        private FlowBox Panel()
        {
            return new FlowBox
            {
                SelectionMode = SelectionMode.None,
                MinChildrenPerLine = 1,
                MaxChildrenPerLine = (uint)(layout.Vertical ? 3 : 4),
                ColumnSpacing = (uint) layout.Scaled(8),
                RowSpacing = (uint) layout.Scaled(8),
                Homogeneous = false,
                Halign = Align.Start
            };
        }

        /// <summary>
        /// Options whose Item is null get no chip and never enter optionChips, so they can never be
        /// selected.
        /// </summary>
        private Widget BuildGroup(ComboGroup group)
        {
            var section = new Box(Gtk.Orientation.Vertical, layout.Scaled(6)) { MarginTop = layout.Scaled(8) };
            Gtk.Label heading = KioskStyles.CreateLabel(StringResources.GetString39(), group.Name + " · " + Rule(group), 0f);
            KioskStyles.SetWidgetInk(heading, StringResources.GetString41());
            section.Append(heading);

            FlowBox panel = Panel();
            foreach (var o in group.Options)
            {
                Item oItem = o.Item;
                if (oItem == null)
                    continue;
                bool available = ComboService.OptionAvailable(o, soldOut);
                string text = oItem.Name;
                // The quantity is prefixed only when it is positive and not 1; for quantity 2 the
                // label starts with the formatted 2.
                if (o.Quantity > 0 && !Number.IsEqualTo(o.Quantity, 1))
                    text = KioskStyles.FormatQuantity(o.Quantity) + " " + text;
                // the optional add-on's price, shown only when it actually charges something
                double extra = oItem.GetPriceWithVAT(o.PriceFor(priceGroup));
                if (extra > 0)
                    text += " " + Currency.ToString(extra);
                // Sold-out options still get a chip, greyed out by Sensitive = false and marked
                // with a suffix.
                if (!available)
                    text += " (" + Translator.GetString(StringResources.GetString58()) + ")";
                var chip = new ToggleButton { Label = text, Name = "ComboOption", Sensitive = available };
                chip.AddCssClass("option-button");
                // && binds tighter than ||, so a chip starts active if it is an available default,
                // or if its group needs exactly one choice and it is the only available option.
                // For example, with Min 1, Max 1 and three options of which two are sold out, the
                // remaining chip starts active.
                bool preselect = o.IsDefault && available || (available && group.MinSelect >= 1 && group.MaxSelect == 1
                    && group.Options.Count(opt => ComboService.OptionAvailable(opt, soldOut)) == 1);
                // Active is set before Toggled is hooked up, so preselection does not run
                // OptionToggled; the constructor's RefreshFinal accounts for it instead.
                chip.Active = preselect;
                optionChips[chip] = o;
                groupOf[o] = group;
                chip.Toggled += OptionToggled;
                panel.Append(chip);
            }
            section.Append(panel);
            return section;
        }

        /// <summary>
        /// Order of checks matters: Min 1, Max 1 reads as "exactly one" before the equal-count
        /// case. Min 0, Max 3 takes the capped branch, Min 2, Max 2 the single count, and Min 1,
        /// Max 3 the range. A Max of 0 means no upper bound, so Min 2, Max 0 falls through to the
        /// open-ended text.
        /// </summary>
        private static string Rule(ComboGroup g)
        {
            // exactly one
            if (g.MinSelect >= 1 && g.MaxSelect == 1)
                return Translator.GetString(StringResources.GetString61());
            // pick some up to a capped limit without a lower bound
            if (g.MinSelect == 0 && g.MaxSelect > 0)
                return string.Format(Translator.GetString(StringResources.GetString62()), g.MaxSelect);
            // a single enforceable count
            if (g.MinSelect == g.MaxSelect && g.MaxSelect > 0)
                return string.Format(Translator.GetString(StringResources.GetString63()), g.MinSelect);
            // a min-to-max range
            if (g.MaxSelect > 0)
                return string.Format(Translator.GetString(StringResources.GetString64()), g.MinSelect, g.MaxSelect);
            // open ended, no upper bound
            return string.Format(Translator.GetString(StringResources.GetString65()), g.MinSelect);
        }

        /// <summary>
        /// Only activations are policed; turning a chip off skips straight to RefreshFinal.
        /// </summary>
        private void OptionToggled(object s, EventArgs e)
        {
            if (settingChips || !(s is ToggleButton chip) || !optionChips.TryGetValue(chip, out var option))
                return;
            // a single-select group swaps rather than fights the active one
            ComboGroup group = groupOf[option];
            // The guard is raised before any other chip changes and is cleared in finally, so an
            // exception cannot leave toggles permanently ignored.
            settingChips = true;
            try
            {
                if (chip.Active)
                {
                    var siblings = optionChips
                        .Where(k => k.Key != chip && groupOf[k.Value] == group && k.Key.Active)
                        .Select(k => k.Key)
                        .ToList();
                    // Single-select groups behave like radio buttons: every other active chip in
                    // the group is switched off.
                    if (group.MaxSelect == 1)
                    {
                        foreach (ToggleButton other in siblings)
                            other.Active = false;
                    }
                    else if (group.MaxSelect > 0 && siblings.Count + 1 > group.MaxSelect)
                    {
                        chip.Active = false;
                    }
                }
            }
            finally
            {
                settingChips = false;
            }
            // Runs after the guard is cleared, so the total and the button state reflect the final
            // chip states.
            RefreshFinal();
        }

        private void Dec(object s, EventArgs e)
        {
            ChangeQuantity(-1);
        }

        private void Inc(object s, EventArgs e)
        {
            ChangeQuantity(1);
        }

        private void ChangeQuantity(int delta)
        {
            // The result never goes below 1: at quantity 1, Dec gives max(1, 0) = 1.
            quantity = Math.Max(1, quantity + delta);
            // A MaximumAllowedQuantity of zero falls back to WarningMaximumQuantity. A limit of 0
            // or less leaves the quantity uncapped; with a limit of 5, Inc at 5 gives min(6, 5) =
            // 5.
            double limit = AppHost.AppConfig.MaximumAllowedQuantity.Equals(0) ? AppHost.AppConfig.WarningMaximumQuantity : AppHost.AppConfig.MaximumAllowedQuantity;
            if (limit > 0)
                quantity = Math.Min(quantity, limit);
            RefreshFinal();
        }

        /// <summary>Shows the selection summary and keeps Add disabled until it is valid</summary>
        private void RefreshFinal()
        {
            qtyLabel.Text = KioskStyles.FormatQuantity(quantity);
            // Plain items: the total is price × quantity, no hint is shown, and the options button
            // is left as it is.
            if (def == null)
            {
                finalLabel.Text = Currency.ToString(price * quantity);
                return;
            }
            // Validation also receives the sold-out set, so a selection can become invalid without
            // any chip changing.
            var valid = ComboService.Validate(def, Selection, soldOut, out string mismatch);
            hintLabel.Text = valid ? string.Empty : mismatch;
            hintLabel.Visible = !valid;
            // A combo total comes from the quoted unit total, not from the price passed to the
            // constructor.
            finalLabel.Text = Currency.ToString(ComboService.Quote(def, Selection, priceGroup).UnitTotal * quantity);
            if (Window != null)
                Window.OptionsButton.Sensitive = valid;
        }

        private static int ScreenWidth()
        {
            return ScreenInfo.Width;
        }
    }
    /// <summary>
    /// Vertical when the config says so, or when the config holds the default orientation and the
    /// screen is taller than wide. The scale is the short screen side over 1080, clamped to
    /// 0.6–1.6: 1080x1920 gives 1.0, 720x1280 gives ≈0.667, 2160x3840 gives 1.6 and 480 gives 0.6.
    /// </summary>
    public sealed class ScreenLayout
    {
        public ScreenLayout(KioskConfig config)
        {
            Vertical = config.OrientationKind == Orientation.Vertical || config.OrientationKind == default(Orientation) && ScreenInfo.Height > ScreenInfo.Width;
            // A configured column count wins; otherwise portrait uses 3 and landscape 4.
            Columns = config.GridColumns > 0 ? config.GridColumns : Vertical ? 3 : 4;
            Rows = Vertical ? 4 : 3;
            ShowBanner = Vertical && config.ShowBanner;
            double shortSide = Math.Min(ScreenInfo.Width, ScreenInfo.Height);
            Scale = Math.Max(0.6, Math.Min(1.6, shortSide / 1080.0));
        }
        public bool Vertical { get; }
        public bool Horizontal => !Vertical;
        public int Columns { get; }
        public int Rows { get; }
        public bool ShowBanner { get; }
        public double Scale { get; }
        /// <summary>
        /// Rounds with Math.Round's default to-even rule. For example, at scale ≈0.667, 220 becomes
        /// 146.7, which rounds to 147.
        /// </summary>
        public int Scaled(double v) => (int) Math.Round(v * Scale);
        public int RailWidth => Scaled(Vertical ? 200 : 240);
        public int RailTileHeight => Scaled(Vertical ? 130 : 110);
        public int CardImage => Scaled(Vertical ? 150 : 140);
        public int CartImage => Scaled(90);
        public int SheetImage => Scaled(Vertical ? 420 : 360);
    }
    /// <summary>
    /// Splits the sale line's stored note into modifiers and free text, lets the user change both,
    /// and rebuilds the note string through Note.
    /// </summary>
    public sealed class ItemNoteDialog
    {
        private readonly Entry txtNote;
        private readonly List<ToggleButton> chips = new();

        public ItemNoteDialog(SaleDetail detail, ScreenLayout layout, bool promptModifiers)
        {
            // If the lookup finds no item, the modifier section is skipped but the note can still
            // be edited.
            Item item = Item.Cache.GetById(detail.ItemId);

            Box stack = new Box(Gtk.Orientation.Vertical, layout.Scaled(10));

            KdsNote.Parts current = KdsNote.Parse(detail.Note);

            // previously selected modifiers stay available even when no longer offered
            if (promptModifiers && item != null)
            {
                List<string> extras = ComboItemDialog.ProductModifiers(item);
                // Case-insensitive matching adds old modifiers no longer offered without
                // duplicating ones that differ only in case.
                foreach (string keep in current.Modifiers)
                {
                    if (!extras.Contains(keep, System.StringComparer.CurrentCultureIgnoreCase))
                        extras.Add(keep);
                }
                if (extras.Count > 0)
                {
                    Gtk.Label optionsTitle = KioskStyles.CreateLabel(StringResources.GetString39(), Translator.GetString(StringResources.GetString40()), 0f);
                    KioskStyles.SetWidgetInk(optionsTitle, StringResources.GetString41());
                    stack.Append(optionsTitle);
                    FlowBox panel = new FlowBox
                    {
                        SelectionMode = SelectionMode.None,
                        MinChildrenPerLine = 1,
                        MaxChildrenPerLine = (uint)(layout.Vertical ? 3 : 4),
                        ColumnSpacing = (uint) layout.Scaled(8),
                        RowSpacing = (uint) layout.Scaled(8),
                        Homogeneous = false,
                        Halign = Align.Start
                    };
                    foreach (string extra in extras)
                    {
                        // Chips start active when their label matches a saved modifier, ignoring
                        // case.
                        var toggle = new ToggleButton { Label = extra, Name = "OptionButton",
                            Active = current.Modifiers.Contains(extra, System.StringComparer.CurrentCultureIgnoreCase) };
                        toggle.AddCssClass("option-button");
                        chips.Add(toggle);
                        panel.Append(toggle);
                    }
                    stack.Append(panel);
                }
            }

            Gtk.Label notesTitle = KioskStyles.CreateLabel(StringResources.GetString39(), Translator.GetString(StringResources.GetString66()), 0f);
            KioskStyles.SetWidgetInk(notesTitle, StringResources.GetString41());
            notesTitle.MarginTop = layout.Scaled(8);
            stack.Append(notesTitle);
            txtNote = new Entry { Text = current.Note, Name = "NormalNormLabelTextbox", Hexpand = true };
            txtNote.SetSizeRequest(-1, layout.Scaled(48));
            // The note entry accepts at most 120 characters.
            txtNote.MaxLength = 120;
            stack.Append(AxisLayout.Field(txtNote));
            // The on-screen keyboard types into the note entry and uses the layout's scale.
            AxisKeyboard keyboard = new AxisKeyboard(txtNote, layout.Scale, true, false);
            keyboard.MarginTop = layout.Scaled(8);
            stack.Append(keyboard);

            int width = Math.Min(ScreenInfo.Width - layout.Scaled(40), layout.Scaled(layout.Vertical ? 960 : 1040));
            Window = new AxisWindow(stack, "kiosk-dialog", WindowType.Toplevel, false, width)
            {
                Heading = detail.ItemName
            };
            Window.OptionsButton.Label = Translator.GetString(StringResources.GetString69());
            Window.OptionsButton.GtkLabel.Markup = AppHost.Markup(Window.OptionsButton.Label, PangoStyle.TextSize.L1, null, true, false, false, false);
            Window.OptionsButton.SetSizeRequest(layout.Scaled(220), layout.Scaled(56));
            Window.HideButton.Label = Translator.GetString(StringResources.GetString53());
            Window.HideButton.GtkLabel.Markup = AppHost.Markup(Window.HideButton.Label, PangoStyle.TextSize.L1, null, true, false, false, false);
            Window.HideButton.SetSizeRequest(layout.Scaled(200), layout.Scaled(56));
            // Pressing Enter in the entry clicks the options button, the same as tapping it.
            txtNote.Activated += (o, e) => Window.OptionsButton.Click(true);
        }

        public AxisWindow Window { get; }

        /// <summary>
        /// Joins the active chip labels and the entry text, with an empty third part.
        /// </summary>
        public string Note => RestaurantNote.Compose(
            chips.Where(c => c.Active).Select(c => c.Label), txtNote.Text, string.Empty);

        public AxisDialogResult ShowDialog() => Window.Run(false);
    }
    /// <summary>
    /// The static cache, timer, mutex and query entity are shared by all instances, so every
    /// KioskProfile reads and writes the same entities file.
    /// </summary>
    public class KioskProfile : XmlEntityBase<KioskProfile>
    {
        public const string DefaultProfileName = "KioskProfile";

        private const string NameField = "Name";
        private const string DBProfileNameField = "KioskDBProfile";

        private string name = DefaultProfileName;
        private string dbname = Translator.GetString(StringResources.GetString25());
        /// <summary>
        /// Cached default profile. CommitChanges clears it when the default-named profile is saved
        /// dirty, so the next read of Default reloads it.
        /// </summary>
        private static KioskProfile def;
        private static KioskProfile[] entityCache;
        private static Timer commitTimer;

        private string entitiesFile;
        /// <summary>
        /// The path is built once per instance from the user app-data folder, the default profile
        /// name and the config suffix.
        /// </summary>
        protected override string EntitiesFile
        {
            get
            {
                if (string.IsNullOrEmpty(entitiesFile))
                    entitiesFile = Path.Combine(StoragePaths.UserAppDataFolder, DefaultProfileName + StoragePaths.ConfigFileSufix + StringResources.GetString24());
                return entitiesFile;
            }
        }
        protected override KioskProfile[] EntityCache { get => entityCache; set => entityCache = value; }
        /// <summary>
        /// Query handle the static lookups and the duplicate cleanup run through.
        /// </summary>
        private static readonly KioskProfile staticEntity = new KioskProfile();
        private static readonly Mutex fileLock = new Mutex(false);

        protected override Mutex FileLock => fileLock;

        protected override bool LazyCommit => false;

        protected override Timer CommitTimer { get => commitTimer; set => commitTimer = value; }

        [DbColumn(NameField)]
        public string Name
        {
            get { return name; }
            // Setters mark the entity dirty, which CommitChanges checks for the default-profile
            // case.
            set { name = value; isDirty = true; }
        }

        [DbColumn(DBProfileNameField)]
        public string DBProfileName
        {
            get { return dbname; }
            set { dbname = value; isDirty = true; }
        }

        /// <summary>
        /// On first use this loads the profile named DefaultProfileName. If none is stored, it
        /// caches a new, uncommitted profile, so later reads return that same instance.
        /// </summary>
        public static KioskProfile Default
        {
            get
            {
                if (def == null)
                    def = KioskProfile.GetByName(DefaultProfileName);
                KioskProfile profile = def ?? new KioskProfile { Name = DefaultProfileName };
                def = profile;
                return profile;
            }
        }

        public override KioskProfile CommitChanges()
        {
            // isDirty is checked before the base commit runs.
            if (isDirty && name == DefaultProfileName)
                def = null;
            base.CommitChanges();
            KioskProfile instance = staticEntity;
            var filters = new Dictionary<string, object>();
            filters.Add(NameField, name);
            // After committing, every other stored entity with the same name but a different id is
            // deleted, so the last committed profile with a given name is the one kept.
            foreach (KioskProfile entity in instance.GetEntities(filters))
            {
                if (entity.id != id)
                    instance.DeleteEntity(entity.id);
            }
            return this;
        }

        /// <summary>
        /// Looks up the profile by exact name. Default treats a null result as no stored profile.
        /// </summary>
        public static KioskProfile GetByName(string name)
        {
            var filters = new Dictionary<string, object>();
            filters.Add(NameField, name);
            return staticEntity.GetSingleEntity(filters);
        }
    }
}
