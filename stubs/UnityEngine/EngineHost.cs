// Stand-in for the Unity engine's player loop (UnityEngine): the host calls Frame or Run, which send the messages, step coroutines and tweens, and carry out destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static int frameCount;
        internal static double time;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Unlike Unity's player loop, a frame here has no fixed update, late update or rendering:
        /// one call runs Start for behaviours not yet started, then Update, then tweens, then
        /// coroutines, then the queued destroys, in that order.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            // Time.deltaTime is whatever step the host passes in, not measured time as in Unity,
            // so Run always reports 1/60.
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            bool Live(MonoBehaviour b) => b && b.enabled && b.go.activeInHierarchy;
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && Live(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            Pixelplacement.Tween.Step();
            foreach (Coroutine coroutine in behaviours.SelectMany(b => b.coroutines.ToArray()).ToArray())
            {
                coroutine.Step();
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                Array.ForEach(batch, DestroyNow);
            }
        }

        public static void Run(float seconds)
        {
            // The 1e-6 slack keeps float rounding from adding an extra frame: Run(0.1f) gives
            // exactly 6 frames of 1/60 s.
            for (double elapsed = 0; elapsed < seconds - 1e-6; elapsed += 1.0 / 60)
            {
                Frame(1f / 60f);
            }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour && behaviour.enabled && !behaviour.live && behaviour.go.activeInHierarchy)
            {
                behaviour.live = true;
                Send(behaviour, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.live)
            {
                behaviour.live = false;
                Send(behaviour, "OnDisable");
            }
            behaviour.StopAllCoroutines();
        }

        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<GameObject> tree = root.Subtree();
            List<bool> before = tree.ConvertAll(g => g.activeInHierarchy);
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now != before[i] && !tree[i].isAsset && !tree[i].destroyed)
                {
                    tree[i].components.OfType<MonoBehaviour>().ToList().ForEach(now ? Enable : Disable);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (obj is not GameObject and not Component)
            {
                obj.destroyed = true;
                return;
            }
            var root = obj as GameObject;
            List<GameObject> tree = root?.Subtree() ?? new List<GameObject>();
            List<Component> doomed = root is null ? new List<Component> { (Component)obj } : tree.SelectMany(g => g.components).ToList();
            List<MonoBehaviour> behaviours = doomed.OfType<MonoBehaviour>().ToList();
            behaviours.ForEach(Disable);
            behaviours.Where(b => b.awoken).ToList().ForEach(b => Send(b, "OnDestroy"));
            doomed.ForEach(c => c.destroyed = true);
            foreach (GameObject gameObject in tree)
            {
                gameObject.destroyed = true;
                scene.Remove(gameObject);
            }
            if (root is null)
            {
                ((Component)obj).go.components.Remove((Component)obj);
                return;
            }
            root.transform.parentT?.children.Remove(root.transform);
            root.transform.parentT = null;
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type level = type; method is null && level != typeof(MonoBehaviour); level = level.BaseType)
                {
                    method = level.GetMethod(message, declared, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try
            {
                // Any message that returns an IEnumerator is started as a coroutine, whereas Unity
                // does this only for some messages such as Start.
                if (method?.Invoke(behaviour, null) is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
