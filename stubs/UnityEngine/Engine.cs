// Stand-in for the Unity player loop (not a Unity API): the host's Engine class (frames, pause, reset, data
// folder, scene roots) and the engine's own bookkeeping: scenes, asset and load modes, lifecycle messages
// found by reflection, the destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            internal int index;
            internal readonly List<GameObject> roots = new List<GameObject>();
        }

        static string dataPath;
        static long seq;
        static List<Action> later = new List<Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static long frameIndex;
        internal static double now;
        internal static bool inFrame, inEndPhase;
        internal static bool InAssetMode;
        internal static SceneData loadingScene;
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        internal static readonly List<(int index, bool single, AsyncOperation op)> pendingLoads = new List<(int, bool, AsyncOperation)>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<BoxCollider2D> colliders = new List<BoxCollider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        /// <summary>Folder of playerprefs.json and of the other stand-ins' files; setting it reloads PlayerPrefs.</summary>
        public static string DataPath
        {
            get { return dataPath; }
            set { dataPath = value; PlayerPrefs.Load(); }
        }

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Raised by Reset() after the engine is cleared, for stand-ins that keep static state.</summary>
        public static event Action Resetting;

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void Later(Action action) { later.Add(action); }

        /// <summary>Roots of the loaded scenes, in load order.</summary>
        public static IEnumerable<GameObject> SceneRoots()
        {
            foreach (var scene in loaded.ToArray())
                foreach (var root in scene.roots.ToArray())
                    if (root) yield return root;
        }

        /// <summary>One frame of 1/30 s.</summary>
        public static void Frame()
        {
            frameIndex++;
            // Every frame advances game time by the same Time.deltaTime, so frame 1 runs at time 0
            // and frame 10 at 9 × deltaTime. In Unity, deltaTime follows the real frame rate and
            // changes from frame to frame.
            now = (frameIndex - 1) * (double)Time.deltaTime;
            inFrame = true;
            var actions = later;
            later = new List<Action>();
            foreach (var action in actions)
            {
                try { action(); }
                catch (Exception e) { LogException(e); }
            }
            LoadPendingScenes();
            // Physics steps exactly once per frame here, and no FixedUpdate message is ever sent.
            // Unity runs FixedUpdate and its physics on their own fixed timestep, which can run
            // zero or several times in one frame.
            Physics2D.Step();
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.onEnabled || mb.started) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            // A behaviour enabled during the Update pass gets its first Update next frame, as in Unity.
            foreach (var mb in behaviours.FindAll(b => b.onEnabled && b.started))
                if (mb.onEnabled) Call(mb, "Update");
            Coroutine.Resume(false);
            foreach (var mb in behaviours.ToArray())
                if (mb.onEnabled && mb.started) Call(mb, "LateUpdate");
            inEndPhase = true;
            Coroutine.Resume(true);
            var dead = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var obj in dead) DestroyNow(obj);
            behaviours.RemoveAll(mb => mb.destroyed);
            Input.Clear();
            inEndPhase = inFrame = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every enabled behaviour on an active object.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.onEnabled) continue;
                MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", paused);
                if (m != null) Invoke(mb, m, new object[] { paused });
            }
        }

        /// <summary>Destroys every object and scene and clears the engine's static state, as a new process
        /// would have it; then raises Resetting.</summary>
        public static void Reset()
        {
            foreach (var scene in loaded)
                foreach (var root in scene.roots) Kill(root);
            Resources.Clear();
            loaded.Clear();
            sceneBuilders.Clear();
            pendingLoads.Clear();
            pendingDestroy.Clear();
            later.Clear();
            behaviours.Clear();
            cameras.Clear();
            colliders.Clear();
            bodies.Clear();
            Coroutine.running.Clear();
            Physics2D.touching.Clear();
            frameIndex = 0;
            now = 0;
            seq = 0;
            Object.ResetIds();
            Input.Clear();
            Application.Clear();
            Random.Clear();
            dataPath = null;
            PlayerPrefs.Load();
            QuitRequested = false;
            WWW.AddressMap.Clear();
            TextEditor.clipboard = null;
            EventSystems.EventSystem.current = null;
            Resetting?.Invoke();
        }

        // ---- scenes ----

        internal static SceneData CreationScene()
        {
            if (InAssetMode) return null;
            if (loadingScene != null) return loadingScene;
            if (loaded.Count == 0) loaded.Add(new SceneData { index = -1 });
            return loaded[0];
        }

        internal static void PlaceRoot(GameObject go, SceneData scene)
        {
            go.scene = scene;
            scene?.roots.Add(go);
        }

        static void LoadPendingScenes()
        {
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var (index, single, op) in loads)
            {
                if (single) foreach (var s in loaded.ToArray()) Unload(s);
                var scene = new SceneData { index = index };
                loaded.Add(scene);
                // Here a scene index with no builder throws out of Frame at the start of the next
                // frame. In Unity, loading a scene that is not in the build settings logs an error
                // instead of throwing.
                if (!sceneBuilders.TryGetValue(index, out Action build))
                    throw new InvalidOperationException("Scene " + index + " is not registered");
                loadingScene = scene;
                try { build(); }
                finally { loadingScene = null; }
                foreach (var mb in behaviours.ToArray())
                    if (!mb.destroyed && !mb.awoken && mb.go.Scene == scene) Refresh(mb);
                op.isDone = true;
            }
        }

        internal static void Unload(SceneData scene)
        {
            loaded.Remove(scene);
            foreach (var root in scene.roots.ToArray()) DestroyNow(root);
        }

        internal static Object FindInScenes(Type type)
        {
            foreach (var root in SceneRoots())
            {
                var found = FindIn(root, type);
                if (found != null) return found;
            }
            return null;
        }

        static Object FindIn(GameObject go, Type type)
        {
            if (!go.activeSelf) return null;
            if (type.IsInstanceOfType(go)) return go;
            foreach (var c in go.components) if (type.IsInstanceOfType(c)) return c;
            foreach (var child in go.transform.children)
            {
                var found = FindIn(child.gameObject, type);
                if (found != null) return found;
            }
            return null;
        }

        // ---- components and lifecycle ----

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            c.order = ++seq;
            go.components.Add(c);
            if (go.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Camera cam) cameras.Add(cam);
            if (c is BoxCollider2D box) colliders.Add(box);
            if (c is Rigidbody2D body) bodies.Add(body);
        }

        /// <summary>Replaces the object's Transform by a RectTransform, as Unity does for UI objects.</summary>
        internal static void MakeRect(GameObject go)
        {
            Transform old = go.transform;
            if (old is RectTransform) return;
            var r = new RectTransform { go = go, order = old.order, localPos = old.localPos, localScl = old.localScl, localEuler = old.localEuler, parentT = old.parentT };
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            r.children.AddRange(old.children);
            foreach (var child in r.children) child.parentT = r;
            go.components[0] = r;
            old.destroyed = true;
        }

        /// <summary>Sends Awake/OnEnable/OnDisable as the object's activation and the behaviours' enabled flags
        /// now require, and stops the coroutines of behaviours on inactive objects. No messages in asset or
        /// load mode.</summary>
        internal static void RefreshTree(GameObject go, bool recurse = true)
        {
            if (InAssetMode || loadingScene != null || go.isAsset || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            if (recurse)
                foreach (var child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.go.activeInHierarchy)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
                else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            }
            else
            {
                if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                Coroutine.StopAll(mb);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        /// <summary>Destroys at once, sending OnDisable and OnDestroy.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                Farewell(go);
                Transform t = go.transform;
                if (t.parentT != null) t.parentT.children.Remove(t);
                else go.scene?.roots.Remove(go);
                Kill(go);
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Farewell(mb);
                c.go.components.Remove(c);
                Unregister(c);
            }
            else obj.destroyed = true;
        }

        static void Farewell(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Farewell(mb);
            foreach (var child in go.transform.children.ToArray()) Farewell(child.gameObject);
        }

        static void Farewell(MonoBehaviour mb)
        {
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            Coroutine.StopAll(mb);
            if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy"); }
        }

        internal static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) Unregister(c);
            foreach (var child in go.transform.children) Kill(child.gameObject);
        }

        static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { mb.onEnabled = false; Coroutine.StopAll(mb); }
            if (c is Camera cam) cameras.Remove(cam);
            if (c is BoxCollider2D box) colliders.Remove(box);
            if (c is Rigidbody2D body) bodies.Remove(body);
        }

        // ---- messages ----

        /// <summary>A method of that name, of any access level, taking no parameter or one that accepts arg.</summary>
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            var key = (type, name, arg?.GetType());
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    bool fits = arg == null ? ps.Length == 0
                        : ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg);
                    if (fits) { found = m; break; }
                }
            methods[key] = found;
            return found;
        }

        static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, null);
            return m == null ? null : Invoke(mb, m, null);
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
        }

        internal static void LogException(Exception e)
        {
            Debug.Write(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "", e.ToString());
        }
    }
}
