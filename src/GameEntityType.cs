/*
 * Defines the two entity kinds; Character is 0 and so the default.
 */
namespace PixelStarships
{
    public enum GameEntityType
    {
        Character, AdventureCharacter
    }
}
