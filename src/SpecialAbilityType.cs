namespace PixelStarships
{
    public enum SpecialAbilityType
    {
        None
    }
}
