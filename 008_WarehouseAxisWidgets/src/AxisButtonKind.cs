namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Visual language for <see cref="Controls.AxisButton"/> (ship-release-readiness theme baseline).
    /// </summary>
    public enum AxisButtonKind
    {
        /// <summary>
        /// Zero, so an unassigned kind is Default; the rest are numbered by declaration order, so
        /// reordering them changes their numeric values.
        /// </summary>
        Default = 0,
        /// <summary>Catalogue / POS item surfaces (theme: item-card hover).</summary>
        ItemCard,
        Tile,
        Pay,
        Send,
        Refund,
        /// <summary>Standard sheet row / primary (Approve, Save, Next).</summary>
        SheetPrimary,
        /// <summary>Standard sheet row / secondary (Cashiers, Back).</summary>
        SheetSecondary,
        /// <summary>Standard sheet row / close (Exit, × dismiss).</summary>
        SheetClose,
        /// <summary>Cover-lock "checking devices" affordance (magenta).</summary>
        LocationBusy,
        Key,
        BeveldGrayYellow,
        BeveldGreenRedWhite,
        CronosDarkBlueYellow,
        Group = Tile,
        Item = ItemCard,
        Primary = SheetPrimary
    }
}
