// Stands in for the engine's Resources: prefabs are built from view files, art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            var key = typeof(T).Name + ":" + path;
            if (!_loaded.TryGetValue(key, out asset))
            {
                if (typeof(T) == typeof(GameObject))
                {
                    var file = Path.Combine(Engine.ContentRoot, "Resources", path + ".view");
                    asset = File.Exists(file) ? ViewLoader.Build(File.ReadAllText(file))[0] : null;
                }
                else if (typeof(T) == typeof(TextAsset))
                {
                    var file = Path.Combine(Engine.ContentRoot, "Resources", path + ".json");
                    asset = File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
                }
                else
                {
                    // Any path yields a new blank asset here, where the engine returns null when
                    // no asset exists at the path.
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                    asset.name = Path.GetFileName(path);
                }
                _loaded[key] = asset;
            }
            return (T)asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing; every loaded asset stays in the cache.
            return new AsyncOperation();
        }
    }

    public class AsyncOperation
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }
}
