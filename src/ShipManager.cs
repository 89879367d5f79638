namespace PixelStarships
{
    public class ShipManager
    {
        /// <summary>
        /// The player's ship, which the crew belong to while no battle runs.
        /// </summary>
        public PSShip TestPlayerShip;
    }
}
