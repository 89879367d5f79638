/*
 * Plays a one-shot sound at a point. For example, "sfx/hit.wav" loads the Resources clip "hit",
 * dropping folder and extension; a missing clip logs a warning and plays nothing.
 */
using System.IO;
using UnityEngine;

namespace PixelStarships
{
    public class SoundManager
    {
        public void PlaySound(string soundName, Vector3 position, float volume = 1f)
        {
            AudioClip clip = Resources.Load(Path.GetFileNameWithoutExtension(soundName), typeof(AudioClip)) as AudioClip;
            if (clip == null)
            {
                Debug.LogWarning("Sound not found: " + soundName);
                return;
            }
            AudioSource.PlayClipAtPoint(clip, position, volume);
        }
    }
}
