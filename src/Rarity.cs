/*
 * Defines seven rarity values in order; Common is 0.
 */
namespace PixelStarships
{
    public enum Rarity
    {
        Common, Elite, Unique, Epic, Hero, Special, Legendary
    }
}
