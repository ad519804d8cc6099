// A stand-in for the Unity engine: Object, its lookup and destruction, and Instantiate, which
// clones a hierarchy as the engine does a prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Equals ignores destruction here, so a destroyed object does not Equal null, unlike
            // Unity.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Meshes and other assets copy themselves; a GameObject or component clones its hierarchy.
        internal virtual Object CloneAsset()
        {
            // Instantiate of any asset type that does not override this throws here, where Unity
            // would clone it.
            throw new NotSupportedException("Instantiate of " + GetType().Name);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Component c)
            {
                var map = CloneHierarchy(c.gameObject);
                return (T)map[c];
            }
            if (original is GameObject go)
            {
                return (T)CloneHierarchy(go)[go];
            }
            var clone = original.CloneAsset();
            clone.name = original.name + "(Clone)";
            return (T)clone;
        }

        public static void Destroy(Object o)
        {
            if (!IsNull(o)) Engine.toDestroy.Add(o);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are matched, so asking for GameObject gives an empty array here,
            // unlike Unity.
            return Engine.gameObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(x => !x.destroyed).ToArray();
        }

        static Dictionary<Object, Object> CloneHierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObjects(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, p.Key.GetType(), map);
            }
            root.transform.position = original.transform.position;
            root.transform.rotation = original.transform.rotation;
            if (root.activeInHierarchy) root.Wake();
            return map;
        }

        static GameObject CloneObjects(GameObject original, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(original.name, original.transform.GetType());
            go.tag = original.tag;
            go.activeSelf = original.activeSelf;
            go.dormant = true;
            map[original] = go;
            foreach (var c in original.components)
            {
                var clone = c is Transform ? go.transform : go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(c, clone));
            }
            go.transform.SetParentRaw(parent);
            foreach (var child in original.transform.children.ToList())
            {
                CloneObjects(child.gameObject, go.transform, map, pairs);
            }
            go.dormant = false;
            return go;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializedType(f.FieldType);
        }

        static bool IsSerializedType(Type t)
        {
            if (t.IsArray) return !ElementType(t).IsArray && IsSerializedType(ElementType(t));
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = ElementType(t);
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializedType(e);
            }
            if (t.IsGenericType) return false;
            // Any struct counts here, while Unity copies a custom struct only when it is marked
            // Serializable.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
        }

        static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
                }
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null class field stays null here, whereas Unity's serializer fills it with a new
            // instance.
            if (value == null) return null;
            if (value is Object o)
            {
                Object clone;
                return map.TryGetValue(o, out clone) ? clone : o;
            }
            if (value is string || type.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, ElementType(type), map));
                }
                return copy;
            }
            // The runtime type is kept here, while Unity's default serializer rebuilds the field's
            // declared type and drops subclasses.
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, value.GetType(), map);
            return instance;
        }
    }
}
