/*
 * Plays a sprite animation on the object's Image through a coroutine, showing one sprite every
 * FrameTime seconds. Looping, a finish callback and self-destruction are optional. PlayAnimation
 * always stops the previous routine first, so at most one routine started through it runs at a
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
    /// <summary>
    /// Steps an animation's frames on the object's Image, one every FrameTime seconds.
    /// </summary>
    public class AnimationObject : MonoBehaviour
    {
        public PSAnimation anim;
        public bool resizeToFrames;
        public Action finishAction;
        private Coroutine frameRoutine;

        public void PlayAnimation(bool loop, bool destroyOnFinish = false)
        {
            StopAnimation();
            frameRoutine = StartCoroutine(AnimateFrames(loop, destroyOnFinish));
        }

        public void StopAnimation()
        {
            if (frameRoutine != null)
            {
                StopCoroutine(frameRoutine);
            }
        }

        private IEnumerator AnimateFrames(bool loop, bool destroyOnFinish)
        {
            List<SpriteDesign> frames = anim.Frames;
            // With loop set, the frames repeat forever. With no frames, the loop ends at once,
            // since an empty pass would never yield. Two frames at 0.1 s make one pass last 0.2 s.
            do
            {
                foreach (SpriteDesign frame in frames)
                {
                    Singleton<SharedManager>.Instance.SetImageWithUnitySprite(GetComponent<Image>(), frame, resizeToFrames);
                    yield return new WaitForSeconds(anim.FrameTime);
                }
            }
            while (loop && frames.Count > 0);
            // This point is reached only after a pass without looping. The callback runs before
            // the object is destroyed.
            finishAction?.Invoke();
            if (destroyOnFinish)
            {
                Destroy(gameObject);
            }
        }
    }
}
