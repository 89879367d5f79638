/*
 * Reads and writes AchievementDesignId as an XML attribute, under the Achievement root element
 * name.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Achievement")]
    public class PSAchievement : PSObject
    {
        [XmlAttribute] public int AchievementDesignId { get; set; }
    }
}
