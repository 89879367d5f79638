/*
 * Defines two comparison kinds; GreaterThanOrEqual is 0 and the default.
 */
namespace PixelStarships
{
    public enum RequirementType
    {
        GreaterThanOrEqual, LessThan
    }
}
