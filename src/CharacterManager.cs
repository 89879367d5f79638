using System.Collections.Generic;

namespace PixelStarships
{
    public class CharacterManager
    {
        public const int LEVELS_PER_SHIP = 5;

        public List<CharacterDesign> characterDesigns = new List<CharacterDesign>();
        public List<PSCharacterPart> characterParts = new List<PSCharacterPart>();
        /// <summary>
        /// Total xp a crew member of each rarity needs to reach each level, indexed by level.
        /// </summary>
        public Dictionary<Rarity, int[]> xpTable = new Dictionary<Rarity, int[]>();

        /// <summary>
        /// A level past the end of the table can never be reached.
        /// </summary>
        public int GetXPRequired(int level, Rarity rarity)
        {
            int[] table = xpTable[rarity];
            return level < table.Length ? table[level] : int.MaxValue;
        }
    }
}
