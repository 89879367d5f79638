namespace PixelStarships
{
    public static class Grid
    {
        /// <summary>
        /// Width of one cell of a ship's grid, in the units of its rooms.
        /// </summary>
        public const float GRID_WIDTH = 25f;
    }
}
