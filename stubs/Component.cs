// Stand-in for the engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke), and the
// reflection lookup of message methods (Awake, Start, Update, OnDestroy, OnPostRender, any access).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { CheckAlive(); return go; } }

        public Transform transform { get { CheckAlive(); return go.tr; } }

        public T GetComponent<T>() { CheckAlive(); return go.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            CheckAlive();
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInChildren<T>() { CheckAlive(); return go.GetComponentInChildren<T>(); }

        // Adding this component turns the object's Transform into a RectTransform.
        internal virtual bool NeedsRectTransform { get { return false; } }

        // Copies the state that Instantiate carries over from src (same type) into this copy.
        internal virtual void CopyState(Component src, Cloner cloner) { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { CheckAlive(); return isEnabled; }
            set { CheckAlive(); isEnabled = value; }
        }

        internal override void CopyState(Component src, Cloner cloner)
        {
            isEnabled = ((Behaviour)src).isEnabled;
        }
    }

    // Handle of a running coroutine.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal object waitFor;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine() { }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield; it then resumes each frame after the
        // updates (yield null: next frame; WWW/AsyncOperation: once done).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            CheckAlive();
            if (routine == null) throw new ArgumentNullException("routine");
            if (!go.ActiveInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + go.objName + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = this;
            c.root = routine;
            EngineHost.coroutines.Add(c);
            EngineHost.Step(c);
            return c;
        }

        // A private or public IEnumerator method without parameters, by name.
        public Coroutine StartCoroutine(string methodName)
        {
            CheckAlive();
            MethodInfo m = Reflect.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        // Stops the coroutine started with that enumerator; no-op if finished or unknown.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.coroutines)
                if (!c.done && c.owner == this && ReferenceEquals(c.root, routine)) c.done = true;
        }

        // Calls the method (any access, no parameters) after the delay in game time (1/60 s a
        // frame), never within the current frame.
        public void Invoke(string methodName, float time)
        {
            CheckAlive();
            EngineHost.AddInvoke(this, methodName, time);
        }
    }

    internal static class Reflect
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // Instance method declared on the type or a base class, any access, with that parameter count.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
            cache[key] = found;
            return found;
        }

        // Message methods are looked up on the game's own classes only.
        internal static MethodInfo FindMessage(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            return m != null && m.DeclaringType != typeof(MonoBehaviour) && m.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly ? m : null;
        }
    }
}
