/*
 * Caches sprites and audio clips loaded from Unity Resources, keyed by path, so each is loaded
 * only once until its cache is cleared. Prefabs and screens are loaded on each call from the "3D/"
 * and "Screens/" folders.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Загрузка ресурсов
/// </summary>
static class ResourcesStorage
{
    private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, AudioClip> Sounds = new Dictionary<string, AudioClip>();

    public static Sprite GetSprite(string name)
    {
        if (!Sprites.ContainsKey(name))
        {
            var sprit = Resources.Load<Sprite>(name);
            // The result is stored even when Resources.Load returns null, so a missing asset is
            // not looked up again until ClearSprites.
            Sprites.Add(name, sprit);
        }

        return Sprites[name];
    }

    public static AudioClip GetSound(string name)
    {
        if (!Sounds.ContainsKey(name))
        {
            var clip = Resources.Load<AudioClip>(name);
            Sounds.Add(name, clip);
        }

        return Sounds[name];
    }

    public static void ClearSounds()
    {
        // Later GetSound calls load the clips again from Resources.
        Sounds.Clear();
    }

    public static void ClearSprites()
    {
        Sprites.Clear();
    }

    public static GameObject GetPrefab(string name)
    {
        return Resources.Load<GameObject>("3D/" + name);
    }

    public static GameObject GetScreen(string name)
    {
        return Resources.Load<GameObject>("Screens/" + name);
    }
}
