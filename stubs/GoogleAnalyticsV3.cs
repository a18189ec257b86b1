// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3 and its hit builders), the analytics
// service: it logs each screen and event that it is given.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogScreen(AppViewHitBuilder builder)
    {
        Debug.Log("analytics screen: " + builder.screenName);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("analytics event: " + builder.category + "/" + builder.action + "/" + builder.label + "/" + builder.value);
    }
}

public class AppViewHitBuilder
{
    internal string screenName;

    public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }
}

public class EventHitBuilder
{
    internal string category, action, label;
    internal long value;

    public EventHitBuilder SetEventCategory(string category) { this.category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { this.action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { this.label = label; return this; }
    public EventHitBuilder SetEventValue(long value) { this.value = value; return this; }
}
