/*
 * Reads and writes MissionDesignId as an XML attribute, with MissionDesign as the root element
 * name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("MissionDesign")]
    public class MissionDesign : PSObject
    {
        [XmlAttribute] public int MissionDesignId { get; set; }
    }
}
