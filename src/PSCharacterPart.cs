/*
 * Describes one character body part by the sprite ids of its standing, walking and action poses,
 * each with its own border sprite. The ids come from XML attributes. Each XmlIgnore property
 * resolves its id through the shared SpriteManager on every read, so nothing is cached and an
 * unknown id gives null.
 */
using System;
using System.Xml.Serialization;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("CharacterPart")]
    public class PSCharacterPart : PSObject
    {
        [XmlAttribute] public int CharacterPartId { get; set; }
        [XmlAttribute] public int StandardSpriteId { get; set; }
        [XmlAttribute] public int StandardBorderSpriteId { get; set; }
        [XmlAttribute] public int WalkSpriteId { get; set; }
        [XmlAttribute] public int WalkBorderSpriteId { get; set; }
        [XmlAttribute] public int ActionSpriteId { get; set; }
        [XmlAttribute] public int ActionBorderSpriteId { get; set; }

        [XmlIgnore] public SpriteDesign StandardSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(StandardSpriteId);
        [XmlIgnore] public SpriteDesign StandardBorderSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(StandardBorderSpriteId);
        [XmlIgnore] public SpriteDesign WalkSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(WalkSpriteId);
        [XmlIgnore] public SpriteDesign WalkBorderSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(WalkBorderSpriteId);
        [XmlIgnore] public SpriteDesign ActionSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(ActionSpriteId);
        [XmlIgnore] public SpriteDesign ActionBorderSprite => SingletonManager<SpriteManager>.Instance.GetSpriteById(ActionBorderSpriteId);
    }
}
