/*
 * Holds sprite designs in a list and finds one by numeric id or by key with a linear scan,
 * returning the first match or null.
 */
using System.Collections.Generic;

namespace PixelStarships
{
    public class SpriteManager
    {
        public List<SpriteDesign> sprites = new List<SpriteDesign>();

        public SpriteDesign GetSpriteById(int spriteId)
        {
            return sprites.Find(sprite => sprite.SpriteId == spriteId);
        }

        public SpriteDesign GetSpriteByKey(string spriteKey)
        {
            return sprites.Find(sprite => sprite.SpriteKey == spriteKey);
        }
    }
}
