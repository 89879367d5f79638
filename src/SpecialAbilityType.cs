/*
 * Defines special ability values; None is 0 and so the default.
 */
namespace PixelStarships
{
    public enum SpecialAbilityType
    {
        None, Heal, Freeze, Fire
    }
}
