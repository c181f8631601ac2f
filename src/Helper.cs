using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using utils;
using Object = UnityEngine.Object;

public static class Helper
{
    // One generator for both sides of a synchronised battle: the same seed gives the same draws.
    private static System.Random _rand = new System.Random();

    /// <summary>
    /// Finds an active descendant (or the object itself) with this name that has component T.
    /// Inactive objects are not seen, so callers activate a panel before looking into it.
    /// </summary>
    public static T GetChild<T>(this GameObject go, string name) where T : Component
    {
        return go.GetComponentsInChildren<T>().FirstOrDefault(c => c.name == name);
    }

    public static T GetChild<T>(this Transform tr, string name) where T : Component
    {
        return tr.gameObject.GetChild<T>(name);
    }

    /// <summary>
    /// Copies a sample under the parent, or beside the sample when the parent is null, with the
    /// sample's local position, rotation and scale. A null sample gives null.
    /// </summary>
    public static GameObject Clone(this GameObject sample, Transform parent = null)
    {
        if (sample == null)
            return null;
        var go = Object.Instantiate(sample);
        var tr = go.transform;
        tr.SetParent(parent == null ? sample.transform.parent : parent, false);
        tr.localPosition = sample.transform.localPosition;
        tr.localRotation = sample.transform.localRotation;
        tr.localScale = sample.transform.localScale;
        return go;
    }

    public static T Clone<T>(this GameObject sample, Transform parent = null) where T : Component
    {
        var go = sample.Clone(parent);
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>
    /// Stretches the scroll content (the item's parent) so that it reaches the far edge of its
    /// last item: to the right when horizontal, downwards otherwise.
    /// </summary>
    public static void ResizeScrollerContext(this GameObject lastItem, bool horizontal)
    {
        if (lastItem == null)
            return;
        var item = lastItem.GetComponent<RectTransform>();
        var content = lastItem.transform.parent.GetComponent<RectTransform>();
        var size = content.sizeDelta;
        if (horizontal)
            size.x = item.localPosition.x + item.rect.x + item.rect.width;
        else
            size.y = -(item.localPosition.y + item.rect.y);
        content.sizeDelta = size;
    }

    public static void DoBaseRequest(string url, Action onOk = null, Action onError = null)
    {
        Net.Request(url, answer =>
        {
            if (onOk != null)
                onOk();
        }, string.Empty, onError);
    }

    public static void DoComplexRequest(string url, Action<JSONNode> onComplete)
    {
        Net.Request(url, onComplete);
    }

    /// <summary>
    /// The first whole number in the text ("btn_tab2" gives 2), or 0 when there is none.
    /// </summary>
    public static int Parse(string s)
    {
        var m = Regex.Match(s, @"-?\d+");
        return m.Success ? int.Parse(m.Value) : 0;
    }

    public static string Signed(int value)
    {
        return value > 0 ? "+" + value : value.ToString();
    }

    public static bool IsEqual(float a, float b, float eps = 0.0001f)
    {
        return Math.Abs(a - b) < eps;
    }

    public static void Log(string msg)
    {
        MonoBehaviour.print(msg);
    }

    public static void LogWarning(string msg)
    {
        MonoBehaviour.print("Warning: " + msg);
    }

    public static void SetRandimize(int seed)
    {
        _rand = new System.Random(seed);
    }

    // Like Random.Range for ints: max is excluded.
    public static int SyncRand(int min, int max)
    {
        return _rand.Next(min, max);
    }

    public static float SyncRand(float min, float max)
    {
        return min + (float)_rand.NextDouble() * (max - min);
    }

    public static string Vec3ToJson(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "[{0},{1},{2}]", v.x, v.y, v.z);
    }
}
