using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace PixelStarships
{
    [Serializable]
    [XmlRoot("Animation")]
    public class PSAnimation : PSObject
    {
        [XmlAttribute] public int AnimationId { get; set; }
        [XmlAttribute] public string AnimationKey { get; set; }
        /// <summary>
        /// Sprite ids of the frames, comma separated.
        /// </summary>
        [XmlAttribute] public string SpriteIds { get; set; } = string.Empty;
        [XmlAttribute] public float FrameTime { get; set; } = 0.1f;

        [XmlIgnore]
        public GameObject prefab;

        [XmlIgnore]
        public List<SpriteDesign> Frames => SpriteIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(id => SingletonManager<SpriteManager>.Instance.GetSpriteById(int.Parse(id))).ToList();

        /// <summary>
        /// Makes the given template this animation's prefab, showing its first frame at that
        /// frame's size; null keeps the prefab it has.
        /// </summary>
        public void CreatePrefab(GameObject template)
        {
            if (template != null)
            {
                prefab = template;
                prefab.name = AnimationKey;
                prefab.GetComponent<AnimationObject>().anim = this;
                Singleton<SharedManager>.Instance.SetImageWithUnitySprite(prefab, Frames.FirstOrDefault());
            }
        }
    }
}
