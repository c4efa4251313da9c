// The host side of the engine stand-in: the start and the tests drive it. It registers scenes,
// runs frames (input, Start, Update, coroutines, Invoke, animator time, OnPostRender, deferred
// Destroy, async scene loads), feeds input, clicks buttons and hovers objects by name, makes
// prefabs, and resets everything for tests. Exceptions thrown by game code called from the
// engine (messages, coroutines, Invoke, clicks) are printed to standard error and kept in
// EngineHost.exceptions, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class PendingInvoke
        {
            internal MonoBehaviour target;
            internal string method;
            internal int dueFrame;
        }

        sealed class PendingLoad
        {
            internal string scene;
            internal AsyncOperation op;
            internal int requestFrame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string loadedLevel = "";
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static int builderDepth;
        static GameObject hovered;

        // Frames run so far (the current frame's number while a frame runs).
        public static int frameCount { get; private set; }

        // Set by Application.Quit.
        public static bool quitRequested;

        // Exceptions thrown by game code that the engine called, in order.
        public static readonly List<Exception> exceptions = new List<Exception>();

        // The builder creates the scene's objects. While it runs, Awake is held back; when it
        // returns, Awake runs on every component of the active scene objects in creation order.
        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        // A GameObject outside the scene: no life cycle runs on it or on objects parented under
        // it, Find/FindObjectsOfType don't see it, scene loads keep it. Instantiate copies it.
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        // The key is down during the next frame only (GetKeyDown).
        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        // Mouse button 0 and position from the next frame on.
        public static void SetMouse(bool held, Vector3 position)
        {
            Input.pendingHeld = held;
            Input.pendingMouse = position;
        }

        // Taps the Button on the first active object of that name if the button is enabled and
        // interactable, its Image (if any) enabled, and the nearest Canvas and GraphicRaycaster
        // above it (if any) enabled. Returns whether onClick was invoked.
        public static bool Click(string objectName)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.objName != objectName || !go.ActiveInHierarchy) continue;
                Button b = go.GetComponent<Button>();
                if (b == null || !b.isEnabled || !b.canInteract || !Reachable(b)) continue;
                try { b.click.Invoke(); }
                catch (Exception e) { LogException(e); }
                return true;
            }
            return false;
        }

        static bool Reachable(Button b)
        {
            Image img = b.image;
            if (img != null && !img.isEnabled) return false;
            bool canvasSeen = false, raycasterSeen = false;
            for (Transform t = b.go.tr; t != null; t = t.parentT)
            {
                Canvas c = t.go.GetComponent<Canvas>();
                if (!canvasSeen && c != null)
                {
                    if (!c.isEnabled) return false;
                    canvasSeen = true;
                }
                GraphicRaycaster r = t.go.GetComponent<GraphicRaycaster>();
                if (!raycasterSeen && r != null)
                {
                    if (!r.isEnabled) return false;
                    raycasterSeen = true;
                }
            }
            return true;
        }

        // Moves the pointer onto the first active object of that name (null or "" = off all):
        // OnPointerExit on the previous object's handlers, OnPointerEnter on the new one's.
        // Returns false (and moves off all) if no such object is active.
        public static bool Hover(string objectName)
        {
            GameObject next = null;
            if (!string.IsNullOrEmpty(objectName))
                foreach (GameObject go in objects)
                    if (!go.destroyed && go.objName == objectName && go.ActiveInHierarchy)
                    {
                        next = go;
                        break;
                    }
            if (ReferenceEquals(next, hovered)) return true;
            GameObject previous = hovered;
            hovered = next;
            if (!ReferenceEquals(previous, null) && !previous.destroyed)
                foreach (Component c in previous.components.ToArray())
                    if (c is IPointerExitHandler && !c.destroyed)
                        Guard(() => ((IPointerExitHandler)c).OnPointerExit(new PointerEventData()));
            if (next != null)
                foreach (Component c in next.components.ToArray())
                    if (c is IPointerEnterHandler && !c.destroyed)
                        Guard(() => ((IPointerEnterHandler)c).OnPointerEnter(new PointerEventData()));
            return next != null || string.IsNullOrEmpty(objectName);
        }

        // One frame: input latched; Start on new components; Update on enabled behaviours of
        // active objects in creation order; coroutines resume; due Invokes run; animator time
        // advances; OnPostRender on camera objects; deferred Destroys; async loads requested in an
        // earlier frame complete.
        public static void Frame()
        {
            frameCount++;
            Input.Latch();

            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.destroyed && mb.awoken && !mb.started && mb.isEnabled && mb.go.ActiveInHierarchy)
                {
                    mb.started = true;
                    CallMessage(mb, "Start");
                }
            }

            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.destroyed && mb.started && mb.isEnabled && mb.go.ActiveInHierarchy)
                    CallMessage(mb, "Update");
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.ActiveInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (frameCount > c.yieldFrame && Ready(c.waitFor)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            List<PendingInvoke> due = invokes.FindAll(p => p.dueFrame <= frameCount);
            invokes.RemoveAll(p => p.dueFrame <= frameCount);
            foreach (PendingInvoke p in due)
            {
                if (p.target.destroyed) continue;
                MethodInfo m = Reflect.FindMethod(p.target.GetType(), p.method, 0);
                if (m == null)
                    Console.Error.WriteLine("Trying to Invoke method: " + p.target.GetType().Name + "." + p.method + " couldn't be called.");
                else
                    Call(p.target, m, null);
            }

            foreach (Animator a in animators)
                if (!a.destroyed && a.isEnabled && a.go.ActiveInHierarchy)
                    a.normalizedTime += a.animSpeed * Time.FrameTime;

            foreach (Camera cam in cameras.ToArray())
            {
                if (cam.destroyed || !cam.isEnabled || !cam.go.ActiveInHierarchy) continue;
                foreach (Component c in cam.go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.isEnabled && mb.awoken) CallMessage(mb, "OnPostRender");
                }
            }

            ProcessDestroys();

            foreach (PendingLoad load in pendingLoads.ToArray())
            {
                if (load.requestFrame >= frameCount) continue;
                pendingLoads.Remove(load);
                LoadNow(load.scene);
                load.op.done = true;
            }

            Compact();
        }

        // Destroys every object (persistent ones and prefabs too) at once, with OnDestroy, and
        // clears input, hover, pending loads, Invokes, coroutines, deferred Destroys,
        // loadedLevelName, quitRequested, frameCount and exceptions. Registered scenes stay.
        public static void Reset()
        {
            pendingLoads.Clear();
            invokes.Clear();
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
            builderDepth = 0;
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.tr.parentT == null)
                    {
                        any = true;
                        DestroyGameObject(go);
                    }
                if (!any) break;
            }
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            animators.Clear();
            cameras.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingLoads.Clear();
            Input.Clear();
            hovered = null;
            loadedLevel = "";
            quitRequested = false;
            frameCount = 0;
            exceptions.Clear();
        }

        // ---- engine internals ----

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            else if (c is Animator) animators.Add((Animator)c);
            else if (c is Camera) cameras.Add((Camera)c);
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            animators.RemoveAll(o => o.destroyed);
            cameras.RemoveAll(o => o.destroyed);
        }

        internal static void LogException(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e.ToString());
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        // Calls a method on a behaviour; exceptions are logged, not thrown.
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        // A Start returning IEnumerator runs as a coroutine.
        static void CallMessage(MonoBehaviour mb, string message)
        {
            MethodInfo m = Reflect.FindMessage(mb, message);
            if (m == null) return;
            IEnumerator routine = Call(mb, m, null) as IEnumerator;
            if (routine != null && !mb.destroyed) Guard(() => mb.StartCoroutine(routine));
        }

        // ---- life cycle ----

        internal static void AwakeIfReady(MonoBehaviour mb)
        {
            if (builderDepth > 0 || mb.awoken || mb.destroyed || !mb.go.ActiveInHierarchy) return;
            mb.awoken = true;
            CallMessage(mb, "Awake");
        }

        // Awake on every not yet awoken component of the object and its children, if active.
        internal static void AwakeSubtree(GameObject go)
        {
            if (builderDepth > 0 || go.destroyed || !go.ActiveInHierarchy) return;
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour) AwakeIfReady((MonoBehaviour)c);
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.tr.children.ToArray()) CollectTree(child.go, all);
        }

        // ---- coroutines and Invoke ----

        static bool Ready(object waitFor)
        {
            if (waitFor is WWW) return ((WWW)waitFor).isDone;
            if (waitFor is AsyncOperation) return ((AsyncOperation)waitFor).isDone;
            return true;
        }

        // Runs the coroutine to its next yield.
        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.root.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                c.done = true;
                return;
            }
            if (c.done) return;  // stopped from inside
            if (!more)
            {
                c.done = true;
                return;
            }
            c.waitFor = c.root.Current;
            c.yieldFrame = frameCount;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            invokes.Add(new PendingInvoke { target = target, method = method, dueFrame = frameCount + Math.Max(1, frames) });
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj) { pendingDestroy.Add(obj); }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // The game destroys GameObjects only.
        internal static void DestroyNow(Object obj) { DestroyGameObject((GameObject)obj); }

        // OnDestroy runs on components that had their Awake; then the object and its children
        // leave the hierarchy and count as destroyed.
        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
                }
            if (go.tr.parentT != null)
            {
                go.tr.parentT.children.Remove(go.tr);
                go.tr.parentT = null;
            }
            foreach (GameObject g in all)
            {
                if (g.destroyed) continue;
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            if (!ReferenceEquals(hovered, null) && hovered.destroyed) hovered = null;
        }

        // ---- scenes ----

        internal static AsyncOperation RequestLoad(string scene)
        {
            if (scene == null || !scenes.ContainsKey(scene))
            {
                Console.Error.WriteLine("Scene '" + scene + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingLoads.Add(new PendingLoad { scene = scene, op = op, requestFrame = frameCount });
            return op;
        }

        // Destroys every root object that is neither kept by DontDestroyOnLoad nor a prefab
        // (OnDestroy runs), sets loadedLevelName, prints "scene: NAME", then runs the builder and
        // the held-back Awakes.
        internal static void LoadNow(string scene)
        {
            Action builder;
            if (scene == null || !scenes.TryGetValue(scene, out builder))
            {
                Console.Error.WriteLine("Scene '" + scene + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.tr.parentT == null && !go.prefabRoot && !go.persistent)
                    DestroyGameObject(go);
            loadedLevel = scene;
            Application.Print("scene: " + scene);
            builderDepth++;
            try
            {
                builder();
            }
            finally
            {
                builderDepth--;
            }
            if (builderDepth == 0)
                foreach (MonoBehaviour mb in behaviours.ToArray()) AwakeIfReady(mb);
        }
    }
}
