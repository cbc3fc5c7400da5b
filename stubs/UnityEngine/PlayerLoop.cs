// Stand-in for Unity's native player loop: the scene's object registry, the life cycle and the frame loop,
// stepped by the player and by tests (Step, StepSeconds, Reset).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Real (unscaled) seconds per frame.
        const float FrameDelta = 1f / 60f;
        // When true, an exception thrown by script code is rethrown after being logged (Unity only logs it).
        public static bool RethrowExceptions;

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<Component> sceneComponents = new List<Component>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<GameObject> pendingRefresh = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> delayedDestroys = new List<KeyValuePair<double, Object>>();
        static int suspended;
        internal static bool creatingAsset;

        internal static List<GameObject> SceneObjects { get { return sceneObjects; } }
        internal static List<Component> SceneComponents { get { return sceneComponents; } }

        // ---- stepping ----
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) RunFrame();
        }

        public static void StepSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameDelta - 1e-4);
            Step(Math.Max(frames, 1));
        }

        static void RunFrame()
        {
            // Every frame is given the same FrameDelta, whereas Unity measures each frame's real
            // duration, so frame times here never vary.
            Time.BeginFrame(FrameDelta);
            Input.BeginFrame();
            Application.RunPendingLoads();
            RunPendingStarts();

            while (Time.NextFixedStep())
            {
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.started && mb.isActiveAndEnabled) mb.CallFixedUpdate();
                Physics.Step();
                Coroutines.Run(Coroutines.Phase.FixedUpdate);
                Time.EndFixedStep();
            }

            RunPendingStarts();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.isActiveAndEnabled) continue;
                if (!mb.started) { pendingStarts.Remove(mb); mb.CallStart(); if (!mb.isActiveAndEnabled) continue; }
                mb.CallUpdate();
            }
            Coroutines.Run(Coroutines.Phase.Update);

            RunPendingStarts();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) mb.CallLateUpdate();

            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
        }

        static MonoBehaviour[] Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>(sceneComponents.Count);
            foreach (Component c in sceneComponents)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) list.Add(mb);
            }
            return list.ToArray();
        }

        static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in pendingStarts.ToArray())
            {
                if (mb.destroyed || mb.started) { pendingStarts.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                pendingStarts.Remove(mb);
                mb.CallStart();
            }
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            if (!go.isAsset) sceneObjects.Add(go);
        }

        internal static void RegisterComponent(Component c) { sceneComponents.Add(c); }

        // Moves a hierarchy out of the scene (a prefab asset) or back into it.
        internal static void SetAsset(GameObject go, bool asset)
        {
            if (go.isAsset == asset) return;
            go.isAsset = asset;
            if (asset)
            {
                sceneObjects.Remove(go);
                foreach (Component c in go.components) { sceneComponents.Remove(c); pendingStarts.Remove(c as MonoBehaviour); }
            }
            else
            {
                sceneObjects.Add(go);
                sceneComponents.AddRange(go.components);
            }
            foreach (Transform child in go.transform.children.ToArray()) SetAsset(child.gameObject, asset);
            if (!asset) Refresh(go);
        }

        // ---- life cycle ----
        // Holds back Awake/OnEnable while a clone or a scene is being put together.
        internal static void Suspend() { suspended++; }
        internal static void Resume()
        {
            if (--suspended > 0) return;
            while (pendingRefresh.Count > 0)
            {
                GameObject go = pendingRefresh[0];
                pendingRefresh.RemoveAt(0);
                if (!go.destroyed) RefreshTree(go);
            }
        }

        // Brings the life cycle of every component under go up to date with its active/enabled state.
        internal static void Refresh(GameObject go)
        {
            if (suspended > 0) { if (!pendingRefresh.Contains(go)) pendingRefresh.Add(go); return; }
            RefreshTree(go);
        }

        static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c.gameObject.isAsset) return;
            GameObject go = c.gameObject;
            if (suspended > 0) { Refresh(go); return; }
            if (!c.awoken && go.activeInHierarchy)
            {
                c.awoken = true;
                Messages.Guard(c.EngineAwake);
            }
            Behaviour b = c as Behaviour;
            if (b == null || !c.awoken || c.destroyed) return;
            bool on = b.isActiveAndEnabled;
            if (on == b.enabledState) return;
            b.enabledState = on;
            MonoBehaviour mb = b as MonoBehaviour;
            if (on && mb != null && !mb.started && !pendingStarts.Contains(mb)) pendingStarts.Add(mb);
            Messages.Guard(() => b.EngineEnable(on));
            if (!on && mb != null && !go.activeInHierarchy) Coroutines.StopAll(mb);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f) { delayedDestroys.Add(new KeyValuePair<double, Object>(Time.timeExact + delay, obj)); return; }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        static void RunDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
                if (delayedDestroys[i].Key <= Time.timeExact)
                {
                    QueueDestroy(delayedDestroys[i].Value, 0f);
                    delayedDestroys.RemoveAt(i);
                }
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) CallOnDestroy(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    sceneObjects.Remove(g);
                    foreach (Component c in g.components) Unregister(c);
                    g.MarkDestroyed();
                }
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                Disable(comp);
                CallOnDestroy(comp);
                comp.gameObject.components.Remove(comp);
                Unregister(comp);
                comp.MarkDestroyed();
            }
            else obj.MarkDestroyed();
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list);
        }

        static void Disable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.enabledState) return;
            b.enabledState = false;
            Messages.Guard(() => b.EngineEnable(false));
        }

        static void CallOnDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) Messages.Call(mb, "OnDestroy");
        }

        static void Unregister(Component c)
        {
            sceneComponents.Remove(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) { pendingStarts.Remove(mb); Coroutines.StopAll(mb); }
        }

        // ---- scenes ----
        // Destroys every root object not kept with DontDestroyOnLoad (a non-additive scene load).
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in sceneObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        // Runs a scene builder: its objects wake up together once it has built them all.
        internal static void Build(Action build)
        {
            Suspend();
            try { Messages.Guard(build); }
            finally { Resume(); }
        }

        // ---- reset between tests ----
        public static void Reset()
        {
            bool rethrow = RethrowExceptions;
            RethrowExceptions = false;
            foreach (GameObject go in sceneObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            RethrowExceptions = rethrow;
            foreach (GameObject go in sceneObjects) go.MarkDestroyed();
            sceneObjects.Clear();
            sceneComponents.Clear();
            pendingStarts.Clear();
            pendingRefresh.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            suspended = 0;
            creatingAsset = false;
            Coroutines.Clear();
            Physics.Reset();
            Input.Reset();
            Time.Reset();
            Application.Reset();
            Resources.Reset();
            PlayerPrefs.Forget();
            RenderTexture.active = null;
            Debug.Messages.Clear();
        }
    }
}
