/*
 * Holds ten numeric stat values of a character, each read from and written to an XML attribute of
 * the same name by XmlSerializer. PSCharacter keeps one instance of it in currentStats.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    public class CharacterStats
    {
        [XmlAttribute] public double HP { get; set; }
        [XmlAttribute] public double ATK { get; set; }
        [XmlAttribute] public double RPR { get; set; }
        [XmlAttribute] public double ABL { get; set; }
        [XmlAttribute] public double STA { get; set; }
        [XmlAttribute] public double PLT { get; set; }
        [XmlAttribute] public double SCI { get; set; }
        [XmlAttribute] public double ENG { get; set; }
        [XmlAttribute] public double WPN { get; set; }
        [XmlAttribute] public double RST { get; set; }
    }
}
