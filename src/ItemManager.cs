/*
 * Holds item designs in a list; the lookup by id scans it and returns the first match, or null.
 */
using System.Collections.Generic;

namespace PixelStarships
{
    public class ItemManager
    {
        public List<ItemDesign> itemDesigns = new List<ItemDesign>();

        public ItemDesign GetItemDesignByID(int itemDesignId)
        {
            return itemDesigns.Find(itemDesign => itemDesign.ItemDesignId == itemDesignId);
        }
    }
}
