/*
 * Holds one crew design read from XML attributes: rarity, level cap, ability type, walking and run
 * speeds, and the part ids of head, body and leg. CharacterEntity's wandering moves at twenty
 * times WalkingSpeed.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("CharacterDesign")]
    public class CharacterDesign : PSObject
    {
        [XmlAttribute] public int CharacterDesignId { get; set; }
        [XmlAttribute] public Rarity Rarity { get; set; }
        [XmlAttribute] public int MaxCharacterLevel { get; set; }
        [XmlAttribute] public SpecialAbilityType SpecialAbilityType { get; set; }
        [XmlAttribute] public double WalkingSpeed { get; set; }
        [XmlAttribute] public double RunSpeed { get; set; }
        [XmlAttribute] public int HeadPartId { get; set; }
        [XmlAttribute] public int BodyPartId { get; set; }
        [XmlAttribute] public int LegPartId { get; set; }
    }
}
