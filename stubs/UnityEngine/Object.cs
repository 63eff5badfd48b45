// Stand-in for Unity's engine (UnityEngine): Object, the base of objects, components and assets (null when destroyed, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        // Takes effect at the end of the frame: a GameObject with its children, or one component.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Host.QueueDestroy(obj);
        }

        // Keeps the object (its root) through Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // This marks the root of whatever object is passed, whereas Unity applies
            // DontDestroyOnLoad only to root GameObjects, or components on them, and only warns
            // for others.
            go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        static Object Clone(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects can be cloned here; passing a component throws an invalid cast,
            // whereas Unity clones the component's GameObject and returns the matching component.
            return CloneTree((GameObject)original);
        }

        // Deep copy of a GameObject and its children; references inside the tree point at the copies.
        static GameObject CloneTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CopyObject(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
            }
            foreach (var (from, to) in pairs) to.OnInstantiated(from);
            Host.Sync(root);
            return root;
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name);
            g.tag = src.tag;
            g.isStatic = src.isStatic;
            g.active = src.activeSelf;
            map[src] = g;
            map[src.transform] = g.transform;
            Transform t = g.transform, st = src.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null) t.AttachRaw(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.children.ToArray())
                CopyObject(child.gameObject, t, map, pairs);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        // Public instance fields of the kinds Unity's serializer copies (not readonly, not [NonSerialized]).
        static FieldInfo[] FieldsOf(Type t)
        {
            if (copiedFields.TryGetValue(t, out var fields)) return fields;
            var list = new List<FieldInfo>();
            // Only public fields are collected, so private fields marked with SerializeField keep
            // the new instance's initial values, unlike Unity, which copies them.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Copied(f.FieldType)) continue;
                list.Add(f);
            }
            return copiedFields[t] = list.ToArray();
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // The kinds Unity's serializer copies: values, strings, Objects, one-dimensional arrays and lists of them.
        // Fields of any other type (dictionaries, plain classes) keep the new instance's own initial value.
        static bool Copied(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copied(t.GetElementType());
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Copied(t.GetGenericArguments()[0]);
        }

        // Objects inside the copied tree become their copies; arrays and lists are new ones.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            return v;
        }
    }
}
