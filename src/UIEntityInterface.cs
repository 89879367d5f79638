/*
 * Declares a member-less interface used only as a type marker.
 */
namespace PixelStarships
{
    public interface UIEntityInterface
    {
    }
}
