// Stand-in for the Unity engine's MonoBehaviour and coroutines (UnityEngine): starting, stepping and stopping routines, and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null || go is not { isAsset: false, activeInHierarchy: true })
            {
                Debug.LogError($"Coroutine couldn't be started on '{go?.name}': no routine, or the game object is inactive.");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Run();
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            // A name stops only routines started by that name; every routine here is started from an IEnumerator.
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines() => coroutines.ToList().ForEach(c => c.Stop());

        internal override void ResetCopy()
        {
            awoken = started = live = false;
            coroutines = new List<Coroutine>();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds(float seconds) : YieldInstruction
    {
        internal readonly float duration = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        bool done;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        double resumeAt;
        int yieldFrame;

        internal Coroutine(MonoBehaviour behaviour, IEnumerator routine)
        {
            owner = behaviour;
            routines.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal void Step()
        {
            // WaitForSeconds is measured against the summed deltaTime values passed to Frame, not
            // against real time.
            bool waiting = EngineHost.frameCount <= yieldFrame || EngineHost.time + 1e-6 < resumeAt;
            if (!done && !waiting)
            {
                Run();
            }
        }

        internal void Run()
        {
            while (!done)
            {
                IEnumerator current = routines.Peek();
                bool more;
                try
                {
                    more = current.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    routines.Pop();
                    if (routines.Count == 0)
                    {
                        Stop();
                    }
                }
                else if (current.Current is IEnumerator nested)
                {
                    routines.Push(nested);
                }
                else
                {
                    yieldFrame = EngineHost.frameCount;
                    // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
                    // resumes on the next Frame. Unity resumes WaitForEndOfFrame at the end of the
                    // current frame and WaitForFixedUpdate after the next fixed update.
                    resumeAt = current.Current is WaitForSeconds wait ? EngineHost.time + wait.duration : 0;
                    return;
                }
            }
        }
    }
}
