/*
 * Reads and writes ShipLevel as an XML attribute, under the ShipDesign root name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("ShipDesign")]
    public class ShipDesign : PSObject
    {
        [XmlAttribute] public int ShipLevel { get; set; }
    }
}
