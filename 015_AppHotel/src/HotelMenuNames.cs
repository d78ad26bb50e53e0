/*
 * Holds the string keys for the hotel menu entries and builds a permission tree from them. The
 * tree has a root keyed by MenuHotel and labelled by StayLabels.Title, with one child per entry
 * key in declaration order. Each label is a lambda, so the text is translated when it is read, not
 * when the tree is built. Only the RemoveCharges and Setup children call RestrictByDefaultFor with
 * the Supervisor level.
 */
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Presentation;
using Warehouse.Presentation.OS;

namespace App.Hotel
{
    /// <summary>
    /// These values are the keys that the restriction nodes carry. Changing a value changes the
    /// node key itself, not only a display name.
    /// </summary>
    public static class HotelMenuNames
    {
        // primary navigation verbs
        public const string MenuHotel = "mnuHotel";               // top-level grouping submenu
        /// <summary>
        /// Desk through RemoveCharges become direct children of the MenuHotel node, in this order.
        /// </summary>
        public const string Desk = "mnuHotelDesk";
        public const string Rack = "mnuHotelRack";
        public const string Rooms = "mnuHotelRooms";
        public const string Housekeeping = "mnuHotelHousekeeping";
        public const string Book = "mnuHotelBook";
        public const string CancelStays = "mnuHotelCancelStays";
        public const string CheckInOut = "mnuHotelCheckInOut";
        public const string Charges = "mnuHotelCharges";
        public const string RemoveCharges = "mnuHotelRemoveCharges";

        // setup / configuration
        public const string Setup = "mnuHotelSetup";

        // permissions for the above; removing charges and setup are restricted by default
        public static RestrictionNode BuildHotelMenuTree() => new RestrictionNode(MenuHotel, () => StayLabels.Title,
            new RestrictionNode(Desk, () => Translator.GetString("Desk")),
            new RestrictionNode(Rack, () => Translator.GetString("Rack")),
            new RestrictionNode(Rooms, () => Translator.GetString("Rooms")),
            new RestrictionNode(Housekeeping, () => Translator.GetString("Housekeeping")),
            new RestrictionNode(Book, () => Translator.GetString("Book")),
            new RestrictionNode(CancelStays, () => Translator.GetString("Cancel stays")),
            new RestrictionNode(CheckInOut, () => Translator.GetString("Check in/out")),
            new RestrictionNode(Charges, () => Translator.GetString("Charge to room")),
            new RestrictionNode(RemoveCharges, () => Translator.GetString("Remove charges")).RestrictByDefaultFor(UserAccessLevel.Supervisor),
            new RestrictionNode(Setup, () => Translator.GetString("Hotel setup")).RestrictByDefaultFor(UserAccessLevel.Supervisor));
    }
}
