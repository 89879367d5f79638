using System.Collections.Generic;
using UnityEngine;

namespace PixelStarships
{
    /// <summary>
    /// A ship's view: its record and the crew it has lost.
    /// </summary>
    public class ShipEntity : MonoBehaviour
    {
        public PSShip PSShip;
        public List<CharacterEntity> deadCharacters = new List<CharacterEntity>();

        public void CharacterDie(CharacterEntity character)
        {
            deadCharacters.Add(character);
        }
    }
}
