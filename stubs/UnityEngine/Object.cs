// Stand-in for the Unity engine (UnityEngine): Object with Unity's null test, destroy, find and instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj, float t = 0f) { EngineHost.ScheduleDestroy(obj, t); }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.LiveObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, position, rotation);
        }

        /// <summary>
        /// Copies the whole hierarchy of the original's object: active state, tags, layers, transforms and serialized
        /// fields, with references into the hierarchy pointing at the copies. Other fields keep their initial values.
        /// </summary>
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            Transform t = root.transform;
            Vector3 worldPosition = position ?? source.transform.position;
            Quaternion worldRotation = rotation ?? source.transform.rotation;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (position.HasValue || parent == null)
            {
                t.position = worldPosition;
                t.rotation = worldRotation;
            }
            EngineHost.RefreshActivation(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, go.transform));
            if (parent != null) go.transform.AttachTo(parent);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.m_Children.ToArray())
            {
                CloneObject(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }

        // Fields of engine types are copied whole, but for [NonSerialized] ones; the game's types copy what Unity serializes.
        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType ? f.IsDefined(typeof(NonSerializedAttribute), false) : !IsSerialized(f)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && t.Namespace != "System.Collections";
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (!IsSerializableType(t)) return value;
            object result = t.IsValueType ? value : Activator.CreateInstance(t, true);
            CopyFields(value, result, map);
            return result;
        }

        /// <summary>
        /// What Unity's serializer leaves in a new component: empty arrays and lists, new [Serializable] objects.
        /// </summary>
        internal static void SetSerializedDefaults(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft))
                    {
                        object value = Activator.CreateInstance(ft, true);
                        SetSerializedDefaults(value);
                        f.SetValue(target, value);
                    }
                }
            }
        }
    }
}
