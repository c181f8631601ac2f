// Stands in for the engine's scene and prefab loading: builds objects from view text.
// One object a line, two spaces of indent per level: name [Component ...] [field=value ...] [-]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class ViewLoader
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        // Builds the top-level objects of the text into the scene (Awake and OnEnable follow) and returns them.
        public static GameObject[] Load(string text)
        {
            var roots = Build(text);
            foreach (var root in roots)
            {
                root.Enter();
            }
            return roots;
        }

        public static GameObject[] LoadFile(string path)
        {
            return Load(File.ReadAllText(path));
        }

        // Builds off the scene, as a prefab. An @path is relative to the first top-level object,
        // or starts with the name of a top-level object.
        internal static GameObject[] Build(string text)
        {
            var roots = new List<GameObject>();
            var paths = new Dictionary<string, GameObject>();
            var stack = new List<string>();
            var fields = new List<(GameObject go, string token, int line)>();
            var lines = text.Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i].TrimEnd('\r');
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var depth = (line.Length - line.TrimStart(' ').Length) / 2;
                var tokens = Tokens(line.Trim());
                var go = new GameObject(tokens[0].Trim('"'), false);
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0)
                {
                    roots.Add(go);
                }
                else
                {
                    go.transform.SetParent(paths[stack[depth - 1]].transform, false);
                }
                var path = depth == 0 ? go.name : stack[depth - 1] + "/" + go.name;
                stack.Add(path);
                paths.TryAdd(path, go);
                foreach (var token in tokens.Skip(1))
                {
                    if (token == "-")
                    {
                        go._activeSelf = false;
                    }
                    else if (token.Contains('='))
                    {
                        fields.Add((go, token, i + 1));
                    }
                    else
                    {
                        go.AddComponent(ComponentType(token, i + 1));
                    }
                }
            }
            Func<string, GameObject> find = p =>
            {
                GameObject found;
                var first = roots[0].name + (p.Length == 0 ? "" : "/" + p);
                return paths.TryGetValue(first, out found) || paths.TryGetValue(p, out found) ? found : null;
            };
            foreach (var (go, token, line) in fields)
            {
                Set(go, token, find, line);
            }
            return roots.ToArray();
        }

        private static List<string> Tokens(string line)
        {
            var tokens = new List<string>();
            var quoted = false;
            var start = 0;
            for (var i = 0; i <= line.Length; i++)
            {
                if (i == line.Length || line[i] == ' ' && !quoted)
                {
                    if (i > start)
                    {
                        tokens.Add(line.Substring(start, i - start));
                    }
                    start = i + 1;
                }
                else if (line[i] == '"')
                {
                    quoted = !quoted;
                }
            }
            return tokens;
        }

        // "field=value" sets it on the first component that has it, "Comp.field=value" on that component.
        private static void Set(GameObject go, string token, Func<string, GameObject> find, int line)
        {
            var eq = token.IndexOf('=');
            var key = token.Substring(0, eq);
            var dot = key.IndexOf('.');
            var comp = dot < 0 ? null : key.Substring(0, dot);
            var name = key.Substring(dot + 1);
            foreach (var c in go._components.ToArray())
            {
                if (comp != null && c.GetType().Name != comp)
                {
                    continue;
                }
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    // Private fields are set too, with or without SerializeField, while the
                    // engine's loading fills only public and serialized fields.
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var field = t.GetField(name, flags);
                    var property = t.GetProperty(name, flags);
                    if (field != null)
                    {
                        field.SetValue(c, Value(token.Substring(eq + 1), field.FieldType, find, line));
                        return;
                    }
                    // A property is set through its setter, so its code runs; the engine's loading
                    // writes serialized fields and calls no setter.
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(c, Value(token.Substring(eq + 1), property.PropertyType, find, line));
                        return;
                    }
                }
            }
            throw new FormatException("view line " + line + ": no field " + key + " on " + go.name);
        }

        private static object Value(string raw, Type type, Func<string, GameObject> find, int line)
        {
            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = raw.Split(',').Select(s => Value(s, element, find, line)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (raw.StartsWith("@"))
            {
                var go = find(raw.Substring(1));
                if (go is null)
                {
                    throw new FormatException("view line " + line + ": no object " + raw);
                }
                // A component reference takes the object's first component of that type, where a
                // saved engine reference names one exact component.
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (type == typeof(Vector3))
            {
                // "x,y,z", for a position set in the inspector.
                var xyz = raw.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            if (typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                // Art by name: a blank placeholder, as Resources.Load gives.
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = raw.Trim('"');
                return art;
            }
            if (raw.StartsWith("\""))
            {
                return raw.Trim('"');
            }
            return type.IsEnum ? Enum.Parse(type, raw) : Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        // A component type by its simple name, from the engine stand-in and the assemblies built on it.
        private static Type ComponentType(string name, int line)
        {
            Type type;
            if (!_types.TryGetValue(name, out type))
            {
                foreach (var r in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
                {
                    Assembly.Load(r);
                }
                var engine = typeof(Component).Assembly;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                    {
                        foreach (var t in a.GetTypes())
                        {
                            if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                            {
                                _types.TryAdd(t.Name, t);
                            }
                        }
                    }
                }
                if (!_types.TryGetValue(name, out type))
                {
                    throw new FormatException("view line " + line + ": no component " + name);
                }
            }
            return type;
        }
    }
}
