// Stand-in for the engine's Transform (parent/children, local and world position, rotation and
// scale) and RectTransform (a Transform with sizeDelta; no anchors or pivot).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp = Vector3.zero;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        internal Transform() { }

        internal Transform RootT
        {
            get
            {
                Transform t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public Vector3 localPosition
        {
            get { CheckAlive(); return lp; }
            set { CheckAlive(); lp = value; }
        }

        /// <summary>
        /// Set-only in this stub, whereas Unity's Transform.localRotation can also be read.
        /// </summary>
        public Quaternion localRotation { set { CheckAlive(); lr = value; } }

        /// <summary>
        /// Set-only in this stub, whereas Unity's Transform.localScale can also be read.
        /// </summary>
        public Vector3 localScale { set { CheckAlive(); ls = value; } }

        public Vector3 position
        {
            get { CheckAlive(); return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { CheckAlive(); lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        internal Quaternion WorldRotation() { return parentT == null ? lr : parentT.WorldRotation() * lr; }

        // Product of the local scales up the chain.
        internal Vector3 WorldScale() { return parentT == null ? ls : Vector3.Scale(parentT.WorldScale(), ls); }

        // Local point of this transform to world space (scale, then rotation, then position, up the chain).
        public Vector3 TransformPoint(Vector3 p)
        {
            CheckAlive();
            for (Transform t = this; t != null; t = t.parentT)
                p = t.lp + t.lr * Vector3.Scale(t.ls, p);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            CheckAlive();
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        // Setting keeps the world position, rotation and scale (SetParent(value, true)).
        public Transform parent { set { SetParent(value, true); } }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            CheckAlive();
            if (!ReferenceEquals(p, null)) p.CheckAlive();
            for (Transform t = p; t != null; t = t.parentT)
                if (t == this) throw new InvalidOperationException("Can't parent a transform under itself or its children");
            Vector3 wp = Vector3.zero, ws = Vector3.one;
            Quaternion wr = Quaternion.identity;
            if (worldPositionStays)
            {
                wp = position; wr = WorldRotation(); ws = WorldScale();
            }
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
                go.persistent = false;
            }
            if (worldPositionStays)
            {
                lp = p == null ? wp : p.InverseTransformPoint(wp);
                lr = p == null ? wr : Quaternion.Inverse(p.WorldRotation()) * wr;
                ls = p == null ? ws : Divide(ws, p.WorldScale());
            }
            EngineHost.AwakeSubtree(go);
        }

        public int childCount { get { CheckAlive(); return children.Count; } }

        // Iterates a snapshot of the direct children in sibling order.
        public IEnumerator GetEnumerator()
        {
            CheckAlive();
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100, 100);

        internal RectTransform() { }

        public Vector2 sizeDelta
        {
            get { CheckAlive(); return size; }
            set { CheckAlive(); size = value; }
        }
    }
}
