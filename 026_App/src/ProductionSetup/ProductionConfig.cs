/*
 * XML entity pairing a location id with a list of item group ids. PrintServerDialog3 loads and
 * stores these through CustomConfig. The entity's own file, cache and file-lock overrides all
 * return null, and the cache setter ignores what it is given.
 */
using System.Collections.Generic;

using Warehouse.Business.Entities;

namespace ProductionSetup
{
    /// <summary>
    /// Configuration of stuff like product group and production location
    /// </summary>
    public class ProductionConfig : XmlEntityBase<ProductionConfig>
    {

        private long locationId;

        private List<long> groupsList;

        public ProductionConfig()
        {

            // Starts with an empty list so callers can enumerate ItemsGroups on a new config
            // without a null check.
            this.groupsList = new List<long>();
            
            this.fromvaluetokey = new Dictionary<long, long>();
        }

        /// <summary>
        /// The setter stores the given list reference as is. PrintServerDialog3 assigns the
        /// selection box's result here.
        /// </summary>
        public List<long> ItemsGroups
        {
            set {
                this.groupsList = value;
            }

            get {
                return this.groupsList;
            }
        }

        private Dictionary<long, long> fromvaluetokey;

        public long LocationID
        {
            set {
                this.locationId = value;
            }

            get {
            	// A stored 0 reads as 1, so a freshly created config reports location 1 until a
            	// location is set.
            	if (locationId == 0)
                {
                    return 1;
                }
                else
                {
                    return this.locationId;
                }
            }
        }

        protected override string EntitiesFile
        {
            get
            {
                return null;
            }
        }

        protected override ProductionConfig[] EntityCache
        {
            get { return null; }
            set { }
        }

        protected override System.Threading.Mutex FileLock
        {
            get { return null; }
        }
    }

    
}
