// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps the scene's objects, sends
// the scripts their messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, triggers,
// application pause and quit), runs coroutines, loads scenes with the host's builders and runs one
// fixed 1/60 s frame per Step. The host (example/) drives it; it is not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives every scene object through static lists shared by all calls: Register and Added put
    /// objects and components in, Step runs one frame, and DestroyPending removes what Destroy
    /// queued. While building is above zero, no messages are sent, and Build or Instantiate wakes
    /// the new objects afterwards. makingAsset keeps prefabs out of roots, so they are never woken
    /// or updated.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long, whereas Unity's frame time is measured and varies.
        /// Time.time is therefore frame / 60. A WaitForSeconds(0.5) yielded at frame 10 waits until
        /// Time.time reaches 10/60 + 0.5, which is frame 40, and the 1e-4 allowance keeps float
        /// rounding from adding a frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static List<GameObject> roots = new List<GameObject>();
        static List<Component> components = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> toDestroy = new List<Object>();
        static List<Func<bool>> tweens = new List<Func<bool>>();
        static ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Queue<AsyncOperation> pendingLoads = new Queue<AsyncOperation>();
        static int mainThread;
        static int building;
        static bool makingAsset;
        internal static int networkInFlight;
        public static int frame;
        public static string sceneName = "";
        /// <summary>Exceptions thrown by scripts: logged and survived, as Unity does.</summary>
        public static List<Exception> errors = new List<Exception>();

        // ---- host side ----
        public static void AddScene(string name, Action builder) => sceneBuilders[name] = builder;
        public static void AddPrefab(string name, Func<GameObject> builder) => prefabBuilders[name] = builder;

        /// <summary>Runs a builder without sending messages, then wakes what it made.</summary>
        public static void Build(Action builder)
        {
            int before = roots.Count;
            building++;
            try { builder(); } finally { building--; }
            foreach (var go in roots.Skip(before).ToList())
                if (go.activeInHierarchy) Activate(go);
        }

        internal static GameObject GetPrefab(string name)
        {
            if (prefabs.TryGetValue(name, out var prefab)) return prefab;
            if (!prefabBuilders.TryGetValue(name, out var builder)) return null;
            building++; makingAsset = true;
            try { prefab = builder(); } finally { building--; makingAsset = false; }
            return prefabs[name] = prefab;
        }

        /// <summary>Makes what the builder returns an asset (a prefab) instead of a scene object.</summary>
        public static GameObject Asset(Func<GameObject> builder)
        {
            bool was = makingAsset;
            building++; makingAsset = true;
            try { return builder(); } finally { building--; makingAsset = was; }
        }

        public static IEnumerable<GameObject> Objects()
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.children.ToList()) Walk(c); }
            foreach (var r in roots.ToList()) Walk(r.transform);
            return list;
        }

        public static IEnumerable<T> FindAll<T>() where T : Component =>
            Objects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed);

        public static string PathOf(Transform t) => t.parent is null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

        /// <summary>Queues work for the frame loop's thread; it runs at the start of the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>The engine's objects, coroutines and PlayerPrefs answer only the frame loop's thread, as Unity's do.</summary>
        internal static void MainThreadOnly(string what)
        {
            // Before the first Step, mainThread is 0, so any thread passes. After that, only the
            // thread that last ran Step passes, while Unity's main thread is fixed from the start.
            if (mainThread != 0 && Environment.CurrentManagedThreadId != mainThread)
                throw new InvalidOperationException(what + " can only be called from the main thread.");
        }

        public static void AddTween(Func<bool> stepUntilDone) => tweens.Add(stepUntilDone);

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken && !mb.destroyed) Send(mb, message, args);
        }

        /// <summary>One frame: tasks, scene activation, Start, physics, Update, coroutines, tweens, destroys.</summary>
        public static void Step()
        {
            if (networkInFlight > 0) System.Threading.Thread.Sleep(16);
            mainThread = Environment.CurrentManagedThreadId;
            frame++;
            Time.time = frame * FrameTime;
            Input.BeginFrame();
            while (posted.TryDequeue(out var action)) Guard(action);
            // Loads run in order; one held by allowSceneActivation = false holds back those after it.
            if (pendingLoads.Count > 0 && pendingLoads.Peek().allowSceneActivation) LoadScene();
            foreach (var mb in Behaviours())
                if (!mb.started && mb.onEnableCalled && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            Physics.Simulate(components);
            foreach (var scroll in FindAll<UI.ScrollRect>().ToList()) Guard(scroll.Pointer);
            foreach (var mb in Behaviours())
                if (mb.started && mb.onEnableCalled && !mb.destroyed) Send(mb, "Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (frame >= co.resumeFrame && (co.waitUntil == null || co.waitUntil())) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var tween in tweens.ToList())
                if (Guard(() => { if (tween()) tweens.Remove(tween); }) == false) tweens.Remove(tween);
            Input.EndFrame();
            DestroyPending();
        }

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();

        static bool Guard(Action action)
        {
            try { action(); return true; }
            catch (Exception e) { Report(e); return false; }
        }

        static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMessage(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) break;
            }
            return methods[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMessage(mb.GetType(), message);
            if (m == null) return;
            var result = Guard(() =>
            {
                var value = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                if (value is IEnumerator routine) StartCoroutine(mb, routine);
            });
        }

        // ---- object life ----
        internal static void Register(GameObject go)
        {
            go.isAsset = makingAsset;
            if (!makingAsset) roots.Add(go);
        }

        internal static List<Transform> RootsOf(Transform t) => roots.Select(r => r.transform).ToList();

        internal static void Added(Component c)
        {
            components.Add(c);
            if (building == 0 && c is MonoBehaviour mb && c.gameObject.activeInHierarchy && !c.gameObject.isAsset) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.isEnabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            if (go.isAsset) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && go.activeInHierarchy) Wake(mb);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(mb);
                if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            MainThreadOnly("SetActive");
            if (go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            if (building > 0 || go.isAsset) return;
            if (!was && go.activeInHierarchy) Activate(go);
            else if (was && !go.activeInHierarchy) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || building > 0 || !b.gameObject.activeInHierarchy || b.gameObject.isAsset) return;
            if (mb.isEnabled) Wake(mb);
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
        }

        internal static void SetParent(Transform t, Transform newParent, bool worldPositionStays)
        {
            var world = t.position;
            bool was = t.gameObject.activeInHierarchy;
            if (t.parentTransform is null) roots.Remove(t.gameObject);
            else t.parentTransform.children.Remove(t);
            t.parentTransform = newParent;
            if (newParent is null) { if (!t.gameObject.isAsset) roots.Add(t.gameObject); }
            else newParent.children.Add(t);
            if (worldPositionStays) t.position = world;
            if (building > 0 || t.gameObject.isAsset) return;
            if (!was && t.gameObject.activeInHierarchy) Activate(t.gameObject);
            else if (was && !t.gameObject.activeInHierarchy) Deactivate(t.gameObject);
        }

        internal static void KeepAcrossScenes(Object obj)
        {
            // Here a child makes its whole root survive scene loads; Unity keeps only root objects
            // and warns when given a child.
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keptAcrossScenes = true;
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            var list = toDestroy.ToList();
            toDestroy.Clear();
            foreach (var obj in list) DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                void Kill(GameObject g)
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                        c.destroyed = true;
                        components.Remove(c);
                    }
                    foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                    g.destroyed = true;
                }
                Kill(go);
                if (go.transform.parentTransform is null) roots.Remove(go);
                else go.transform.parentTransform.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnableCalled) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate: copies the hierarchy, then points copied references inside it at the copies ----
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform)) Remap(pair.Value, map);
                copy.name = source.name + "(Clone)";
                roots.Remove(copy);
                if (parent is null) roots.Add(copy); else { copy.transform.parentTransform = parent; parent.children.Add(copy.transform); }
            }
            finally { building--; }
            if (copy.activeInHierarchy && building == 0) Activate(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            CopyFields(source.transform, copy.transform, typeof(Component));
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = copy.AddComponent(c.GetType());
                CopyFields(c, cc, typeof(Component));
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CopyTree(child.gameObject, map);
                roots.Remove(cc);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        /// <summary>
        /// Instantiate copies every instance field found here, private and non-serialized ones
        /// included, and shares lists and other plain objects with the original. Only Object
        /// references and arrays of Objects are repointed at the copies. Unity copies only
        /// serialized fields and gives the clone its own lists.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != nameof(Transform.children) && f.Name != nameof(Transform.parentTransform)) yield return f;
            if (typeof(Behaviour).IsAssignableFrom(type)) yield return typeof(Behaviour).GetField(nameof(Behaviour.isEnabled), BindingFlags.Instance | BindingFlags.NonPublic);
        }

        static void CopyFields(object from, object to, Type stop)
        {
            foreach (var f in Fields(from.GetType(), stop)) f.SetValue(to, f.GetValue(from));
        }

        static void Remap(Object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(target.GetType(), typeof(Component)))
            {
                var value = f.GetValue(target);
                if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(target, mapped);
                else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                {
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                        if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                    f.SetValue(target, copy);
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            MainThreadOnly("StartCoroutine");
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more = false;
                if (!Guard(() => more = top.MoveNext())) { co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                co.waitUntil = null;
                co.resumeFrame = frame + 1;
                switch (y)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds - 1e-4f;
                        co.waitUntil = () => Time.time >= until;
                        return;
                    case Coroutine other: co.waitUntil = () => other == null || other.done; return;
                    case AsyncOperation op: co.waitUntil = () => op.isDone; return;
                    case CustomYieldInstruction c: co.waitUntil = () => !c.keepWaiting; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    // Any other value, null included, resumes at the next frame's coroutine pass,
                    // after Update. A WaitForEndOfFrame or WaitForFixedUpdate that reaches this
                    // case therefore waits a whole frame, unlike in Unity.
                    default: return;
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (var co in coroutines)
                if (co.owner == owner && (ReferenceEquals(co, routine) || ReferenceEquals(co.routine, routine))) co.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        // ---- scenes ----
        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!sceneBuilders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded");
            var op = new AsyncOperation { scene = name };
            pendingLoads.Enqueue(op);
            return op;
        }

        static void LoadScene()
        {
            var op = pendingLoads.Dequeue();
            foreach (var go in roots.ToList())
                if (!go.keptAcrossScenes) DestroyNow(go);
            sceneName = op.scene;
            Build(sceneBuilders[op.scene]);
            op.isDone = true;
            SceneManager.RaiseLoaded(new Scene { name = op.scene });
        }
    }
}
