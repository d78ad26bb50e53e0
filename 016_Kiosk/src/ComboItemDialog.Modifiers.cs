using System.Collections.Generic;
using Warehouse.Business.Entities;
using Warehouse.Business.Restaurant.Combo;

namespace Kiosk
{
    public sealed partial class ComboItemDialog
    {
        /// <summary>The free modifiers offered with an item (its menu definition's), as a new list the caller may add to.</summary>
        public static List<string> ProductModifiers(Item item)
        {
            ComboDefinition definition = item == null ? null : ComboDefinition.Cache.Get(item.Id);
            return definition == null ? new List<string>() : new List<string>(definition.Modifiers);
        }
    }
}
