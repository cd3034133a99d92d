// Stand-in for the Google Analytics V4 plugin (GoogleAnalyticsV4): every hit is recorded in Hits and printed.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    // Hits in order, as "screen NAME" or "event CATEGORY/ACTION/LABEL/VALUE".
    public static readonly List<string> Hits = new List<string>();

    public void LogScreen(string title)
    {
        Record("screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    private static void Record(string hit)
    {
        Hits.Add(hit);
        Debug.Log("Analytics: " + hit);
    }
}
