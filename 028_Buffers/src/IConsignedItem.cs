   /*
    * Exposes a remaining consigned quantity as a readable, writable double.
    */
   using Warehouse.Data;
using Warehouse.Data.Model;
namespace Buffers{
    public interface IConsignedItem
    {
        double RemainingConsignedQuantity
        {
            get; set;
        }
    }

}
