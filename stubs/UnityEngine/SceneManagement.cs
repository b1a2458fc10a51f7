// Stand-in for the Unity engine: scenes and the SceneManager. A scene loads empty unless the host
// registered a builder for its name (the engine's part of reading a scene file); loads and unloads
// take effect at the start of the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
        internal bool valid = true, loaded, building;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public int handle { get { return data == null ? 0 : data.handle; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null && data.valid; }

        public override bool Equals(object other) { return other is Scene && ((Scene)other).handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Action> pending = new List<Action>();
        static readonly HashSet<SceneData> pendingUnloads = new HashSet<SceneData>();
        static SceneData active, dontDestroy, building;
        static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(scenes[index]); }
        public static Scene GetActiveScene() { return new Scene(ActiveOrDefault()); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in scenes)
                if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return new Scene(s);
            return new Scene();
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || scene.data == dontDestroy)
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            ChangeActive(scene.data);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending.Add(() => LoadNow(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(() => { LoadNow(sceneName, mode); op.isDone = true; });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !scenes.Contains(scene.data)) throw new ArgumentException("Scene to unload is invalid");
            if (scenes.Count - pendingUnloads.Count <= 1 && !pendingUnloads.Contains(scene.data))
            {
                Debug.LogWarning("Unloading the last loaded scene is not supported");
                return null;
            }
            SceneData data = scene.data;
            pendingUnloads.Add(data);
            AsyncOperation op = new AsyncOperation();
            pending.Add(() => { UnloadNow(data); op.isDone = true; });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            if (!scene.IsValid() || !scene.isLoaded) throw new ArgumentException("Scene is not loaded");
            MoveRoot(go, scene.data);
        }

        // ---- engine side ----

        internal static void RegisterBuilder(string sceneName, Action<Scene> builder) { builders[sceneName] = builder; }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (go.ownScene == null || go.ownScene == dontDestroy) return;
            if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = ++nextHandle, loaded = true };
            MoveRoot(go, dontDestroy);
        }

        static void MoveRoot(GameObject go, SceneData to)
        {
            bool wasLive = go.IsLive && go.activeInHierarchy;
            if (go.ownScene != null) go.ownScene.roots.Remove(go);
            go.ownScene = to;
            to.roots.Add(go);
            Engine.ActivityChanged(go, wasLive);
        }

        // The scene new objects go to: the one being built, else the active one.
        internal static SceneData SceneForNewObjects() { return building ?? ActiveOrDefault(); }

        static SceneData ActiveOrDefault()
        {
            if (active != null) return active;
            if (scenes.Count == 0) scenes.Add(new SceneData { name = "Untitled", handle = ++nextHandle, loaded = true });
            return active = scenes[0];
        }

        // Every object in the loaded scenes (and DontDestroyOnLoad), parents before children.
        internal static List<GameObject> AllSceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            List<SceneData> list = new List<SceneData>(scenes);
            if (dontDestroy != null) list.Add(dontDestroy);
            foreach (SceneData s in list)
                foreach (GameObject root in s.roots) Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children) Collect(child, into);
        }

        internal static void ProcessPending()
        {
            Action[] ops = pending.ToArray();
            pending.Clear();
            foreach (Action op in ops) op();
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            SceneData old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in scenes.ToArray()) UnloadNow(s);
                active = null;
            }
            // A name with no registered builder still gives a new, empty, loaded scene. Unity
            // instead logs an error for a scene missing from the build settings and loads nothing.
            SceneData scene = new SceneData { name = name, handle = ++nextHandle, building = true };
            scenes.Add(scene);
            if (active == null) active = scene;
            Action<Scene> builder;
            if (builders.TryGetValue(name, out builder))
            {
                SceneData outer = building;
                building = scene;
                try { builder(new Scene(scene)); }
                catch (Exception e) { Debug.LogException(e); }
                finally { building = outer; }
            }
            scene.building = false;
            scene.loaded = true;
            foreach (GameObject root in scene.roots.ToArray()) Engine.ActivityChanged(root, false);
            if (active != old) Fire(activeSceneChanged, h => h(new Scene(old), new Scene(active)));
            Fire(sceneLoaded, h => h(new Scene(scene), mode));
        }

        static void UnloadNow(SceneData s)
        {
            pendingUnloads.Remove(s);
            if (!scenes.Contains(s)) return;
            foreach (GameObject root in s.roots.ToArray()) Engine.DestroyNow(root);
            scenes.Remove(s);
            s.loaded = false;
            s.valid = false;
            if (active == s)
            {
                active = null;
                if (scenes.Count > 0) ChangeActive(scenes[0]);
            }
            Fire(sceneUnloaded, h => h(new Scene(s)));
        }

        static void ChangeActive(SceneData to)
        {
            SceneData old = active;
            if (old == to) return;
            active = to;
            Fire(activeSceneChanged, h => h(new Scene(old), new Scene(to)));
        }

        static void Fire<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try { call((T)d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetAll()
        {
            pending.Clear();
            pendingUnloads.Clear();
            building = null;
            for (int guard = 0; guard < 10; guard++)
            {
                List<SceneData> list = new List<SceneData>(scenes);
                if (dontDestroy != null) list.Add(dontDestroy);
                bool any = false;
                foreach (SceneData s in list)
                    foreach (GameObject root in s.roots.ToArray()) { Engine.DestroyNow(root); any = true; }
                if (!any) break;
            }
            scenes.Clear();
            dontDestroy = null;
            active = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            builders.Clear();
        }
    }
}
