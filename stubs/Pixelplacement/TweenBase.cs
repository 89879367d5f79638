// Stand-in for the Pixelplacement tween library's TweenBase (Pixelplacement.TweenSystem): one running tween, its timing, curve and callbacks.
using System;
using UnityEngine;

namespace Pixelplacement.TweenSystem
{
    public class TweenBase
    {
        internal int targetInstanceID;
        internal Tween.TweenType tweenType;
        internal UnityEngine.Object owner;
        internal float duration;
        internal float delay;
        internal AnimationCurve curve;
        internal Action startCallback;
        internal Action completeCallback;
        internal Action begin;
        internal Action<float> apply;
        double clock;
        bool started;
        bool stopped;

        /// <summary>
        /// Stop is internal, and this stub has no Resume, Rewind, Cancel or Finish, unlike
        /// Pixelplacement's TweenBase, where these are public.
        /// </summary>
        internal void Stop()
        {
            stopped = true;
            Tween.running.Remove(this);
        }

        internal bool Advance(float deltaTime)
        {
            if (stopped || (owner is not null && !owner))
            {
                return true;
            }
            clock += deltaTime;
            if (!started)
            {
                if (clock + 1e-6 < delay)
                {
                    return false;
                }
                started = true;
                begin?.Invoke();
                startCallback?.Invoke();
                if (stopped)
                {
                    return true;
                }
            }
            double progress = duration <= 0f ? 1 : (clock - delay) / duration;
            if (progress < 1 - 1e-6)
            {
                apply(curve == null ? (float)progress : curve.Evaluate((float)progress));
                return false;
            }
            apply(1f);
            completeCallback?.Invoke();
            return true;
        }
    }
}
