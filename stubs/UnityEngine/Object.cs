// Stands in for the engine's base object: names, destruction, copies and look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static implicit operator bool(Object exists)
        {
            return !(exists is null) && !exists._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = x, yAlive = y;
            return xAlive && yAlive ? ReferenceEquals(x, y) : xAlive == yAlive;
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        // Destroyed at the end of the frame, as in the engine.
        public static void Destroy(Object obj)
        {
            if (obj && !Engine.Doomed.Contains(obj))
            {
                Engine.Doomed.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                obj.DestroyNow();
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject ?? ((Component)target).gameObject).transform;
            // Walks up to the root and keeps that, whereas the engine keeps only a root object and
            // ignores one that has a parent.
            while (!(t._parent is null))
            {
                t = t._parent;
            }
            t.gameObject._keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var active = Engine.Objects.Where(o => o && o.activeInHierarchy);
            if (typeof(T) == typeof(GameObject))
            {
                return active.Cast<T>().ToArray();
            }
            return active.SelectMany(o => o._components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Copy(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Copy(original, t =>
            {
                t.position = position;
                t.rotation = rotation;
            });
        }

        // A GameObject (or a component's GameObject) is copied with its hierarchy; art is copied shallowly.
        private static T Copy<T>(T original, Action<Transform> place) where T : Object
        {
            var source = original as GameObject ?? (original is Component c ? c.gameObject : null);
            if (source is null)
            {
                // Arrays and other references inside the clone, such as a mesh's vertices, stay
                // shared with the original, so changing one changes the other; the engine gives
                // the copy its own data.
                var art = (T)original.MemberwiseClone();
                art.name = original.name + "(Clone)";
                return art;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;
            root.transform.rotation = source.transform.rotation;
            place?.Invoke(root.transform);
            root.Enter();
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go._activeSelf = source._activeSelf;
            go.AddComponent(source.transform.GetType());
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            foreach (var c in source._components)
            {
                map[c] = c is Transform ? go.transform : go.Attach(c.GetType());
            }
            foreach (var child in source.transform._children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Copies what the engine serialises: public and [SerializeField] fields (every field of engine types).
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
            if (from is Behaviour b)
            {
                ((Behaviour)to)._enabled = b._enabled;
            }
        }

        private static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                t = t.GetArrayRank() == 1 ? t.GetElementType() : typeof(Array);
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                t = t.GetGenericArguments()[0];
            }
            // A field holding a plain class or struct of the game's own is not copied and stays at
            // its default on the clone, though the engine copies serialisable ones.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace == "UnityEngine";
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            if (value is Object o)
            {
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            if (value is Array a)
            {
                var array = (Array)a.Clone();
                for (var i = 0; i < array.Length; i++)
                {
                    array.SetValue(Remap(a.GetValue(i), map), i);
                }
                return array;
            }
            if (value is IList l)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in l)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            return value;
        }
    }
}
