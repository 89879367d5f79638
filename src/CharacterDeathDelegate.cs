/*
 * Declares the callback type used for an adventure crew member's death.
 */
namespace PixelStarships
{
    public delegate void CharacterDeathDelegate(CharacterAdventureEntity character);
}
