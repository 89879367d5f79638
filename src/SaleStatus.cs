/*
 * Defines sale states; Unknown is 0, the value before any state is set.
 */
namespace PixelStarships
{
    public enum SaleStatus
    {
        Unknown, OnSale, Sold, Cancelled
    }
}
