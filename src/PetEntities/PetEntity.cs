/*
 * Unity component storing a pet's animation state, Follow by default; ToggleAnimationState sets
 * the given state rather than flipping it.
 */
using UnityEngine;

namespace PixelStarships.PetEntities
{
    public class PetEntity : MonoBehaviour
    {
        public enum AnimationState
        {
            Follow,
            Instant
        }

        public AnimationState animationState;

        public void ToggleAnimationState(AnimationState state)
        {
            animationState = state;
        }
    }
}
