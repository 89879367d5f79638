/*
 * Defines mission event values; None is 0 and so the default.
 */
namespace PixelStarships
{
    public enum MissionEventType
    {
        None, Battle, Dialogue
    }
}
