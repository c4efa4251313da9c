// Stand-in for the engine's Instantiate: copies a whole GameObject hierarchy. Game components get
// their public instance fields copied along the class chain when of a serializable type
// (primitives, enums, strings, engine objects and value types, and arrays and List<T> of those);
// other fields keep the values the constructor gives them. References to objects and components
// inside the original hierarchy point at their copies, also inside arrays and List<T>. Engine
// components copy their own state (CopyState).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Cloner
    {
        readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        readonly List<Component> sources = new List<Component>();

        internal Object Remap(Object o)
        {
            Object copy;
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out copy) ? copy : o;
        }

        // A root-level copy (the game copies prefab roots only, so local values stay as they are);
        // Awake runs on it before this returns.
        internal static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            original.CheckAlive();
            GameObject src = original as GameObject;
            if (src == null) throw new NotSupportedException("Only GameObjects can be instantiated here");

            Cloner cloner = new Cloner();
            GameObject copy = cloner.CloneTree(src, null);
            copy.objName = src.objName + "(Clone)";
            foreach (Component s in cloner.sources)
                ((Component)cloner.map[s]).CopyState(s, cloner);
            EngineHost.AwakeSubtree(copy);
            return cloner.map[original];
        }

        GameObject CloneTree(GameObject src, GameObject parent)
        {
            GameObject g = new GameObject(src.objName);
            if (src.tr is RectTransform)
            {
                g.EnsureRectTransform();
                ((RectTransform)g.tr).size = ((RectTransform)src.tr).size;
            }
            g.tr.lp = src.tr.lp;
            g.tr.lr = src.tr.lr;
            g.tr.ls = src.tr.ls;
            map[src] = g;
            map[src.tr] = g.tr;
            if (parent != null)
            {
                g.tr.parentT = parent.tr;
                parent.tr.children.Add(g.tr);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in src.tr.children)
                CloneTree(child.go, g);
            return g;
        }

        // Copies the serialized fields of a game component (class chain below MonoBehaviour).
        internal void CopyFields(MonoBehaviour src, MonoBehaviour dst)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (IsSerializable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src)));
        }

        static bool IsSerializable(Type t)
        {
            if (IsElementSerializable(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsElementSerializable(t.GetGenericArguments()[0]);
            return false;
        }

        static bool IsElementSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        // Primitives, enums, strings and engine value types are kept as they are.
        object CopyValue(object value)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return Remap(o);
            Type vt = value.GetType();
            if (vt.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i)), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in list) copy.Add(CopyValue(item));
                return copy;
            }
            return value;
        }
    }

    public partial class MonoBehaviour
    {
        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            cloner.CopyFields((MonoBehaviour)src, this);
        }
    }
}
