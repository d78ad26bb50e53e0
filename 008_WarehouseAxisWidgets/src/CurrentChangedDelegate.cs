/*
 * Defines a void callback that takes the selected item as an untyped object.
 */
namespace Warehouse.AxisWidgets
{
    public delegate void CurrentChangedHandler(object selected);
}
