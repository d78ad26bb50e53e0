/*
 * Builds a touch picker window for one combo item. It shows a base-price header, a grid of toggle
 * chips for each visible group, optional modifier chips, a note entry and a quantity stepper, and
 * a footer with a validation hint and the line total. Turning an option chip on passes through
 * Chip_ToggledChanged, which applies the group's selection limit. Refresh then validates a freshly
 * built Selection with ComboService, quotes the total and enables the accept button only when the
 * selection is valid. Callers run ShowDialog, then read Selection, Quantity, SelectedModifiers and
 * Note or ComposedNote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Gtk;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant;
using Warehouse.Business.Restaurant.Combo;
using Warehouse.Component;
using Warehouse.Presentation;
using Warehouse.Data;

namespace App.ItemImages
{
    /// <summary>Combo/menu picker (touch). Returns a ComboSelection + quantity.</summary>
    public sealed class ComboDialog
    {
        private readonly Item combo;
        private readonly ComboDefinition def;
        private readonly PriceGroup priceGroup;
        /// <summary>
        /// Used both to grey out unavailable options and as input to validation; a null argument
        /// becomes an empty set.
        /// </summary>
        private readonly ISet<long> soldOut;
        private readonly ComboSelectionOptions options;
        private readonly double scale;
        /// <summary>
        /// Holds only option chips, not modifier chips, so Selection reads its state from here
        /// alone.
        /// </summary>
        private readonly Dictionary<AxisToggleButton, ComboOption> chips = new Dictionary<AxisToggleButton, ComboOption>();
        /// <summary>
        /// Lets the toggle handler find the group of the option it was given, and so find its
        /// sibling chips.
        /// </summary>
        private readonly Dictionary<ComboOption, ComboGroup> groupOf = new Dictionary<ComboOption, ComboGroup>();
        private readonly List<AxisToggleButton> modifierChips = new List<AxisToggleButton>();
        private readonly Label totalLabel, hintLabel, qtyLabel;
        private Entry txtNote;
        /// <summary>
        /// Re-entrancy guard: while the handler changes other chips, their own ToggledChanged
        /// events return at once.
        /// </summary>
        private bool settingChips;
        /// <summary>
        /// Kept at 1 or more by the constructor and by ChangeQuantity.
        /// </summary>
        private double quantity;

        public ComboDialog(Item combo, ComboDefinition def, PriceGroup priceGroup, ISet<long> soldOut, ComboSelectionOptions options = null)
        {
            this.combo = combo;
            this.def = def;
            this.priceGroup = priceGroup;
            this.soldOut = soldOut ?? new HashSet<long>();
            this.options = options ?? new ComboSelectionOptions();
            scale = PresentationDomain.ScreenRetinaScale;
            // A preset quantity of 0 or below starts the stepper at 1.
            quantity = Math.Max(1, this.options.Quantity);

            // Sized for touch on a ~1024px screen.
            int chipW = A(ShellState.CompactScreen ? 140 : 160);
            int chipH = A(ShellState.CompactScreen ? 38 : 44);
            // The chip grids use 3 columns on screens up to 1024 wide and 4 on wider ones.
            uint cols = (uint)(ScreenInfo.Width <= 1024 ? 3 : 4);

            Box mainBox = new Box(Orientation.Vertical, A(10));

            // Base price header + optional sold-out toggle.
            Box headerBox = new Box(Orientation.Horizontal, A(8));
            Label baseLabel = new Label { Xalign = 0, Hexpand = true };
            baseLabel.Markup = ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString10()) + StringTable.GetString11() + Currency.ToString(
                combo.GetPriceWithVAT(combo.GetPriceGroupPrice(priceGroup), PriceType.SalePrice)), PangoStyle.TextSize.Medium, null, false, false, false, false);
            headerBox.Append(baseLabel);
            if (this.options.AllowSoldOutToggle)
            {
                AxisToggleButton soldOutBtn = new AxisToggleButton(Translator.GetString(StringTable.GetString12())) { DrawBackground = true };
                soldOutBtn.SetSizeRequest(A(130), chipH);
                soldOutBtn.GtkLabel.Markup = ShellState.CreatePangoStyle(soldOutBtn.Label, PangoStyle.TextSize.Medium, null, true, false, false, false);
                // Starts pressed when the combo's id is in the sold-out set; each toggle is
                // written through SoldOutList.Set, and a failure is logged rather than thrown.
                soldOutBtn.Toggled = this.soldOut.Contains(combo.Id);
                soldOutBtn.ToggledChanged += (o, args) =>
                {
                    try { SoldOutList.Set(combo.Id, soldOutBtn.Toggled); }
                    catch (Exception ex) { ErrorHandling.LogException(ex, ErrorSeverity.Medium); }
                };
                headerBox.Append(soldOutBtn);
            }
            mainBox.Append(headerBox);

            // Choices, grouped.
            ComboSelection preset = this.options.Preset;
            foreach (ComboGroup group in def.VisibleGroups)
            {
                Label gLabel = new Label { Xalign = 0, MarginTop = A(6) };
                gLabel.Markup = ShellState.CreatePangoStyle(this.Describe(group), PangoStyle.TextSize.Medium, null, true, false, false, false);
                mainBox.Append(gLabel);

                Grid grid = new Grid { ColumnSpacing = (uint)A(6), RowSpacing = (uint)A(6), ColumnHomogeneous = true };
                int col = 0;

                foreach (ComboOption opt in group.Options)
                {
                    Item item = opt.Item;
                    // Options with no item get no chip, so they can never be part of Selection.
                    if (item == null) continue;

                    bool available = ComboService.OptionAvailable(opt, this.soldOut);
                    AxisToggleButton chip = new AxisToggleButton(this.OptionLabel(opt, item, available)) { DrawBackground = true };
                    chip.SetSizeRequest(chipW, chipH);
                    chip.GtkLabel.Wrap = true; chip.GtkLabel.LineWrapMode = Pango.WrapMode.WordChar;
                    chip.GtkLabel.Markup = ShellState.CreatePangoStyle(chip.Label, PangoStyle.TextSize.Medium, null, false, false, false, false);
                    // Unavailable options are still listed, with a suffix, but cannot be tapped.
                    chip.Sensitive = available;
                    chip.CustomData = opt;

                    chips[chip] = opt;
                    groupOf[opt] = group;
                    bool toggled;
                    // With a preset, a chip's starting state comes only from the preset; without
                    // one, default options start on if they are available.
                    if (preset != null) toggled = preset.Contains(opt.Id);
                    else toggled = opt.IsDefault && available;
                    // A required single-select group with exactly one available choice gets that choice preselected.
                    if (!toggled && preset == null && available && group.MinSelect >= 1 && group.MaxSelect == 1
                        && group.Options.Count(o => ComboService.OptionAvailable(o, this.soldOut)) == 1)
                        toggled = true;
                    // The state is set before the handler is attached, so presets never trigger
                    // max enforcement; the constructor's final Refresh validates them instead.
                    chip.Toggled = toggled;
                    chip.ToggledChanged += Chip_ToggledChanged;
                    // Chips fill row by row: with 4 columns, the sixth chip (col 5) lands in
                    // column 1 of row 1.
                    grid.Attach(chip, col % (int)cols, col / (int)cols, 1, 1);
                    col++;
                }
                mainBox.Append(grid);
            }

            // Line modifiers, multi-select
            if (this.options.Modifiers != null && this.options.Modifiers.Count > 0)
            {
                Label modLabel = new Label { Xalign = 0, MarginTop = A(6) };
                modLabel.Markup = ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString13()), PangoStyle.TextSize.Medium, null, true, false, false, false);
                mainBox.Append(modLabel);

                Grid modGrid = new Grid { ColumnSpacing = (uint)A(6), RowSpacing = (uint)A(6), ColumnHomogeneous = true };
                int mCol = 0;
                IList<string> selected = this.options.SelectedModifiers ?? new List<string>();
                // Blank names are dropped, and names that differ only by case collapse to the
                // first one seen.
                foreach (string name in this.options.Modifiers.Where(x => !String.IsNullOrWhiteSpace(x)).Distinct(StringComparer.CurrentCultureIgnoreCase))
                {
                    AxisToggleButton chip = new AxisToggleButton(name) { DrawBackground = true };
                    chip.SetSizeRequest(chipW, chipH);
                    chip.GtkLabel.Markup = ShellState.CreatePangoStyle(name, PangoStyle.TextSize.Medium, null, false, false, false, false);
                    // Preselection also ignores case, to match the de-duplication above.
                    chip.Toggled = selected.Contains(name, StringComparer.CurrentCultureIgnoreCase);
                    this.modifierChips.Add(chip);
                    modGrid.Attach(chip, mCol % (int)cols, mCol / (int)cols, 1, 1);
                    mCol++;
                }
                mainBox.Append(modGrid);
            }

            // Optional line note.
            if (this.options.ShowNote)
            {
                // Created only when a note is shown; otherwise Note falls back to the preset note.
                this.txtNote = new Entry
                {
                    PlaceholderText = Translator.GetString(StringTable.GetString14()),
                    Text = this.options.Note ?? string.Empty,
                    MarginTop = this.A(6)
                };
                this.txtNote.SetSizeRequest(-1, this.A(40));
                AxisKeyboard.Attach(this.txtNote, ShellState.CompactScreen ? 0.6 : 0.72, true, true);
                mainBox.Append(this.txtNote);
            }

            // Quantity + total
            Box footer = new Box(Orientation.Horizontal, A(12)) { MarginTop = A(8) };
            // Always created, because Refresh writes to it even when the stepper is hidden; it is
            // only placed in the footer when ShowQuantity is set.
            qtyLabel = new Label { Xalign = 0.5f };
            qtyLabel.SetSizeRequest(A(48), -1);
            if (this.options.ShowQuantity)
            {
                AxisButton minus = new AxisButton(StringTable.GetString15()) { DrawBackground = true };
                minus.SetSizeRequest(A(56), chipH);
                minus.GtkLabel.Markup = ShellState.CreatePangoStyle(StringTable.GetString15(), PangoStyle.TextSize.Large, null, true, false, false, false);
                minus.Clicked += (o, args) => this.ChangeQuantity(-1);
                AxisButton plus = new AxisButton(StringTable.GetString16()) { DrawBackground = true };
                plus.SetSizeRequest(A(56), chipH);
                plus.GtkLabel.Markup = ShellState.CreatePangoStyle(StringTable.GetString16(), PangoStyle.TextSize.Large, null, true, false, false, false);
                plus.Clicked += (o, args) => this.ChangeQuantity(1);
                footer.Append(minus); footer.Append(qtyLabel); footer.Append(plus);
            }

            hintLabel = new Label { Xalign = 0, Hexpand = true, Wrap = true };
            footer.Append(hintLabel);
            totalLabel = new Label { Xalign = 1 };
            footer.Append(totalLabel);

            ScrolledWindow scroller = new ScrolledWindow
            {
                HscrollbarPolicy = PolicyType.Never,
                VscrollbarPolicy = PolicyType.Automatic,
                KineticScrolling = true,
                Vexpand = true
            };
            scroller.Add(mainBox);

            // Keep the picker on the touch screen (the dialog footer + close X must stay
            // visible); the content scrolls when a combo has many groups.
            int width = Math.Min(ScreenInfo.Width - A(40), A(ShellState.CompactScreen ? 720 : 860));
            // Example at scale 1 on a 1024x768 non-compact screen: width = min(984, 860) = 860,
            // body height = min(538, 560) = 538, scroller width 836.
            int maxBody = Math.Min(ScreenInfo.Height - A(230), A(560));
            scroller.SetSizeRequest(width - A(24), maxBody);

            Box outer = new Box(Orientation.Vertical, A(6));
            outer.Append(scroller);
            outer.Append(footer);

            // Window must be assigned before the Refresh below, so that the accept button's
            // sensitivity is set on the first pass.
            Window = new AxisWindow(outer, StringTable.GetString17(), WindowType.Toplevel, false, width, -1)
            {
                Heading = combo.Name
            };
            // A null AcceptLabel falls back to the translated default text.
            Window.OptionsButton.Label = this.options.AcceptLabel ?? Translator.GetString(StringTable.GetString18());
            Window.OptionsButton.GtkLabel.Markup = ShellState.CreatePangoStyle(Window.OptionsButton.Label, PangoStyle.TextSize.Large, null, true, false, false, false);
            Window.HideButton.GtkLabel.Markup = ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString19()), PangoStyle.TextSize.Large, null, true, false, false, false);

            // The first validation and total, covering the defaults and presets applied above.
            Refresh();
        }

        /// <summary>The window to run for the result.</summary>
        public AxisWindow Window { get; }

        public AxisDialogResult ShowDialog() => this.Window.Run(false);

        public ComboSelection Selection
        {
            get
            {
                // Built anew on every read from the chips that are currently pressed; each chosen
                // option is added with a count of 1.
                ComboSelection selection = new ComboSelection { ItemId = this.def.ItemId };
                foreach (KeyValuePair<AxisToggleButton, ComboOption> c in this.chips.Where(c => c.Key.Toggled))
                    selection.Add(c.Value.Id, 1);
                return selection;
            }
        }

        public double Quantity => this.quantity;

        /// <summary>
        /// Returns the chip labels, which are the de-duplicated modifier names.
        /// </summary>
        public List<string> SelectedModifiers => this.modifierChips.Where(c => c.Toggled).Select(c => c.Label).ToList();

        /// <summary>
        /// Typed text is passed through RestaurantNote.Clean with a limit of 255; without a note
        /// entry the preset note is returned unchanged.
        /// </summary>
        public string Note => this.txtNote == null ? (this.options.Note ?? string.Empty) : RestaurantNote.Clean(this.txtNote.Text, 255);

        /// <summary>
        /// Combines the chosen modifiers and the note through RestaurantNote.Compose, with an empty
        /// third argument.
        /// </summary>
        public string ComposedNote => RestaurantNote.Compose(this.SelectedModifiers, this.Note, string.Empty);

        private void Chip_ToggledChanged(object o, EventArgs args)
        {
            if (this.settingChips) return;
            // Ignores senders that are not option chips.
            if (!(o is AxisToggleButton chip) || !this.chips.TryGetValue(chip, out ComboOption opt)) return;
            ComboGroup group = groupOf[opt];

            settingChips = true;
            try
            {
                // Only turning a chip on is checked here; turning one off can drop below
                // MinSelect, which Validate in Refresh then reports.
                if (chip.Toggled)
                {
                    List<AxisToggleButton> others = chips.Where(c => c.Key != chip && groupOf[c.Value] == group && c.Key.Toggled).Select(c => c.Key).ToList();
                    if (group.MaxSelect == 1)
                    {
                        // In a single-select group the new choice wins and every other pressed
                        // chip in that group is released.
                        foreach (AxisToggleButton other in others) other.Toggled = false; // radio
                    }
                    else if (group.MaxSelect > 0 && others.Count + 1 > group.MaxSelect)
                    {
                        // The event this raises is absorbed by the settingChips guard.
                        chip.Toggled = false; // enforce max
                    }
                }
            }
            finally { settingChips = false; }
            // Runs after the guard is cleared and for every change, including chips turned off.
            this.Refresh();
        }

        private void ChangeQuantity(int delta)
        {
            // A configured maximum of 0 falls back to the warning maximum; if that is also 0 or
            // below, no upper cap applies.
            double maxAllowed = ShellState.AppConfig.MaximumAllowedQuantity.Equals(0) ? ShellState.AppConfig.WarningMaximumQuantity : ShellState.AppConfig.MaximumAllowedQuantity;
            // Example: quantity 1 with delta -1 gives max(1, 0) = 1; with a cap of 10, quantity 10
            // plus 1 stays at 10.
            quantity = Math.Max(1, quantity + delta);
            if (maxAllowed > 0) quantity = Math.Min(quantity, maxAllowed);
            this.Refresh();
        }

        private void Refresh()
        {
            qtyLabel.Markup = ShellState.CreatePangoStyle(Warehouse.Business.Entities.Quantity.ToString(quantity), PangoStyle.TextSize.Large, null, true, false, false, false);

            string error;
            bool valid = ComboService.Validate(def, Selection, soldOut, out error);
            // The error is escaped because it is inserted into Pango markup.
            hintLabel.Markup = valid ? string.Empty : StringTable.GetString20() + GLib.Markup.EscapeText(error) + StringTable.GetString21();

            // The unit quote for the current selection times the quantity: a UnitTotal of 12.50 at
            // quantity 3 gives 37.50.
            double lineTotal = ComboService.Quote(def, Selection, priceGroup).UnitTotal * quantity;
            totalLabel.Markup = ShellState.CreatePangoStyle(Translator.GetString(StringTable.GetString22()) + StringTable.GetString11() + Currency.ToString(lineTotal), PangoStyle.TextSize.Large, null, true, false, false, false);

            // Blocks accepting an invalid selection; the null check covers calls made before
            // Window exists.
            if (Window != null) Window.OptionsButton.Sensitive = valid;
        }

        private string Describe(ComboGroup group)
        {
            string rule;
            // The order of the branches matters: min 1 / max 1 matches the first; min 0 / max 3
            // the second; min 2 / max 2 the third; min 1 / max 3 the fourth; any max of 0 or below
            // the last, which shows only the minimum.
            if (group.MinSelect >= 1 && group.MaxSelect == 1) rule = Translator.GetString(StringTable.GetString23());
            else if (group.MinSelect == 0 && group.MaxSelect > 0) rule = String.Format(Translator.GetString(StringTable.GetString24()), group.MaxSelect);
            else if (group.MinSelect == group.MaxSelect && group.MaxSelect > 0) rule = String.Format(Translator.GetString(StringTable.GetString25()), group.MinSelect);
            else if (group.MaxSelect > 0) rule = String.Format(Translator.GetString(StringTable.GetString26()), group.MinSelect, group.MaxSelect);
            else rule = String.Format(Translator.GetString(StringTable.GetString27()), group.MinSelect);
            return group.Name + StringTable.GetString28() + rule;
        }

        private string OptionLabel(ComboOption opt, Item item, bool available)
        {
            string label = item.Name;
            // The amount prefix appears only for positive quantities other than 1, e.g. 2 becomes
            // "2" + separator + name.
            if (opt.Quantity > 0 && !Warehouse.Data.Number.IsEqualTo(opt.Quantity, 1))
                label = Warehouse.Business.Entities.Quantity.ToString(opt.Quantity) + StringTable.GetString29() + label;
            // The option's price for this price group, including VAT, is shown only when it is
            // above zero, so free or negative options get no price suffix.
            double delta = item.GetPriceWithVAT(opt.PriceFor(priceGroup), PriceType.SalePrice);
            if (delta > 0) label += StringTable.GetString30() + Currency.ToString(delta);
            // Uses the same translated sold-out text as the header toggle.
            if (!available) label += StringTable.GetString31() + Translator.GetString(StringTable.GetString12()) + StringTable.GetString32();
            return label;
        }

        /// <summary>
        /// Converts design pixels to device pixels by the screen scale, rounded: at scale 2, A(160)
        /// = 320.
        /// </summary>
        private int A(double d) => (Int32)Math.Round(d * this.scale);
    }
}
