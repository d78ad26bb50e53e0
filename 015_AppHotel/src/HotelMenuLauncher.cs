using Warehouse.Business;

namespace App.Hotel
{
    public partial class HotelMenuLauncher
    {
        // The stored permissions onto the hotel's nodes, once a database is there to read them from.
        private static void RestrictionsFromDatabase ()
        {
            if (BusinessDomain.DataAccessProvider != null)
                BusinessDomain.RestrictionTree.ReloadRestrictions ();
        }
    }
}
