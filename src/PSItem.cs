/*
 * Reads and writes ItemId and ItemDesignId as XML attributes, under the Item root element name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Item")]
    public class PSItem : PSObject
    {
        [XmlAttribute] public int ItemId { get; set; }
        [XmlAttribute] public int ItemDesignId { get; set; }
    }
}
