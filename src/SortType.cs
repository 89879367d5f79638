/*
 * Defines sort keys: LevelXp, then one key for each CharacterStats stat except RST.
 */
namespace PixelStarships
{
    public enum SortType
    {
        LevelXp, HP, ATK, RPR, ABL, STA, PLT, SCI, ENG, WPN
    }
}
