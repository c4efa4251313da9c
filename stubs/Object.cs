// Stand-in for the engine's base object: name, null semantics for destroyed objects,
// Instantiate (deep copy, see Instantiate.cs), Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Thrown when a destroyed object's members are touched.
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        internal bool destroyed;
        internal string objName = "";

        public Object() { }

        public string name
        {
            get { CheckAlive(); return objName; }
            set { CheckAlive(); objName = value; }
        }

        internal void CheckAlive()
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type '" + GetType().Name +
                    "' has been destroyed but you are still trying to access it.");
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString()
        {
            return destroyed ? "null" : objName + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }

        // Deferred to the end of the current (or next) frame; null is ignored.
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            EngineHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            EngineHost.DestroyNow(obj);
        }

        // Marks the root of the GameObject's hierarchy as kept across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            if (ReferenceEquals(target, null)) return;
            target.CheckAlive();
            ((GameObject)target).tr.RootT.go.persistent = true;
        }

        // Live components of type T on active scene objects, persistent ones included.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.ActiveInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    T t = c as T;
                    if (t != null && !c.destroyed) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }
}
