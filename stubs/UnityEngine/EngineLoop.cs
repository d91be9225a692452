// Stand-in for Unity: the player's frame loop (Awake/OnEnable/Start/Update/LateUpdate..., coroutines, Invoke, deferred Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Length of one frame in unscaled seconds.</summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        /// <summary>While set, new GameObjects are assets (templates): not in the scene, no callbacks.</summary>
        internal static bool s_BuildingAsset;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every clock, realtimeSinceStartup included, advances by exactly FrameTime per Step,
            // while Unity measures real elapsed time; with timeScale 0.5, deltaTime is 1/60 and
            // Time.time gains 1/60 each frame.
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            RunStarts();
            float frameDelta = Time.deltaTime;
            // Fixed steps catch up to Time.time with no cap, unlike Unity, which limits a frame's
            // catch-up by Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Resume(c => c.m_Wait is WaitForFixedUpdate);
            }
            Time.deltaTime = frameDelta;
            Call("Update");
            RunInvokes();
            Resume(IsReady);
            Call("LateUpdate");
            Resume(c => c.m_Wait is WaitForEndOfFrame);
            RunDestroys();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys every object and rewinds time (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Time.ResetClock();
        }

        /// <summary>At the end of the frame destroys every scene root that DontDestroyOnLoad does not keep (a single-mode scene load).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    ScheduleDestroy(go, 0f);
                }
            }
        }

        internal static GameObject[] AllGameObjects()
        {
            return s_Objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (s_BuildingAsset)
            {
                go.m_IsAsset = true;
            }
            else
            {
                s_Objects.Add(go);
            }
        }

        /// <summary>Puts an asset hierarchy (a fresh clone) into the scene and wakes it.</summary>
        internal static void Publish(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(root.m_Transform, all, false);
            foreach (GameObject go in all)
            {
                go.m_IsAsset = false;
                s_Objects.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        s_Behaviours.Add(mb);
                    }
                }
            }
            if (root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        static void Subtree(Transform t, List<GameObject> list, bool activeOnly)
        {
            if (activeOnly && !t.m_GameObject.m_ActiveSelf)
            {
                return;
            }
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
            {
                Subtree(child, list, activeOnly);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.m_GameObject.m_IsAsset)
            {
                return;
            }
            s_Behaviours.Add(mb);
            if (c.m_GameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallOn(mb, "Awake");
            }
            if (mb.enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                CallOn(mb, "OnEnable");
            }
        }

        static void Activate(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(root.m_Transform, all, true);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                    {
                        Wake(mb);
                    }
                }
            }
        }

        static void Deactivate(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(root.m_Transform, all, false);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, x => true);
                        Disable(mb);
                    }
                }
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                CallOn(mb, "OnDisable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset)
            {
                return;
            }
            if (active)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy || mb.m_Destroyed)
            {
                return;
            }
            if (mb.enabled)
            {
                Wake(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        static void RunStarts()
        {
            s_Starting = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    object r = CallOn(mb, "Start");
                    if (r is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
            }
            s_Starting = false;
        }

        /// <summary>Start runs before the frame's Update: a coroutine that yields there goes on after this frame's Update, as in Unity</summary>
        static bool s_Starting;

        static void Call(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    CallOn(mb, method);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, bool oneArg)
        {
            string key = type.FullName + "." + name + (oneArg ? "/1" : "/0");
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == (oneArg ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        static object CallOn(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, false);
            if (m == null)
            {
                return null;
            }
            return Invoke(mb, m, null);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return null;
            }
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.m_Done)
            {
                return;
            }
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, c.m_Owner);
                more = false;
            }
            if (c.m_Done)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object y = c.m_Routine.Current;
            c.m_Wait = y;
            c.m_WaitFrame = s_Starting ? Time.frameCount - 1 : Time.frameCount;
            if (y is WaitForSeconds w)
            {
                c.m_ResumeAt = Time.time + w.m_Seconds;
            }
            else if (y is Coroutine child)
            {
                if (!child.m_Done)
                {
                    child.m_Waiter = c;
                }
            }
            else if (y is IEnumerator nested)
            {
                Coroutine inner = StartCoroutine(c.m_Owner, nested, null);
                c.m_Wait = inner;
                if (!inner.m_Done)
                {
                    inner.m_Waiter = c;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            Coroutine waiter = c.m_Waiter;
            if (waiter != null && !waiter.m_Done)
            {
                Advance(waiter);
            }
        }

        static bool IsReady(Coroutine c)
        {
            object y = c.m_Wait;
            if (y is WaitForEndOfFrame || y is WaitForFixedUpdate)
            {
                return false;
            }
            if (y is Coroutine child)
            {
                return child.m_Done && Time.frameCount > c.m_WaitFrame;
            }
            if (y is AsyncOperation op)
            {
                return op.isDone;
            }
            if (y is WaitForSeconds)
            {
                return Time.time >= c.m_ResumeAt;
            }
            return Time.frameCount > c.m_WaitFrame;
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && ready(c))
                {
                    Advance(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == (object)owner && match(c))
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
            }
        }

        // ----- Invoke -----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.time > Time.time || !s_Invokes.Contains(e))
                {
                    continue;
                }
                if (e.rate > 0f)
                {
                    e.time += e.rate;
                }
                else
                {
                    s_Invokes.Remove(e);
                }
                if (e.owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                object r = Invoke(e.owner, m, null);
                if (r is IEnumerator routine && e.owner.m_GameObject.activeInHierarchy)
                {
                    StartCoroutine(e.owner, routine, null);
                }
            }
        }

        // ----- Destroy -----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    s_Destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(go.m_Transform, all, false);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Disable(mb);
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                go.m_Transform.DetachFromParent();
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                if (comp is MonoBehaviour mb)
                {
                    Disable(mb);
                }
                DestroyComponent(comp);
                comp.m_GameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                if (mb.m_Awoken)
                {
                    CallOn(mb, "OnDestroy");
                }
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }
    }
}
