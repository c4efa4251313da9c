// Stand-in for the engine's Instantiate: copies a whole hierarchy. Game components get their
// fields copied as the engine serializes them (public and [SerializeField] fields of serializable
// types along the class chain; not static, readonly, [NonSerialized], delegates, dictionaries or
// interfaces; other fields keep the values the constructor gives them). References to objects and
// components inside the original hierarchy point at their copies, also inside arrays, List<T> and
// [Serializable] classes. Engine components copy their own state (CopyState).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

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

        // An active root-level copy (active unless the original root is inactive); Awake runs on
        // it before this returns.
        internal static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            original.CheckAlive();
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).go;
            if (src == null) throw new NotSupportedException("Only GameObjects and components can be instantiated here");

            Cloner cloner = new Cloner();
            GameObject copy = cloner.CloneTree(src, null);
            copy.objName = src.objName + "(Clone)";
            if (src.tr.parentT != null)
            {
                copy.tr.lp = src.tr.position;
                copy.tr.lr = src.tr.WorldRotation();
                copy.tr.ls = src.tr.WorldScale();
            }
            foreach (Component s in cloner.sources)
                ((Component)cloner.map[s]).CopyState(s, cloner);
            EngineHost.AwakeSubtree(copy);
            return cloner.map[original];
        }

        GameObject CloneTree(GameObject src, GameObject parent)
        {
            GameObject g = new GameObject(src.objName);
            g.active = src.active;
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
        internal void CopyFields(object src, object dst, Type stopAt, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, depth));
                }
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
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        object CopyValue(object value, Type type, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return Remap(o);
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string) return value;
            if (value is UnityEvent)
            {
                UnityEvent e = (UnityEvent)Activator.CreateInstance(vt, true);
                e.CopyPersistentFrom((UnityEvent)value, this);
                return e;
            }
            if (vt.IsValueType && vt.Namespace != null && vt.Namespace.StartsWith("UnityEngine")) return value;
            if (depth > 10) return null;
            if (vt.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), vt.GetElementType(), depth + 1), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object item in list) copy.Add(CopyValue(item, et, depth + 1));
                return copy;
            }
            // [Serializable] class or struct of the game: copied field by field.
            object obj;
            try { obj = Activator.CreateInstance(vt, true); }
            catch (MissingMethodException) { obj = RuntimeHelpers.GetUninitializedObject(vt); }
            CopyFields(value, obj, typeof(object), depth + 1);
            return obj;
        }
    }

    public partial class MonoBehaviour
    {
        internal override void CopyState(Component src, Cloner cloner)
        {
            base.CopyState(src, cloner);
            cloner.CopyFields(src, this, typeof(MonoBehaviour), 0);
        }
    }
}
