/*
 * Defines three currency values; Starbux is 0 and so the default.
 */
namespace PixelStarships
{
    public enum CurrencyType
    {
        Starbux, Mineral, Gas
    }
}
