/*
 * Declares an empty marker interface in the PixelStarships namespace.
 */
namespace PixelStarships
{
    public interface AdventureEntityInterface
    {
    }
}
