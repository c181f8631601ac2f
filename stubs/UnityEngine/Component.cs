// Stands in for the engine's Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            // A destroyed component still returns its object here, where Unity throws a
            // MissingReferenceException.
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal override void DestroyNow()
        {
            if (this is Behaviour b)
            {
                b.Sleep();
                if (b._awake)
                {
                    Engine.Send(b, "OnDestroy");
                }
            }
            _gameObject._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awake;
        internal bool _live;
        internal bool _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (!value)
                {
                    Sleep();
                }
                else
                {
                    Wake();
                }
            }
        }

        // Awake once, then OnEnable, as the component becomes active in the scene.
        internal void Wake()
        {
            if (!_gameObject._inScene || !_gameObject.activeInHierarchy)
            {
                return;
            }
            if (!_awake)
            {
                _awake = true;
                Engine.Send(this, "Awake");
            }
            if (_enabled && !_live && !_destroyed && _gameObject.activeInHierarchy)
            {
                _live = true;
                Engine.Send(this, "OnEnable");
            }
        }

        internal void Sleep()
        {
            if (_live)
            {
                _live = false;
                Engine.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<IEnumerator> _routines = new List<IEnumerator>();

        // Runs to the first yield now, then one step a frame whatever it yields; stops when the object goes inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object; this adds it regardless.
            _routines.Add(routine);
            Step(routine);
            // Unity's handle can be yielded to wait for the routine; this empty one ties to
            // nothing.
            return new Coroutine();
        }

        internal void Step(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            _routines.Remove(routine);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public sealed class Coroutine
    {
    }
}
