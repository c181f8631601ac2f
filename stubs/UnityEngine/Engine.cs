// Stands in for the engine's player loop: the host registers its scenes and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Scene names in build order: Application.loadedLevel is the index of the loaded one.
        public static List<string> Scenes = new List<string>();
        // Builds the named scene's root objects (for example with ViewLoader.Load).
        public static Action<string> SceneBuilder;
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Object> Doomed = new List<Object>();
        internal static string PendingScene;
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static double _fixedTime;
        private static string _contentRoot;

        // The folder holding Resources/; by default the nearest one up from the working or program folder.
        public static string ContentRoot
        {
            get { return _contentRoot ?? (_contentRoot = FindContentRoot(Directory.GetCurrentDirectory()) ?? FindContentRoot(AppContext.BaseDirectory)); }
            set { _contentRoot = value; }
        }

        public static GameObject[] Roots
        {
            get { return Objects.Where(o => o && o.transform._parent is null).ToArray(); }
        }

        // Unloads every root not kept by DontDestroyOnLoad and builds the named scene now.
        public static void LoadScene(string name)
        {
            PendingScene = null;
            foreach (var root in Roots)
            {
                if (!root._keep)
                {
                    root.DestroyNow();
                }
            }
            Objects.RemoveAll(o => !o);
            Application.loadedLevel = Scenes.IndexOf(name);
            Time._levelStart = Time._time;
            SceneBuilder(name);
        }

        // One frame: Start, FixedUpdate steps, Update, coroutine steps, then the deferred destroys and scene load.
        public static void Frame()
        {
            var live = Live();
            foreach (var b in live)
            {
                if (b._live && !b._started)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
            for (_fixedTime += Time.deltaTime; _fixedTime >= Time.fixedDeltaTime; _fixedTime -= Time.fixedDeltaTime)
            {
                Time._inFixedUpdate = true;
                foreach (var b in Live())
                {
                    if (b._live && b._started)
                    {
                        Send(b, "FixedUpdate");
                    }
                }
                Time._inFixedUpdate = false;
            }
            foreach (var b in live)
            {
                if (b._live && b._started)
                {
                    Send(b, "Update");
                }
            }
            foreach (var m in Object.FindObjectsOfType<MonoBehaviour>())
            {
                m._routines.ToList().ForEach(r => { if (m._routines.Contains(r)) m.Step(r); });
            }
            while (Doomed.Count > 0)
            {
                var doomed = Doomed.ToArray();
                Doomed.Clear();
                foreach (var o in doomed)
                {
                    Object.DestroyImmediate(o);
                }
            }
            Objects.RemoveAll(o => !o);
            if (PendingScene != null)
            {
                LoadScene(PendingScene);
            }
            Time._time += Time.deltaTime;
        }

        private static List<Behaviour> Live()
        {
            return Objects.SelectMany(o => o._components).OfType<Behaviour>().Where(b => b._live).ToList();
        }

        // Calls a message method found by name (private ones too); its exceptions go to the log.
        internal static void Send(Behaviour target, string message)
        {
            var type = target.GetType();
            MethodInfo method;
            if (!_messages.TryGetValue((type, message), out method))
            {
                for (var t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        private static string FindContentRoot(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (Directory.Exists(Path.Combine(dir, "Resources")))
                {
                    return dir;
                }
            }
            return null;
        }
    }
}
