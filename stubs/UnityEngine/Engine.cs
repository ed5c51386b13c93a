// Stand-in for the Unity engine's player loop: messages (Awake, OnEnable, Start, Update, OnDisable,
// OnApplicationQuit) found by reflection, coroutines and deferred destruction, run frame by frame
// in simulated time (no sleeping, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly object nextFrame = new object();
        static Action queuedInput;
        internal static float Now;
        static int frameCount;
        internal static bool QuitRequested;

        /// <summary>Unloads the current scene: every object goes at once, with no message.</summary>
        public static void Reset()
        {
            foreach (var root in Roots.ToList()) MarkDestroyed(root);
            Roots.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            pendingDestroy.Clear();
            queuedInput = null;
            Input.held.Clear();
            Now = 0;
            QuitRequested = false;
            PatientManager.Reset();
            Solvira.PatientManager.Settings.DeviceSettings.Reset();
        }

        /// <summary>The input that the next frame applies first.</summary>
        public static void Queue(Action input) => queuedInput += input;

        /// <summary>Runs one frame; false once the application has quit.</summary>
        public static bool Frame()
        {
            Now += Time.deltaTime;
            frameCount++;
            var input = queuedInput;
            queuedInput = null;
            Guard(input);
            StartPending();
            foreach (var b in Live().Where(b => b.started)) Send(b, "Update");
            StartPending();
            Resume(c => c.waiting is not WaitForEndOfFrame);
            foreach (var o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Resume(c => c.waiting is WaitForEndOfFrame);
            Coroutines.RemoveAll(c => c.done);
            Input.held.Clear();
            if (QuitRequested) SendQuit();
            return !QuitRequested;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, once.</summary>
        public static void SendQuit()
        {
            QuitRequested = true;
            foreach (var b in Behaviours.ToList().Where(b => b)) Send(b, "OnApplicationQuit");
            Behaviours.Clear();
        }

        static List<MonoBehaviour> Live() =>
            Behaviours.Where(b => b && b.enabled && b.gameObject.activeInHierarchy).ToList();

        static void StartPending()
        {
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                // WaitForSecondsRealtime is measured against the simulated clock Now, which grows
                // by Time.deltaTime each frame, unlike Unity, where it counts unscaled real time.
                bool ready = c.waiting switch
                {
                    WaitForSecondsRealtime w => Now >= w.due,
                    Coroutine inner => inner.done,
                    WaitForEndOfFrame => true,
                    _ => c.since < frameCount
                };
                if (ready && due(c)) Step(c);
            }
        }

        /// <summary>Runs a coroutine up to its next yield.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.routine.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved)
                {
                    c.routine.Pop();
                    if (c.routine.Count == 0) c.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.routine.Push(nested); continue;
                    case WaitForSecondsRealtime w: w.due = Now + w.time; break;
                }
                c.waiting = top.Current ?? nextFrame;
                c.since = frameCount;
                return;
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            Behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) Enable(b);
        }

        static void Enable(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && b) { b.enabledCalled = true; Send(b, "OnEnable"); }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.enabledCalled) { b.enabledCalled = false; Send(b, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!Behaviours.Contains(b)) continue;
                if (active) Enable(b);
                else { Disable(b); b.StopAllCoroutines(); }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void Destroy(Object obj)
        {
            if (obj) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.activeInHierarchy) ActivationChanged(go, false);
            var parent = go.transform.parent;
            if (parent is not null) parent.children.Remove(go.transform); else Roots.Remove(go);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) Behaviours.Remove(b);
            }
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Guard(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Send(MonoBehaviour b, string message)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            // The method's return value is dropped, so a Start declared as IEnumerator never runs
            // its body, unlike Unity, which runs such a Start as a coroutine.
            if (method != null) Guard(() => method.Invoke(b, null));
        }
    }
}
