/*
 * Defines six border colour values; None is 0, so an unset field reads as None.
 */
namespace PixelStarships
{
    public enum CharacterPartBorderColor
    {
        None, Green, Red, Yellow, DarkGreen, DarkGrey
    }
}
