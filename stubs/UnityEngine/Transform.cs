// Stand-in for Unity's engine (UnityEngine): Transform, an object's place in the hierarchy and its local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform(GameObject owner) { gameObject = owner; }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent)
        {
            if (ReferenceEquals(newParent, parentT)) return;
            for (Transform p = newParent; !(p is null); p = p.parentT)
                if (ReferenceEquals(p, this)) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            AttachRaw(newParent);
            position = wp;
            rotation = wr;
            Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            if (wasActive != gameObject.activeInHierarchy) Host.Sync(gameObject);
        }

        // Re-links without keeping world values and without waking anything.
        internal void AttachRaw(Transform newParent)
        {
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
        }

        public Transform root => parentT is null ? this : parentT.root;

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotation : Mul(parentT.rotation, localRotation);
            set => localRotation = parentT is null ? value : Mul(Quaternion.Inverse(parentT.rotation), value);
        }

        /// <summary>
        /// Here world scale is the product of the local scales up the parent chain, with rotation
        /// ignored. Unity's lossyScale comes from the world matrix, so under a rotated parent with
        /// non-uniform scale the two can differ.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                if (parentT is null) return s;
                Vector3 p = parentT.lossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = localScale;
            Vector3 v = Rot(localRotation, new Vector3(p.x * s.x, p.y * s.y, p.z * s.z)) + localPosition;
            return parentT is null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT is null ? p : parentT.InverseTransformPoint(p);
            v = Rot(Quaternion.Inverse(localRotation), v - localPosition);
            Vector3 s = localScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        // Rotates by euler angles (degrees) about the object's own axes.
        public void Rotate(Vector3 eulers) => localRotation = Mul(localRotation, Quaternion.Euler(eulers));

        // The child at "a/b" (names, first match at each step), inactive ones too; null if missing.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.gameObject.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) => Find(path);

        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so reparenting children
        /// inside a foreach neither skips nor repeats any. Unity's enumerator walks the live child
        /// list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        static bool IsIdentity(Quaternion q) => q.x == 0 && q.y == 0 && q.z == 0;
        static Vector3 Rot(Quaternion q, Vector3 v) => IsIdentity(q) ? v : q * v;
        static Quaternion Mul(Quaternion a, Quaternion b) => IsIdentity(a) ? b : IsIdentity(b) ? a : a * b;
        static float Div(float a, float b) => b == 0 ? 0 : (b == 1 ? a : a / b);
    }
}
