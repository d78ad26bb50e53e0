namespace Warehouse.AxisWidgets
{
    /// <summary>
    /// Result of the dialog.
    /// <para/>
    /// Although this is a single command dialog (not a window) you need to put
    /// <see cref="Warehouse.AxisWidgets.AxisCommandBar"/> or <see cref="Warehouse.AxisWidgets.AxisCommandBarSheets"/>
    /// to the dialog content to see the buttons.
    /// </summary>
    public enum AxisDialogResult
    {
        /// <summary>Default interval state</summary>
        NotDefined = 0,
        /// <summary>Dialog result is "Ok" or "Yes"</summary>
        Accepted,
        /// <summary>Dialog result is "Cancel" or "No"</summary>
        Canceled,
        DeleteConfirm,
        None = NotDefined,
        Undefined = NotDefined,
        OK = Accepted,
        Ok = Accepted,
        Yes = Accepted,
        Accept = Accepted,
        Apply = Accepted,
        Cancel = Canceled
    }
}
