/*
 * Declares a marker interface with no members.
 */
namespace PixelStarships
{
    public interface MainEntityInterface
    {
    }
}
