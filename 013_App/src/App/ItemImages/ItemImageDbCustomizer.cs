/*
 * After a database is created, fills in item images or runs one stored statement, depending on the
 * creation type, and then refreshes the item grid's images. It hooks in through the extension path
 * given on the class.
 */
using System.IO;
using ValtaTro.Addins;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using App.Resources;
using Gdk;

namespace App.ItemImages
{
    [Extension("/Warehouse/Business/DBCustomizer")]
    public class ItemImageDbCustomizer : IDBCustomizer
    {
        public void DbCreated(string dbName, CreateDatabaseType createDatabaseType)
        {
            if (createDatabaseType == CreateDatabaseType.Clean)
            {
                var items = Item.GetAll(null, false, true, true, false);
            
                foreach (Item item in items)
                {
                    // Each item gets its own file path: the app folder, a fixed prefix, the item's
                    // code, then a fixed suffix.
                    string itemImageFile = StoragePaths.AppFolder + StringTable.GetString264() + item.Code + StringTable.GetString265();
                    
                    // Items with no matching file are skipped.
                    if (System.IO.File.Exists(itemImageFile))
                    {
                        new Pixbuf(itemImageFile)
                            .ImageFromPixbuf()
                            .SaveForItem(item.Id, 0);
                    }
                }
            }
            else if (createDatabaseType == CreateDatabaseType.Clean2)
            {
                // Runs with no parameters.
                BusinessDomain.DataAccessProvider.ExecuteNonQuery(StringTable.GetString266(), new DbParam[] { });
            }
            
            // This refresh runs for every creation type, including ones that match neither branch.
            ItemsGridView.ReloadItemImages();
        }
    }
}
