using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixelStarships
{
    public class AnimationManager
    {
        public List<PSAnimation> animations = new List<PSAnimation>();

        public PSAnimation GetAnimationByKey(string animationKey)
        {
            return animations.Find(animation => animation.AnimationKey == animationKey);
        }

        public PSAnimation GetAnimationByID(int animationId)
        {
            return animations.Find(animation => animation.AnimationId == animationId);
        }

        /// <summary>
        /// Places an object of the named prefab at position under parent and plays the animation
        /// on it once; finishAction runs when the last frame has shown.
        /// </summary>
        public GameObject CreateAnimationObject(PSAnimation animation, string prefabName, Vector3 position, Transform parent,
            bool destroyOnFinish = true, bool play = true, Action finishAction = null)
        {
            GameObject animationObject = UnityEngine.Object.Instantiate(Resources.Load(prefabName), parent) as GameObject;
            animationObject.name = prefabName;
            animationObject.transform.position = position;
            AnimationObject animator = AddAnimationToObject(animationObject, animation, true);
            animator.finishAction = finishAction;
            if (play)
            {
                animator.PlayAnimation(false, destroyOnFinish);
            }
            return animationObject;
        }

        /// <summary>
        /// Gives the object an animator for the animation, re-using one it already has.
        /// </summary>
        public AnimationObject AddAnimationToObject(GameObject target, PSAnimation animation, bool resizeToFrames)
        {
            AnimationObject animator = target.GetComponent<AnimationObject>() ?? target.AddComponent<AnimationObject>();
            animator.anim = animation;
            animator.resizeToFrames = resizeToFrames;
            return animator;
        }
    }
}
