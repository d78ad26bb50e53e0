namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Alone is zero, so an unset group style reads as Alone.
    /// </summary>
    public enum AxisGroupStyle
    {
        /// <summary>Element placed alone</summary>
        Alone = 0,
        /// <summary>Element placed at the left side in a group</summary>
        Left,
        /// <summary>Element placed at the center side in a group</summary>
        Center,
        /// <summary>Element placed at the right side in a group</summary>
        Right,
        Group = Center
    }
}
