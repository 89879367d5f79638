using System.Collections.Generic;
using UnityEngine;

namespace PixelStarships
{
    /// <summary>
    /// A room of a ship and the crew standing in it.
    /// </summary>
    public class RoomEntity : MonoBehaviour
    {
        public List<CharacterEntity> characters = new List<CharacterEntity>();

        public void CharacterDeath(CharacterEntity character)
        {
            characters.Remove(character);
        }
    }
}
