namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Orientation of the display control
    /// </summary>
    public enum AxisOrientation
    {
        /// <summary>left to right orientation</summary>
        Horizontal = 0,
        /// <summary>top to bottom orientation</summary>
        Vertical
    }
}
