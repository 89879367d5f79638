namespace PixelStarships
{
    /// <summary>
    /// A ship's view in battle.
    /// </summary>
    public class ShipBattleEntity : ShipEntity
    {
    }
}
