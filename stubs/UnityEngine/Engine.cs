// Stand-in for the game engine's player loop, which a host program drives: it runs the messages
// (Awake, OnEnable, OnDisable, Start, Update, found by name whatever their access), coroutines,
// the tweens and the delayed Destroy, one frame of 1/60 s a Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine owns all scene state in static lists; a Coroutine records the frame, time and phase
    /// at which its routine may run next.
    /// </summary>
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done, atEndOfFrame;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building, inFrame, pastEndOfFrame;

        /// <summary>Exceptions thrown by the scripts' messages and coroutines, logged and counted as the engine does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        static int frameCount;
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        /// <summary>Starts a new scene: no message runs until EndScene.</summary>
        public static void BeginScene()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Errors.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Input.Reset();
            frameCount = 0;
            Time.time = 0;
            Application.isQuitting = false;
            building = true;
        }

        /// <summary>Awake and OnEnable for every component of an active object, in the order they were added.</summary>
        public static void EndScene()
        {
            building = false;
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.gameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>One frame: Starts, Updates, coroutines, tweens, end-of-frame coroutines, destroys.</summary>
        public static void Step()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;
            inFrame = true;
            pastEndOfFrame = false;
            Input.BeginFrame();
            foreach (MonoBehaviour b in Running())
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in Running())
                if (b.started) Send(b, "Update");
            ResumeCoroutines(false);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            ResumeCoroutines(true);
            pastEndOfFrame = true;
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            inFrame = false;
        }

        static List<MonoBehaviour> Running() =>
            behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();

        internal static Component Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (!building && go.activeInHierarchy) Wake(b);
            }
            return c;
        }

        internal static void Register(MonoBehaviour b) => behaviours.Add(b);

        static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnabled && b.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == b) c.done = true;
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool wasActive = go.activeInHierarchy;
            go.active = value;
            ActiveChanged(go, wasActive);
        }

        /// <summary>Sends OnEnable/OnDisable (and a first Awake) down the tree when its active state changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building || go.activeInHierarchy == wasActive) return;
            SendTree(go, go.activeInHierarchy);
        }

        /// <summary>A first Awake and OnEnable, or OnDisable, for every behaviour of the active tree.</summary>
        static void SendTree(GameObject go, bool active)
        {
            foreach (GameObject o in Tree(go).ToList())
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                    if (active) Wake(b); else Sleep(b);
        }

        /// <summary>The object and its descendants whose own active flags chain up to it.</summary>
        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.active)
                    foreach (GameObject o in Tree(child.gameObject)) yield return o;
        }

        internal static void WakeClone(GameObject root)
        {
            if (root.activeInHierarchy) SendTree(root, true);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // Destroying a component removes its whole GameObject here, whereas Unity removes only
            // that component.
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.activeInHierarchy) SendTree(go, false);
            go.transform.SetParentOnly(null);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // A coroutine starts even when its owner's object is inactive, where Unity refuses
            // with an error.
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            // Any value other than WaitForSeconds or WaitForEndOfFrame, such as a nested Coroutine
            // or IEnumerator, waits one frame here, while Unity waits for the nested routine to
            // finish.
            object wait = c.routine.Current;
            c.atEndOfFrame = wait is WaitForEndOfFrame;
            c.resumeFrame = c.atEndOfFrame && inFrame && !pastEndOfFrame ? frameCount : frameCount + 1;
            c.resumeTime = wait is WaitForSeconds seconds ? Time.time + seconds.seconds : 0;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                bool alive = !c.owner.destroyed && c.owner.gameObject.activeInHierarchy;
                if (!c.done && alive && c.atEndOfFrame == endOfFrame && frameCount >= c.resumeFrame
                    && Time.time + 0.0001f >= c.resumeTime)
                    Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Only Awake, OnEnable, OnDisable, Start and Update reach this method, so OnDestroy,
        /// LateUpdate and FixedUpdate never run, unlike in Unity.
        /// </summary>
        static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }
}
