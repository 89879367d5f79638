/*
 * Holds a ship's id, design and items, read from a Ship element; GetItemByItemId scans Items and
 * returns the first match, or null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Ship")]
    public class PSShip : PSObject
    {
        [XmlAttribute] public int ShipId { get; set; }

        public ShipDesign ShipDesign = new ShipDesign();
        public List<PSItem> Items = new List<PSItem>();

        public PSItem GetItemByItemId(int itemId)
        {
            return Items.Find(item => item.ItemId == itemId);
        }
    }
}
