/*
 * Reads and writes AllianceId as an XML attribute, under the Alliance root name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Alliance")]
    public class PSAlliance : PSObject
    {
        [XmlAttribute] public int AllianceId { get; set; }
    }
}
