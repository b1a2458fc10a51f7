// Stand-in for the Unity engine: the frame loop and object life cycle that the host and tests drive
// (boot, frames with fixed steps, Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy,
// end-of-frame destruction, a fresh world per test).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        const float DefaultFrameTime = 1f / 60f;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();

        internal static bool inFixedStep, inFixedWait, inEndOfFrame;
        internal static int fixedStepCount;

        // Game time each Step advances (before Time.timeScale), in seconds.
        public static float FrameTime { get; set; } = DefaultFrameTime;
        // Set by Application.Quit: the host stops its loop.
        public static bool QuitRequested { get; private set; }
        // Where Application.persistentDataPath points: a folder outside the repository.
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        // Where Application.dataPath points.
        public static string DataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');

        // Runs every [RuntimeInitializeOnLoadMethod]: BeforeSceneLoad ones, then the first scene's
        // load (if one is named), then the rest.
        public static void Boot(string firstScene)
        {
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            List<MethodInfo> before = new List<MethodInfo>(), after = new List<MethodInfo>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only the game's scripts: assemblies built against this engine.
                if (asm.IsDynamic || Array.FindIndex(asm.GetReferencedAssemblies(), n => n.Name == typeof(Engine).Assembly.GetName().Name) < 0) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || m.GetParameters().Length != 0) continue;
                        (a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? before : after).Add(m);
                    }
            }
            foreach (MethodInfo m in before) CallStatic(m);
            if (firstScene != null) SceneManager.LoadNow(firstScene, LoadSceneMode.Single);
            foreach (MethodInfo m in after) CallStatic(m);
        }

        static void CallStatic(MethodInfo m)
        {
            try { m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // One frame: scene loads, Start, fixed steps (FixedUpdate, physics), Update, coroutines,
        // LateUpdate, end of frame, destruction.
        public static void Step()
        {
            Time.BeginFrame(FrameTime);
            SceneManager.ProcessPending();
            RunStarts();
            double fdt = Time.fixedDeltaTime;
            while (fdt > 0 && Time.fixedTimeD + fdt <= Time.frameTime + 1e-6)
            {
                Time.fixedTimeD += fdt;
                fixedStepCount++;
                inFixedStep = true;
                try
                {
                    RunStarts();
                    Broadcast("FixedUpdate");
                    try { Physics.Simulate((float)fdt); } catch (Exception e) { Debug.LogException(e); }
                    inFixedWait = true;
                    Coroutines.ResumeFixed();
                }
                finally { inFixedStep = false; inFixedWait = false; }
            }
            RunStarts();
            Broadcast("Update");
            Coroutines.ResumeAfterUpdate();
            Broadcast("LateUpdate");
            GUILayout.BeginFrame();
            // OnGUI is sent once per frame here, while Unity may call it several times per frame,
            // once for each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            inEndOfFrame = true;
            try { Coroutines.ResumeEndOfFrame(); } finally { inEndOfFrame = false; }
            ProcessDestroys();
            Input.EndFrame();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        // Runs as many frames as cover the given seconds of frame time.
        public static void StepSeconds(float seconds)
        {
            Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
        }

        // Destroys every object and scene and clears time, input and registrations: a fresh world.
        public static void Reset()
        {
            SceneManager.ResetAll();
            Coroutines.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            pendingDestroys.Clear();
            Time.Reset();
            Random.Reset();
            Input.Reset();
            Resources.Reset();
            Screen.Reset();
            Cursor.visible = true;
            FrameTime = DefaultFrameTime;
            QuitRequested = false;
            fixedStepCount = 0;
        }

        public static void RegisterSceneBuilder(string sceneName, Action<Scene> builder) { SceneManager.RegisterBuilder(sceneName, builder); }
        public static void RegisterResource(string path, Object obj) { Resources.Register(path, obj); }

        // A prefab asset: a GameObject in no scene, whose components receive no messages until copied
        // by Instantiate.
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(null, name, typeof(Transform));
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.gameObject.IsLive && mb.gameObject.activeInHierarchy)
                    Messages.Call(mb, "OnApplicationQuit");
        }

        // ---- life cycle ----

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            Register(mb);
            if (c.gameObject.IsLive && c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            pendingStart.Add(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.m_Enabled && !mb.onEnableSent && go.IsLive && go.activeInHierarchy)
            {
                mb.onEnableSent = true;
                Messages.Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableSent) return;
            mb.onEnableSent = false;
            Messages.Call(mb, "OnDisable");
        }

        // Called after an object's active state, parent or scene changed; wasLive tells whether it
        // was running before.
        internal static void ActivityChanged(GameObject go, bool wasLive)
        {
            bool now = go.IsLive && go.activeInHierarchy;
            if (!wasLive && now) Activate(go);
            else if (wasLive && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) Wake(mb);
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                Coroutines.StopAll(mb);
                Disable(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.IsLive || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Wake(mb);
            else Disable(mb);
        }

        static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.onEnableSent || !mb.isActiveAndEnabled || !mb.gameObject.IsLive) continue;
                mb.started = true;
                Messages.Call(mb, "Start");
            }
            pendingStart.RemoveAll(mb => mb.destroyed || mb.started);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.m_Enabled || !mb.onEnableSent) continue;
                if (!mb.gameObject.activeInHierarchy || !mb.gameObject.IsLive) continue;
                Messages.Call(mb, message);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.Alive(obj)) return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.frameTime + delay));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(p =>
                {
                    if (p.Value > Time.frameTime + 1e-6) return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            behaviours.RemoveAll(mb => mb.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) { if (!go.destroying) DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c == null) { obj.destroyed = true; return; }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                Disable(mb);
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go.transform, tree);
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject g in tree)
                foreach (Component c in g.components)
                    if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            foreach (GameObject g in tree) g.destroying = true;
            foreach (MonoBehaviour mb in scripts) { Coroutines.StopAll(mb); Disable(mb); }
            foreach (MonoBehaviour mb in scripts) if (mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }

            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.children.Remove(t);
            else if (go.ownScene != null) go.ownScene.roots.Remove(go);
        }

        static void CollectTree(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children) CollectTree(child, into);
        }
    }
}
