/*
 * Declares an empty marker interface that types can implement.
 */
namespace PixelStarships
{
    public interface CharacterInterface
    {
    }
}
