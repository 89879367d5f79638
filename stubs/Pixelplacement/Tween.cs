// Stand-in for the Pixelplacement tween library's Tween (Pixelplacement): value, image colour and local scale tweens, stepped by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pixelplacement.TweenSystem;
using UnityEngine;

namespace Pixelplacement
{
    public static class Tween
    {
        /// <summary>
        /// Only None exists in this stub, while Pixelplacement also has Loop and PingPong.
        /// </summary>
        public enum LoopType
        {
            None
        }

        public enum TweenType
        {
            Value,
            ImageColor,
            LocalScale
        }

        internal static readonly List<TweenBase> running = new List<TweenBase>();

        public static AnimationCurve EaseLinear { get; } = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        public static AnimationCurve EaseOutStrong { get; } = new AnimationCurve(Enumerable.Range(0, 21).Select(i => new Keyframe(i / 20f, 1f - MathF.Pow(1f - i / 20f, 4f))).ToArray());

        /// <summary>
        /// The loop and obeyTimescale arguments are ignored here, so every tween plays once and
        /// steps by Time.deltaTime. Pixelplacement instead can loop or ping-pong and can run on
        /// unscaled time.
        /// </summary>
        public static TweenBase Value(float startValue, float endValue, Action<float> valueUpdatedCallback, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Component owner = CallbackOwner(valueUpdatedCallback);
            var tween = new TweenBase { targetInstanceID = owner ? owner.transform.GetInstanceID() : 0, tweenType = TweenType.Value, owner = owner };
            return Run(tween, duration, delay, easeCurve, startCallback, completeCallback, null, startValue, endValue, (a, b, t) => a + (b - a) * t, valueUpdatedCallback);
        }

        public static TweenBase Value(Color startValue, Color endValue, Action<Color> valueUpdatedCallback, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            Component owner = CallbackOwner(valueUpdatedCallback);
            var tween = new TweenBase { targetInstanceID = owner ? owner.transform.GetInstanceID() : 0, tweenType = TweenType.Value, owner = owner };
            return Run(tween, duration, delay, easeCurve, startCallback, completeCallback, null, startValue, endValue, Mix, valueUpdatedCallback);
        }

        public static TweenBase Color(UnityEngine.UI.Image target, Color endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            var tween = new TweenBase { targetInstanceID = target.GetInstanceID(), tweenType = TweenType.ImageColor, owner = target };
            return Run(tween, duration, delay, easeCurve, startCallback, completeCallback, () => target.color, target.color, endValue, Mix, value => target.color = value);
        }

        public static TweenBase LocalScale(Transform target, Vector3 endValue, float duration, float delay, AnimationCurve easeCurve = null, LoopType loop = LoopType.None, Action startCallback = null, Action completeCallback = null, bool obeyTimescale = true)
        {
            var tween = new TweenBase { targetInstanceID = target.GetInstanceID(), tweenType = TweenType.LocalScale, owner = target };
            return Run(tween, duration, delay, easeCurve, startCallback, completeCallback, () => target.localScale, target.localScale, endValue, (a, b, t) => a + (b - a) * t, value => target.localScale = value);
        }

        public static void Stop(int targetInstanceID, TweenType tweenType) => running.FindAll(t => t.targetInstanceID == targetInstanceID && t.tweenType == tweenType).ForEach(t => t.Stop());

        internal static void Step()
        {
            foreach (TweenBase tween in running.ToArray())
            {
                bool finished;
                try
                {
                    finished = tween.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    finished = true;
                }
                if (finished)
                {
                    tween.Stop();
                }
            }
        }

        static TweenBase Run<T>(TweenBase tween, float duration, float delay, AnimationCurve curve, Action onStart, Action onComplete, Func<T> read, T start, T end, Func<T, T, float, T> mix, Action<T> write)
        {
            T from = start, to = end;
            (tween.duration, tween.delay, tween.curve, tween.startCallback, tween.completeCallback) = (duration, delay, curve, onStart, onComplete);
            tween.begin = read is null ? null : () => from = read();
            tween.apply = t => write(t == 1f ? to : mix(from, to, t));
            if (tween.tweenType != TweenType.Value && delay <= 0f)
            {
                Stop(tween.targetInstanceID, tween.tweenType);
            }
            running.Add(tween);
            return tween;
        }

        static Component CallbackOwner(Delegate callback)
        {
            object target = callback?.Target;
            if (target is null or Component)
            {
                return target as Component;
            }
            FieldInfo[] fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return fields.Select(f => f.GetValue(target)).OfType<Component>().FirstOrDefault();
        }

        static Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
