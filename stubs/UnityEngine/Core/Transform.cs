// Stand-in for Unity's Transform: the hierarchy with local and world position, rotation, euler angles and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        // The euler angles last set, read back exactly while the rotation they made is unchanged.
        Vector3 eulerHint;
        Quaternion hintRotation;
        bool hasHint, hintIsWorld;

        internal Transform() { }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        // A zero quaternion (as `new Quaternion(0,0,0,0)`) counts as no rotation.
        static Quaternion Clean(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n < 1e-12f) return Quaternion.identity;
            if (System.Math.Abs(n - 1f) < 1e-6f) return q;
            float m = (float)System.Math.Sqrt(n);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        static bool Same(Quaternion a, Quaternion b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;

        public Quaternion localRotation { get => localRot; set => localRot = Clean(value); }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? Clean(value) : Clean(Quaternion.Inverse(parentT.rotation) * Clean(value));
        }

        // True when world and local rotation are the same thing (no parent, or an unrotated one).
        bool WorldIsLocal => parentT == null || Same(parentT.rotation, Quaternion.identity);

        // Whether the euler angles last set still describe the local (or world) rotation.
        bool HintHolds(bool world)
        {
            if (!hasHint) return false;
            if (hintIsWorld) return (world || WorldIsLocal) && Same(rotation, hintRotation);
            return (!world || WorldIsLocal) && Same(localRot, hintRotation);
        }

        public Vector3 localEulerAngles
        {
            get => HintHolds(false) ? eulerHint : localRot.eulerAngles;
            set
            {
                localRot = Quaternion.Euler(value);
                eulerHint = value; hintRotation = localRot; hasHint = true; hintIsWorld = false;
            }
        }

        public Vector3 eulerAngles
        {
            get => HintHolds(true) ? eulerHint : rotation.eulerAngles;
            set
            {
                rotation = Quaternion.Euler(value);
                eulerHint = value; hintRotation = rotation; hasHint = true; hintIsWorld = true;
            }
        }

        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentT != null) point = parentT.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(localRot) * (point - localPos);
            return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
        }

        static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Keeps the world position, rotation and scale, or with `worldPositionStays` false the local ones.
        /// Moving under an inactive parent (or out of one) deactivates (activates) as in Unity.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == parentT) return;
            for (Transform p = parent; p != null; p = p.parentT) if (p == this) return;
            List<GameObject> before = Lifecycle.ActiveSubtree(go);
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            bool keepEuler = HintHolds(true);
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
                if (keepEuler) { hintRotation = rotation; hintIsWorld = true; }
            }
            Lifecycle.Transition(before, Lifecycle.ActiveSubtree(go));
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>The children, inactive ones included (a copy, so the loop may change the hierarchy).</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>Takes over another transform's local values (for Instantiate and the RectTransform swap).</summary>
        internal virtual void CopyFrom(Transform other)
        {
            localPos = other.localPos; localRot = other.localRot; localScl = other.localScl;
            hasHint = other.HintHolds(false); hintIsWorld = false;
            eulerHint = other.eulerHint; hintRotation = localRot;
        }
    }
}
