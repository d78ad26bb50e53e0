/*
 * Lists four configuration file paths in the user application data folder. Each file name is a
 * base name followed by the configuration suffix and ".xml". The first base name is "finances" and
 * the other three come from the string table.
 */
using System.Collections.Generic;
using System.IO;
using App.Resources;
using ValtaTro.Addins;
using Warehouse.Data;

namespace App.ItemImages
{
    [Extension("/Warehouse/Data/Paths")]
    public class StoragePathsProvider : StoragePaths, IStoragePaths
    {
        public IEnumerable<string> GetAll()
        {
            return new string[]
            {
                Path.Combine(UserAppDataFolder, "finances" + ConfigFileSufix + ".xml"),
                Path.Combine(UserAppDataFolder, StringTable.GetString2() + ConfigFileSufix + ".xml"),
                Path.Combine(UserAppDataFolder, StringTable.GetString3() + ConfigFileSufix + ".xml"),
                Path.Combine(UserAppDataFolder, StringTable.GetString4() + ConfigFileSufix + ".xml")
            };
        }
    }
}
