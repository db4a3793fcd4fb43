// Stand-in for the Unity engine: the player loop that the host program runs, one call a frame, with the
// lifecycle messages, coroutines, Invoke timers, deferred destroys and scene loading. Stand-in only: Unity
// runs this loop itself; here the host (the example program or a test) calls Host.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Timer
        {
            public float due;
            public MonoBehaviour owner;
            public string method;
            public Action action;
        }

        internal static readonly List<Object> sPendingDestroy = new List<Object>();
        internal static readonly List<Timer> sTimers = new List<Timer>();
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> sMethods = new Dictionary<(Type, string), MethodInfo[]>();
        private static int sBuildDepth;
        private static string sPendingScene;

        public static string activeScene { get; private set; } = "";

        public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

        internal static void ScheduleScene(string name) { sPendingScene = name; }

        /// <summary>Destroys the scene objects (prefab assets stay) and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            if (!sScenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in GameObject.sAll.ToArray())
                if (go.inScene && go.transform.parent == null && !go.mDestroyed && !go.mDontDestroy) DestroyNow(go);
            activeScene = name;
            Build(build);
        }

        /// <summary>
        /// Runs build with Awake/OnEnable held back until it returns, as a scene load sets every field
        /// before the first Awake.
        /// </summary>
        public static void Build(Action build)
        {
            sBuildDepth++;
            try { build(); }
            finally { sBuildDepth--; }
            if (sBuildDepth == 0)
                foreach (GameObject go in GameObject.sAll.ToArray())
                    if (go.transform.parent == null) Activate(go);
        }

        /// <summary>Makes a root object a prefab asset: out of the scene, never woken, kept across scenes.</summary>
        public static void MakeAsset(GameObject go) { go.mIsAsset = true; }

        /// <summary>A scene object by name, inactive ones too (the host's inspector).</summary>
        public static GameObject FindInactive(string name)
        {
            return GameObject.sAll.FirstOrDefault(go => !go.mDestroyed && go.inScene && go.name == name);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        public static void RunFrame()
        {
            if (sPendingScene != null)
            {
                string scene = sPendingScene;
                sPendingScene = null;
                LoadScene(scene);
            }
            Time.Advance();
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.mStarted && Runs(mb))
                {
                    mb.mStarted = true;
                    if (Message(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            }
            // FixedUpdate runs exactly once each frame in this stub, whereas Unity runs it zero or
            // more times a frame, once for each fixed time step that has elapsed.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            // No LateUpdate is broadcast in this stub, whereas Unity sends it to every running
            // behaviour after Update.
            StepCoroutines(false);
            foreach (Timer t in sTimers.Where(t => t.due <= Time.time + 1e-4f).ToArray())
            {
                sTimers.Remove(t);
                if (t.owner is null || !t.owner.mDestroyed) Guard(t.action);
            }
            Camera.RenderAll();
            Broadcast("OnRenderObject");
            // OnGUI is called once a frame in this stub, whereas Unity calls it several times a
            // frame, once for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            StepCoroutines(true);
            FlushDestroys();
            Input.EndFrame();
        }

        /// <summary>OnApplicationQuit to every behaviour.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent in this stub, whereas a quitting Unity player goes on
            // to send OnDisable and OnDestroy as the scene is torn down.
            foreach (MonoBehaviour mb in Live()) Message(mb, "OnApplicationQuit");
        }

        /// <summary>Destroys every object and forgets scenes, bundles, timers, input and time (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.sAll.ToArray())
                if (!go.mDestroyed && go.transform.parent == null) DestroyNow(go);
            GameObject.sAll.Clear();
            sPendingDestroy.Clear();
            sTimers.Clear();
            sCoroutines.Clear();
            sScenes.Clear();
            sPendingScene = null;
            activeScene = "";
            AssetBundle.ClearRegistry();
            PlayerPrefs.Forget();
            Input.Clear();
            Time.Clear();
        }

        // ---- lifecycle ----

        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in GameObject.sAll.ToArray())
            {
                if (go.mDestroyed || !go.inScene) continue;
                foreach (Component c in go.mComponents.ToArray())
                    if (c is MonoBehaviour mb && !mb.mDestroyed) yield return mb;
            }
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.mDestroyed && mb.mAwoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.mStarted && Runs(mb)) Message(mb, message);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour && sBuildDepth == 0 && c.gameObject.inScene) Activate(c.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (sBuildDepth > 0 || !go.inScene) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is Animator a && a.isActiveAndEnabled) a.Restart();
            if (!(b is MonoBehaviour mb) || !mb.mAwoken || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.mEnabledCalled)
            {
                mb.mEnabledCalled = true;
                Message(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.mEnabledCalled)
            {
                mb.mEnabledCalled = false;
                Message(mb, "OnDisable");
            }
        }

        private static void Activate(GameObject go)
        {
            if (go.mDestroyed || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is Animator a && a.enabled) a.Restart();
                if (!(c is MonoBehaviour mb) || mb.mDestroyed) continue;
                if (!mb.mAwoken)
                {
                    mb.mAwoken = true;
                    Message(mb, "Awake");
                }
                if (mb.enabled && !mb.mEnabledCalled && !mb.mDestroyed && go.activeInHierarchy)
                {
                    mb.mEnabledCalled = true;
                    Message(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray()) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb, null);
                if (mb.mEnabledCalled)
                {
                    mb.mEnabledCalled = false;
                    Message(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray()) Deactivate(child.gameObject);
        }

        private static void FlushDestroys()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object[] batch = sPendingDestroy.ToArray();
                sPendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && go.inScene) Deactivate(go);
                DestroyTree(go);
                go.transform.Unlink();
            }
            else if (obj is Component c && c.gameObject != null)
            {
                // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
                // refuses to destroy a Transform component and logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, null);
                    if (mb.mEnabledCalled)
                    {
                        mb.mEnabledCalled = false;
                        Message(mb, "OnDisable");
                    }
                    if (mb.mAwoken) Message(mb, "OnDestroy");
                }
                c.gameObject.mComponents.Remove(c);
                c.mDestroyed = true;
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.mChildren.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, null);
                    if (mb.mAwoken) Message(mb, "OnDestroy");
                }
                c.mDestroyed = true;
            }
            go.mDestroyed = true;
            GameObject.sAll.Remove(go);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            if (!sMethods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                found = list.ToArray();
                sMethods[(type, name)] = found;
            }
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
            }
            return found.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        private static object Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return null;
            object result = null;
            Guard(() => result = m.Invoke(mb, null));
            return result;
        }

        /// <summary>Calls a method by name with one argument or none; false when there is no such method.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
            if (result is IEnumerator e) StartCoroutine(mb, e);
            return true;
        }

        /// <summary>An exception from game code is logged and the loop goes on, as in Unity.</summary>
        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject != null && !owner.gameObject.activeInHierarchy && owner.gameObject.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            sCoroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine only)
        {
            foreach (Coroutine co in sCoroutines.Where(c => c.owner == (object)owner && (only == null || c == only)).ToArray())
                Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            sCoroutines.Remove(co);
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.mDestroyed) { Finish(co); continue; }
                if (co.wait is WaitForEndOfFrame != endOfFrame) continue;
                if (co.startFrame == Time.frameCount && !endOfFrame) continue;
                // The small margin keeps float time from adding a frame to a wait of whole steps.
                bool ready = co.wait switch
                {
                    WaitForSeconds w => Time.time + 1e-4f >= co.resumeTime,
                    CustomYieldInstruction c => !c.keepWaiting,
                    Coroutine other => other.done,
                    _ => true,
                };
                if (ready) Step(co);
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.startFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }
    }
}
