using System;

namespace PixelStarships
{
    public class BattleManager
    {
        public PSBattle currentBattle;
        public int currentFrame;
        public bool frameSkipping;

        /// <summary>
        /// A number from 0 up to max, the same for the same frame and seed, so every client
        /// replays a battle alike.
        /// </summary>
        public int GetRandomNumber(int frame, int seed, int max)
        {
            return new Random(unchecked(seed * 397 ^ frame)).Next(max);
        }
    }
}
