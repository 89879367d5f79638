/*
 * Shared helpers for a clock that follows the server, rarity colour presets, reward string
 * parsing, sprite assignment on UI images, timed fades, delayed actions and duration text. Both
 * public fades read their targets' starting alphas and pass them, with a per-index setter, to
 * FadeCoroutine, which interpolates each one from its own start toward the target alpha. The
 * coroutine methods do nothing until Unity runs the returned enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships
{
    public class SharedManager
    {
        /// <summary>
        /// Added to the clock, so the game can follow the server's time.
        /// </summary>
        public TimeSpan timeOffset = TimeSpan.Zero;

        /// <summary>
        /// Keys are lowercase and the dictionary uses the default case-sensitive comparer, so a
        /// lookup must match that case exactly.
        /// </summary>
        public Dictionary<string, Color> colorPresets = new Dictionary<string, Color>
        {
            { "common", Color.white },
            { "elite", new Color(0.35f, 0.85f, 0.35f) },
            { "unique", new Color(0.3f, 0.6f, 1f) },
            { "epic", new Color(0.75f, 0.4f, 1f) },
            { "hero", new Color(1f, 0.55f, 0.1f) },
            { "special", new Color(1f, 0.3f, 0.5f) },
            { "legendary", new Color(1f, 0.85f, 0.2f) },
            { "purple", new Color(0.5f, 0f, 0.5f) }
        };

        /// <summary>
        /// Reads entries such as "item:55x2|starbux:100": type and id, with an optional "x" and
        /// quantity (1 when left out). Null or empty gives no entries.
        /// </summary>
        public static PSResourceGroup[] ParseRewardStrings(string rewardString)
        {
            if (string.IsNullOrEmpty(rewardString))
            {
                return new PSResourceGroup[0];
            }
            return rewardString.Split('|').Select(entry =>
            {
                string[] typeAndValue = entry.Split(':');
                // For "item:55x2" this gives "55" and "2", so the entry is ("item", 55, 2);
                // "starbux:100" has no "x", so its quantity is 1. An entry without ':' (including
                // an empty one after a trailing '|') throws IndexOutOfRangeException, and a
                // non-numeric id or quantity makes int.Parse throw.
                string[] idAndQuantity = typeAndValue[1].Split('x');
                return new PSResourceGroup
                {
                    ResourceType = typeAndValue[0],
                    ResourceId = int.Parse(idAndQuantity[0]),
                    Quantity = idAndQuantity.Length > 1 ? int.Parse(idAndQuantity[1]) : 1
                };
            }).ToArray();
        }

        public DateTime CurrentTime(bool localTime = false)
        {
            // The same offset shifts both local and UTC time.
            return (localTime ? DateTime.Now : DateTime.UtcNow) + timeOffset;
        }

        public void SetImageWithUnitySprite(Image image, SpriteDesign spriteDesign, bool resize = true, Image.Type type = Image.Type.Simple)
        {
            // A null design clears the image's sprite instead of keeping the old one.
            image.sprite = spriteDesign?.UnitySprite;
            image.type = type;
            if (resize)
            {
                // This sizes the image to the sprite's Width by Height, because SpriteDesign
                // builds its sprite at that size.
                image.SetNativeSize();
            }
        }

        public void SetImageWithUnitySprite(GameObject gameObject, SpriteDesign spriteDesign, bool resize = true)
        {
            // An object without an Image component gives a null image, and the sprite assignment
            // then throws.
            SetImageWithUnitySprite(gameObject.GetComponent<Image>(), spriteDesign, resize);
        }

        /// <summary>
        /// Fades the alpha of the object's image (and its children's, when asked) to alpha over time
        /// seconds after delay, then runs the queued actions.
        /// </summary>
        public IEnumerator FadeImageCoroutine(GameObject target, float alpha, float time, bool activate, float delay, bool includeChildren = false, Queue<Action> endActions = null)
        {
            var images = new List<Image> { target.GetComponent<Image>() };
            if (includeChildren)
            {
                // Only direct children are included, not deeper descendants.
                for (int i = 0; i < target.transform.childCount; i++)
                {
                    images.Add(target.transform.GetChild(i).GetComponent<Image>());
                }
            }
            // After this, each index in images matches its index in the start alphas passed on.
            images.RemoveAll(image => image == null);
            // Start alphas are read here, before any delay, so a change made during the delay is
            // overwritten.
            yield return FadeCoroutine(target, time, activate, delay,
                images.Select(image => image.color.a).ToArray(),
                (index, fraction, start) =>
                {
                    Color color = images[index].color;
                    color.a = Mathf.Lerp(start, alpha, fraction);
                    images[index].color = color;
                });
            // End actions run only after the fade completes, in queue order, and the queue is left
            // empty.
            while (endActions != null && endActions.Count > 0)
            {
                endActions.Dequeue()();
            }
        }

        /// <summary>
        /// Fades the object's canvas group to alpha over time seconds after delay.
        /// </summary>
        public IEnumerator FadePanelCoroutine(GameObject target, float alpha, float time, bool activate, float delay)
        {
            CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
            // This method is not an iterator, so it reads the canvas group's alpha as soon as it
            // is called, not when the coroutine starts; a missing CanvasGroup throws here.
            return FadeCoroutine(target, time, activate, delay, new[] { canvasGroup.alpha },
                (index, fraction, start) => canvasGroup.alpha = Mathf.Lerp(start, alpha, fraction));
        }

        private IEnumerator FadeCoroutine(GameObject target, float time, bool activate, float delay, float[] startAlphas, Action<int, float, float> apply)
        {
            if (activate)
            {
                target.SetActive(true);
            }
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            float elapsed = 0f;
            // With time 0.5 and frames of 0.2s, the fractions applied are 0, 0.4 and 0.8, and then
            // 1 from the final pass. With a time of zero or less the loop is skipped.
            while (elapsed < time)
            {
                for (int i = 0; i < startAlphas.Length; i++)
                {
                    apply(i, elapsed / time, startAlphas[i]);
                }
                yield return null;
                elapsed += Time.deltaTime;
            }
            // This final pass sets the exact target alpha, which the loop never reaches because
            // its fraction stays below 1.
            for (int i = 0; i < startAlphas.Length; i++)
            {
                apply(i, 1f, startAlphas[i]);
            }
        }

        public IEnumerator DelayActionCoroutine(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action?.Invoke();
        }

        /// <summary>
        /// Suffix form, largest unit first: 90061 seconds gives "1d 1h 1m 1s"; zero units after the
        /// first are left out, and seconds only when asked or when nothing else is left.
        /// </summary>
        public string ConvertTimeToString(int seconds, TimeFormat format, bool showSeconds)
        {
            // Negative input is clamped to zero and gives "0s".
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));
            var units = new List<string>();
            if (span.Days > 0) units.Add(span.Days + "d");
            if (span.Hours > 0) units.Add(span.Hours + "h");
            if (span.Minutes > 0) units.Add(span.Minutes + "m");
            // A value of 3600 gives "1h" without seconds; 45 gives "45s" even when seconds are not
            // asked for, because no other unit is present.
            if ((showSeconds && span.Seconds > 0) || units.Count == 0) units.Add(span.Seconds + "s");
            return string.Join(" ", units);
        }
    }
}
