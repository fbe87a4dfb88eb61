// Stand-in for the engine's player loop: the frame loop that calls Start, FixedUpdate, Update and
// LateUpdate on active behaviours, resumes coroutines and carries out delayed Destroy calls. The
// host (the example, a test) advances frames through Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase { Start, Fixed, Update, EndOfFrame }

        private static readonly List<GameObject> s_objects = new();
        private static readonly List<Behaviour> s_behaviours = new();
        private static readonly List<(Object target, float time)> s_destroyQueue = new();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new();

        internal static void Register(GameObject go) => s_objects.Add(go);
        internal static void Unregister(GameObject go) => s_objects.Remove(go);
        internal static void Register(Behaviour b) { if (!s_behaviours.Contains(b)) s_behaviours.Add(b); }
        internal static void Unregister(Behaviour b) => s_behaviours.Remove(b);
        internal static IEnumerable<GameObject> SceneObjects() => s_objects.Where(go => !go.m_destroyed && !go.transform.root.gameObject.m_isAsset).ToList();
        internal static void ScheduleDestroy(Object target, float delay) => s_destroyQueue.Add((target, Time.time + delay));

        /// <summary>Advances the given number of frames of Time.deltaTime each.</summary>
        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++) StepOnce();
        }

        /// <summary>Advances as many frames as the given number of seconds holds.</summary>
        public static void RunFor(float seconds) => Step(Mathf.RoundToInt(seconds / Time.deltaTime));

        private static void StepOnce()
        {
            try
            {
                Time.Advance();
                foreach (var b in Live()) if (!b.m_started) { b.m_started = true; Call(b, "Start"); }
                // Every frame runs FixedUpdate exactly once and steps the bodies by one
                // fixedDeltaTime, whatever deltaTime is; Unity runs as many fixed steps as the
                // elapsed time holds, which may be none or several.
                foreach (var b in Live()) Call(b, "FixedUpdate");
                foreach (var body in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None)) body.Step(Time.fixedDeltaTime);
                RunCoroutines(Phase.Fixed);
                foreach (var b in Live()) Call(b, "Update");
                RunCoroutines(Phase.Update);
                foreach (var b in Live()) Call(b, "LateUpdate");
                RunCoroutines(Phase.EndOfFrame);
                foreach (var (target, time) in s_destroyQueue.ToList())
                    if (time <= Time.time + 1e-5f)
                    {
                        s_destroyQueue.Remove((target, time));
                        Object.DestroyImmediate(target);
                    }
            }
            finally
            {
                Input.EndFrame();
            }
        }

        private static List<Behaviour> Live() => s_behaviours.Where(b => !b.m_destroyed && b.isActiveAndEnabled).ToList();

        private static void RunCoroutines(Phase phase)
        {
            foreach (var mb in Live().OfType<MonoBehaviour>())
                foreach (var co in mb.m_coroutines.ToList())
                    if (mb.isActiveAndEnabled) co.Step(phase);
        }

        /// <summary>Calls a message method (Awake, Update, ...) the way the engine does: by name,
        /// whatever its access, logging what it throws.</summary>
        internal static void Call(Object target, string method)
        {
            var type = target.GetType();
            if (!s_methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                s_methods[(type, method)] = info;
            }
            if (info == null) return;
            try
            {
                var result = info.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_stack = new();
        private object m_wait;
        private int m_yieldFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal void Step(EngineLoop.Phase phase)
        {
            if (m_done || !Ready(phase)) return;
            while (m_stack.Count > 0)
            {
                bool moved;
                try
                {
                    moved = m_stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                var current = m_stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = current switch
                {
                    WaitForSeconds w => Time.time + w.m_seconds,
                    _ => current
                };
                m_yieldFrame = Time.frameCount;
                return;
            }
            Finish();
        }

        private void Finish()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        private bool Ready(EngineLoop.Phase phase)
        {
            if (phase == EngineLoop.Phase.Start) return true;
            switch (m_wait)
            {
                case WaitForEndOfFrame: return phase == EngineLoop.Phase.EndOfFrame;
                case float until: return phase == EngineLoop.Phase.Update && Time.time >= until - 1e-5f;
                case Coroutine other: return phase == EngineLoop.Phase.Update && other.m_done;
                default: return phase == EngineLoop.Phase.Update && Time.frameCount > m_yieldFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        private static double s_time;
        public static float time => (float)s_time;
        /// <summary>
        /// Settable here, and every frame advances time by exactly this value; Unity's deltaTime is
        /// read-only and is measured from the real length of the last frame.
        /// </summary>
        public static float deltaTime { get; set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            s_time += deltaTime;
        }
    }
}
