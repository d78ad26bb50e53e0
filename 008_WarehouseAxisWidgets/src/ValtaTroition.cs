namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Possible position of the control
    /// <i>Any</i> value is used by the layout container
    /// to fit all elements including Left-Right-Top-Bottom
    /// widgets and clients widget at the center e.g. both
    /// Scrolls are in "Any" position.
    /// </summary>
    public enum ValtaTroition
    {
        /// <summary>Top</summary>
        Top = 0,
        /// <summary>Right side</summary>
        Right,
        /// <summary>Bottom</summary>
        Bottom,
        /// <summary>Left side</summary>
        Left,
        /// <summary>Any</summary>
        Any,
        TopLeft,
        End = Right,
        Undescribed = Any
    }
}
