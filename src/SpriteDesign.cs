using System;
using System.Xml.Serialization;
using UnityEngine;

namespace PixelStarships
{
    /// <summary>
    /// A sprite as the server describes it; the art is blank, so its Unity sprite is an empty one of
    /// the same size, named after the key.
    /// </summary>
    [Serializable]
    [XmlRoot("Sprite")]
    public class SpriteDesign : PSObject
    {
        [NonSerialized]
        private Sprite _unitySprite;

        [XmlAttribute] public int SpriteId { get; set; }
        [XmlAttribute] public string SpriteKey { get; set; }
        [XmlAttribute] public int Width { get; set; }
        [XmlAttribute] public int Height { get; set; }

        [XmlIgnore]
        public Sprite UnitySprite
        {
            get
            {
                if (_unitySprite == null)
                {
                    _unitySprite = Sprite.Create(new Texture2D(Width, Height), new Rect(0, 0, Width, Height), new Vector2(0.5f, 0.5f));
                    _unitySprite.name = SpriteKey;
                }
                return _unitySprite;
            }
        }
    }
}
