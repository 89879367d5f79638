/*
 * Defines promotion values; None is 0 and so the default.
 */
namespace PixelStarships
{
    public enum PromotionType
    {
        None, FirstPurchase, Bundle
    }
}
