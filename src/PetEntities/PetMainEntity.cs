/*
 * Moves a pet sprite each frame towards the point that animationGetPositionDelegate returns; until
 * that delegate is set, the pet never moves. Only x and y change, and z is kept. UpdateSprite
 * needs itemDesign, which SetItemDesignModel sets, and an Image on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships.PetEntities
{
    /// <summary>
    /// The pet on the ship: in Follow it walks towards the position its owner gives, in Instant it
    /// is placed there at once.
    /// </summary>
    public class PetMainEntity : PetEntity
    {
        public float speed = 40f;
        public ItemDesign itemDesign;
        public Func<Vector2> animationGetPositionDelegate;

        public void SetItemDesignModel(ItemDesign newItemDesign)
        {
            itemDesign = newItemDesign;
        }

        public void UpdateSprite()
        {
            Singleton<SharedManager>.Instance.SetImageWithUnitySprite(GetComponent<Image>(), itemDesign.ImageSprite);
        }

        private void Update()
        {
            if (animationGetPositionDelegate == null)
            {
                return;
            }
            Vector2 target = animationGetPositionDelegate();
            Vector3 position = transform.position;
            if (animationState == AnimationState.Instant)
            {
                transform.position = new Vector3(target.x, target.y, position.z);
                return;
            }
            Vector2 offset = target - new Vector2(position.x, position.y);
            float distance = (float)Math.Sqrt(offset.x * offset.x + offset.y * offset.y);
            // Caps the step at the remaining distance so the pet lands on the target rather than
            // passing it: speed 40 at deltaTime 0.1 gives 4 units, or 2.5 if only 2.5 remain. At
            // zero distance nothing moves, which avoids dividing by zero below.
            float step = Mathf.Min(distance, speed * Time.deltaTime);
            if (distance > 0f)
            {
                transform.position = new Vector3(position.x + offset.x / distance * step, position.y + offset.y / distance * step, position.z);
            }
        }
    }
}
