/*
 * An add-in at the data-paths extension point that lists extra files in the user application-data
 * folder.
 */
using ValtaTro.Addins;
using System.Collections.Generic;
using System.IO;
// ReSharper disable MemberCanBeMadeStatic.Global

namespace Warehouse.Data
{
    [Extension("/Warehouse/Data/Paths")]
    public class PeldevioStoragePathsAddin : StoragePaths, IStoragePaths
    {        
        /// <summary>
        /// Because this is declared with new, a call through a StoragePaths-typed reference reaches
        /// the base GetAll, not this list.
        /// </summary>
        public new IEnumerable<string> GetAll()
        {
	        return
	        [
		        Path.Combine(UserAppDataFolder, "backuprestore.xml"),
		        Path.Combine(UserAppDataFolder, "barcodedockpreviewlayout.xml"),
		        Path.Combine(UserAppDataFolder, "billiards.xml"),
		        Path.Combine(UserAppDataFolder, "ValtaTro.exe.config.back")
	        ];
        }
    }
}
