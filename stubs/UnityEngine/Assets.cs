// Stand-in for the Unity engine's assets and simple components (UnityEngine): textures, sprites, audio clips and the sound device, sprite renderers, canvas groups, particle systems and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Texture2D(int width, int height) : Object
    {
        internal int width { get; } = width;
        internal int height { get; } = height;
    }

    public class Sprite : Object
    {
        Sprite()
        {
        }

        public Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are ignored and only the rect is kept, unlike Unity's
        /// Sprite.Create.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public class AudioClip : Object
    {
        internal AudioClip(string clipName)
        {
            name = clipName;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Writes the clip name, position and volume to the console instead of playing sound,
        /// unlike Unity.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Console.WriteLine(FormattableString.Invariant($"sound {clip.name} at {position} volume {volume}"));
    }

    public class SpriteRenderer : Component
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// Its modules only store values, and nothing is emitted or drawn, unlike Unity's particle
    /// system.
    /// </summary>
    public class ParticleSystem : Component
    {
        int maxParticleCount = 1000;
        float cycleDuration = 5f;
        float velocityY;
        float emissionRate;

        public MainModule main => new MainModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem owner) => system = owner;

            public int maxParticles { get => system.maxParticleCount; set => system.maxParticleCount = value; }
            public float duration { get => system.cycleDuration; set => system.cycleDuration = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem owner) => system = owner;

            public float y { get => system.velocityY; set => system.velocityY = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem owner) => system = owner;

            public float rateOverTime { get => system.emissionRate; set => system.emissionRate = value; }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, null);

        /// <summary>
        /// Reads files from a Resources folder beside the program, unlike Unity's packed assets. A
        /// .prefab here is a text list of component type names, and an image loaded without a type
        /// gives an empty Sprite, where Unity gives a Texture2D.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            Object found = null;
            if (File.Exists(full + ".prefab"))
            {
                found = new GameObject(stem, true);
                foreach (string typeName in File.ReadAllLines(full + ".prefab").Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    Type type = FindComponentType(typeName);
                    if (type is null)
                    {
                        Debug.LogWarning($"Resources: no component type '{typeName}' for {stem}.prefab");
                        continue;
                    }
                    ((GameObject)found).AddComponent(type);
                }
            }
            else if (Directory.Exists(folder))
            {
                string file = Directory.GetFiles(folder, stem + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == stem).Order(StringComparer.Ordinal).FirstOrDefault();
                string extension = Path.GetExtension(file ?? "").ToLowerInvariant();
                if (systemTypeInstance == typeof(AudioClip) && file != null || extension is ".wav" or ".ogg" or ".mp3")
                {
                    found = new AudioClip(stem);
                }
                else if (file != null)
                {
                    found = Sprite.Create(new Texture2D(0, 0), new Rect(), new Vector2(0.5f, 0.5f));
                    found.name = stem;
                }
            }
            return found is not null && systemTypeInstance != null && !systemTypeInstance.IsInstanceOfType(found) ? null : found;
        }

        static Type FindComponentType(string typeName)
        {
            if (!componentTypes.TryGetValue(typeName, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                    .FirstOrDefault(t => (t.Name == typeName || t.FullName == typeName) && !t.IsAbstract && typeof(Component).IsAssignableFrom(t));
                if (type != null)
                {
                    componentTypes[typeName] = type;
                }
            }
            return type;
        }

        static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
