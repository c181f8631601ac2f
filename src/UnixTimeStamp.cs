using System;

/// <summary>
/// Server time in Unix seconds and the texts that show times and time spans.
/// </summary>
public static class UnixTimeStamp
{
    // Server time minus local time, in seconds.
    private static long _delta;

    private static long Now
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    public static uint TimeStamp
    {
        get { return (uint)(Now + _delta); }
    }

    public static void SetServerDelta(long serverTime)
    {
        _delta = serverTime - Now;
    }

    /// <summary>
    /// The local clock time of a Unix time, as "12:05".
    /// </summary>
    public static string GetDottedTime(long time)
    {
        return DateTimeOffset.FromUnixTimeSeconds(time).ToLocalTime().ToString("HH:mm");
    }

    /// <summary>
    /// The time left until a Unix time, as "01:02:03".
    /// </summary>
    public static string GetDottedTimeSpan(int timer)
    {
        var left = TimeSpan.FromSeconds(Math.Max(0L, timer - (long)TimeStamp));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    /// <summary>
    /// A duration in seconds as its two largest units, such as "1d 2h" or "5m 3s".
    /// </summary>
    public static string GetReadable(int seconds)
    {
        var span = TimeSpan.FromSeconds(Math.Max(0, seconds));
        int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
        string[] units = { "d", "h", "m", "s" };
        var first = 0;
        while (first < 3 && values[first] == 0)
            first++;
        var text = values[first] + units[first];
        if (first < 3 && values[first + 1] > 0)
            text += " " + values[first + 1] + units[first + 1];
        return text;
    }

    /// <summary>
    /// The time left until a Unix time, as GetReadable shows it.
    /// </summary>
    public static string GetReadableTimeSpan(int timer)
    {
        return GetReadable((int)(timer - (long)TimeStamp));
    }
}
