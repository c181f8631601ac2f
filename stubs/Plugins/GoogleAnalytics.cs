// Stands in for the analytics plug-in: every hit becomes one line on the console.
using System;

public static class GoogleAnalytics
{
    private static string _trackingId;

    public static GoogleAnalyticsClient Client { get; } = new GoogleAnalyticsClient();

    public static void SetTrackingId(string trackingId)
    {
        _trackingId = trackingId;
    }

    internal static void Log(string hit)
    {
        Console.WriteLine("[analytics " + _trackingId + "] " + hit);
    }
}

public class GoogleAnalyticsClient
{
    public void SendScreenHit(string screenName)
    {
        GoogleAnalytics.Log("screen " + screenName);
    }

    public void SendEventHit(string category, string action, string label, int value)
    {
        GoogleAnalytics.Log("event " + category + "/" + action + "/" + label + " " + value);
    }

    public void SendTransactionHit(string transactionId, string affiliation, string currencyCode, float revenue, float tax, float shipping)
    {
        // Affiliation, tax and shipping go unlogged, though a Google Analytics transaction hit
        // carries them.
        GoogleAnalytics.Log("transaction " + transactionId + " " + revenue + " " + currencyCode);
    }
}
