using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using utils;

/// <summary>
/// Sends GET requests to the game server and hands each answer to an AHttp handler.
/// </summary>
public static class Net
{
    // Set by the start from its command line; they point at this machine by default.
    public static string BaseUrl = "http://127.0.0.1:8080/";
    public static string ChatHost = "127.0.0.1";
    public static int ChatPort = 8081;

    /// <summary>
    /// The whole query start, "?DeviceID=...". Empty until the player is known.
    /// </summary>
    public static string DeviceId = string.Empty;

    /// <summary>
    /// 0 signs in by device id, above 0 through the platform sign-in.
    /// </summary>
    public static int UsedServer;

    /// <summary>
    /// The component that runs the requests across frames.
    /// </summary>
    public static MonoBehaviour MonoObject;

    public static void Request(string path, Action<JSONNode> onComplete, string extra = "", Action onError = null)
    {
        var wrapper = new WWWrapper
        {
            Request = new WWW(BaseUrl + path + DeviceId + extra),
            Http = new AHttp<JSONNode> { OnComplete = onComplete, OnError = onError }
        };
        MonoObject.StartCoroutine(Wait(wrapper));
    }

    private static IEnumerator Wait(WWWrapper wrapper)
    {
        while (!wrapper.Request.isDone)
            yield return null;
        wrapper.Http.LoadComplete(wrapper.Request);
    }

    public static void OnError(string error)
    {
        Helper.LogWarning("Net error: " + error);
    }

    public static string Md5Sum(string text)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
