using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("ShipDesign")]
    public class ShipDesign : PSObject
    {
        [XmlAttribute] public int ShipDesignId { get; set; }
        [XmlAttribute] public int ShipLevel { get; set; }
    }
}
