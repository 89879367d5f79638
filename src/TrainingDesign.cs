/*
 * Reads and writes TrainingDesignId as an XML attribute, under the TrainingDesign root name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("TrainingDesign")]
    public class TrainingDesign : PSObject
    {
        [XmlAttribute] public int TrainingDesignId { get; set; }
    }
}
