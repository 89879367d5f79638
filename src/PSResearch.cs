/*
 * Reads and writes ResearchDesignId as an XML attribute, under the Research root name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Research")]
    public class PSResearch : PSObject
    {
        [XmlAttribute] public int ResearchDesignId { get; set; }
    }
}
