/*
 * Defines time format values; Suffix is the only one and the default.
 */
namespace PixelStarships
{
    public enum TimeFormat
    {
        Suffix
    }
}
