using UnityEngine;

namespace PixelStarships
{
    /// <summary>
    /// An ability's effect on an adventure crew member for a number of turns: frames added to its
    /// wait, factors on its speed, damage dealt and damage received, and burn damage per turn.
    /// </summary>
    public class AdventureAbilityModifiers
    {
        public SpecialAbilityType abilityType;
        public GameObject effectObject;
        public bool positive;
        public int frameModifier;
        public double speedModifier = 1;
        public double damageModifier = 1;
        public double defenseModifier = 1;
        public double damageReceived;
        public int turnsLeft;
    }
}
