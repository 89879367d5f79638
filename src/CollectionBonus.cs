/*
 * Carries one integer percentage as an XML attribute; every PSCharacter keeps one instance.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    public class CollectionBonus
    {
        [XmlAttribute] public int resurrectHpPercentage { get; set; }
    }
}
