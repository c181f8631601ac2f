// Stands in for the engine's GameObject: a named node of the hierarchy holding components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _keep;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // Objects built off the scene (prefabs, copies in the making) get no messages until they enter it.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            SetTransform(new Transform());
            if (inScene)
            {
                _inScene = true;
                Engine.Objects.Add(this);
            }
        }

        public Transform transform
        {
            // Unity throws a MissingReferenceException when a destroyed object is used, but here
            // transform, SetActive, AddComponent and GetComponent still answer after DestroyNow.
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
            {
                Propagate(!was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) is null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(_transform))
                {
                    SetTransform((Transform)Activator.CreateInstance(componentType, true));
                }
                return _transform;
            }
            var c = Attach(componentType);
            (c as Behaviour)?.Wake();
            return c;
        }

        internal Component Attach(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            // As the engine's serializer does, a public array field left null starts empty.
            foreach (var f in componentType.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType.IsArray && f.GetValue(c) == null)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        // Puts a new transform (a RectTransform, say) in place of the current one, keeping its place and values.
        internal void SetTransform(Transform t)
        {
            var old = _transform;
            t._gameObject = this;
            _transform = t;
            if (old is null)
            {
                _components.Insert(0, t);
                return;
            }
            t.CopyFrom(old);
            t._parent = old._parent;
            t._children = old._children;
            t._children.ForEach(c => c._parent = t);
            if (!(t._parent is null))
            {
                t._parent._children[t._parent._children.IndexOf(old)] = t;
            }
            _components[_components.IndexOf(old)] = t;
            old._destroyed = true;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(_components.OfType<T>());
                foreach (var t in _transform._children)
                {
                    t.gameObject.Collect(found, includeInactive);
                }
            }
        }

        // Registers a hierarchy built off the scene and wakes what is active in it.
        internal void Enter()
        {
            Register();
            if (activeInHierarchy)
            {
                Propagate(true);
            }
        }

        private void Register()
        {
            _inScene = true;
            Engine.Objects.Add(this);
            _transform._children.ForEach(t => t.gameObject.Register());
        }

        // Sends Awake/OnEnable (on) or OnDisable (off) through a subtree whose activeInHierarchy changed.
        internal void Propagate(bool on)
        {
            if (!_inScene)
            {
                return;
            }
            var children = _transform._children.ToArray();
            foreach (var b in _components.OfType<Behaviour>().ToArray())
            {
                if (on)
                {
                    b.Wake();
                }
                else
                {
                    b.Sleep();
                    (b as MonoBehaviour)?._routines.Clear();
                }
            }
            foreach (var t in children)
            {
                if (t.gameObject._activeSelf)
                {
                    t.gameObject.Propagate(on);
                }
            }
        }

        internal override void DestroyNow()
        {
            if (activeInHierarchy)
            {
                Propagate(false);
            }
            var parent = _transform._parent;
            if (!(parent is null))
            {
                parent._children.Remove(_transform);
            }
            Bury();
        }

        private void Bury()
        {
            foreach (var c in _components.ToArray())
            {
                if (c is Behaviour b && b._awake)
                {
                    Engine.Send(b, "OnDestroy");
                }
                c._destroyed = true;
            }
            _destroyed = true;
            foreach (var t in _transform._children.ToArray())
            {
                t.gameObject.Bury();
            }
        }
    }
}
