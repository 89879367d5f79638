using UnityEngine;

namespace PixelStarships
{
    public class CharacterAccessoryAnimator : MonoBehaviour
    {
        /// <summary>
        /// Moves the accessory to the side of the sign given: 1 right, -1 left.
        /// </summary>
        public void SetSide(float side)
        {
            Vector3 position = transform.localPosition;
            transform.localPosition = new Vector3(Mathf.Abs(position.x) * side, position.y, position.z);
        }
    }
}
