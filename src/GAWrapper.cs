using UnityEngine;

// Game analytics: logs the events (no analytics service here).
public class GAWrapper
{
    public enum EventCategory { Slots, Cards }

    public void LogEvent(EventCategory category, string action, string label, int value)
    {
        Debug.Log("GA event: " + category + " / " + action + " / " + label + " / " + value);
    }
}
