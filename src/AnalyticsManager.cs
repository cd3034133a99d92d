using UnityEngine;

/// <summary>
/// Game analytics: every call is handed to the Google Analytics tracker gaV4, which records it.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public GoogleAnalyticsV4 gaV4;

    public void LogEvent(AnalyticsEventCategory category, string action, string label, long value)
    {
        gaV4.LogEvent(category.ToString(), action, label, value);
    }

    /// <summary>
    /// A timing is logged as an event of its category named after it, with the seconds as value.
    /// </summary>
    public void LogTimingEvent(string category, long interval, string name, string label = "")
    {
        gaV4.LogEvent(category, name, label, interval);
    }

    public void TouristCome()
    {
        LogShip("TouristCome");
    }

    public void TouristAccept()
    {
        LogShip("TouristAccept");
    }

    public void TouristCancel()
    {
        LogShip("TouristCancel");
    }

    public void ResortCome()
    {
        LogShip("ResortCome");
    }

    public void ResortAccept()
    {
        LogShip("ResortAccept");
    }

    public void ResortCancel()
    {
        LogShip("ResortCancel");
    }

    public void AnimalCome()
    {
        LogShip("AnimalCome");
    }

    public void AnimalAccept()
    {
        LogShip("AnimalAccept");
    }

    public void AnimalCancel()
    {
        LogShip("AnimalCancel");
    }

    public void CargoCome()
    {
        LogShip("CargoCome");
    }

    private void LogShip(string action)
    {
        LogEvent(AnalyticsEventCategory.Event, action, string.Empty, 0);
    }
}
