// Stand-in for the engine's GameObject: a named holder of components with a
// Transform (swapped for a RectTransform when a UI component or Canvas is added).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool prefabRoot;   // set by EngineHost.NewPrefab: the hierarchy under it is a prefab
        internal bool persistent;   // DontDestroyOnLoad (meaningful on roots)

        public GameObject(string name)
        {
            objName = name;
            EngineHost.objects.Add(this);
            Attach(new Transform());
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform) tr = (Transform)c;
            components.Add(c);
            EngineHost.OnComponentAdded(c);
        }

        // False for prefab objects, which sit outside the scene.
        internal bool ActiveInHierarchy { get { return !tr.RootT.go.prefabRoot; } }

        public Transform transform { get { CheckAlive(); return tr; } }

        public T AddComponent<T>() where T : Component
        {
            CheckAlive();
            T c = (T)Activator.CreateInstance(typeof(T), true);
            if (c.NeedsRectTransform) EnsureRectTransform();
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EngineHost.AwakeIfReady(mb);
            return c;
        }

        // Replaces the plain Transform by a RectTransform with the same parent, children and
        // local values; the old Transform counts as destroyed afterwards.
        internal void EnsureRectTransform()
        {
            if (tr is RectTransform) return;
            Transform old = tr;
            RectTransform rt = new RectTransform();
            rt.go = this;
            rt.lp = old.lp; rt.lr = old.lr; rt.ls = old.ls;
            rt.parentT = old.parentT;
            if (old.parentT != null)
            {
                List<Transform> siblings = old.parentT.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children) child.parentT = rt;
            components[components.IndexOf(old)] = rt;
            tr = rt;
            old.children.Clear();
            old.parentT = null;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            CheckAlive();
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        // Self and descendants (no object is ever inactive here, so includeInactive changes nothing).
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            CheckAlive();
            List<T> found = new List<T>();
            Collect(tr, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            foreach (Component c in t.go.components)
                if (c is T) found.Add((T)(object)c);
            foreach (Transform child in t.children.ToArray())
                Collect(child, found);
        }

        // The first active scene object of that name (persistent ones included; prefabs excluded).
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.objects)
                if (!go.destroyed && go.objName == name && go.ActiveInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName) { CheckAlive(); Send(methodName, false, null); }

        public void SendMessage(string methodName, object value) { CheckAlive(); Send(methodName, true, value); }

        // Calls the instance method of that name (any access) on every MonoBehaviour of this
        // object: with the value if it takes one parameter, else without arguments.
        internal void Send(string methodName, bool hasArg, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = hasArg ? Reflect.FindMethod(mb.GetType(), methodName, 1) : null;
                object[] args = null;
                if (m != null) args = new object[] { value };
                else m = Reflect.FindMethod(mb.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                EngineHost.Call(mb, m, args);
            }
            if (!received)
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
        }
    }
}
