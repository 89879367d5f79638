/*
 * Describes an item design that XmlSerializer reads from attributes. The XmlIgnore properties turn
 * ImageSpriteId and CharacterPartId into objects by searching the shared SpriteManager and
 * CharacterManager lists on every read, and they give null when no entry matches.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("ItemDesign")]
    public class ItemDesign : PSObject
    {
        [XmlAttribute] public int ItemDesignId { get; set; }
        [XmlAttribute] public int ImageSpriteId { get; set; }
        [XmlAttribute] public int CharacterPartId { get; set; }
        [XmlAttribute] public int AnimationId { get; set; }

        [XmlIgnore]
        public SpriteDesign ImageSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(ImageSpriteId);

        [XmlIgnore]
        public PSCharacterPart CharacterPart =>
            SingletonManager<CharacterManager>.Instance.characterParts.Find(part => part.CharacterPartId == CharacterPartId);
    }
}
