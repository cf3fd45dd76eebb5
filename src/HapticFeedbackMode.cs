/// <summary>
/// Vibration patterns that HapticFeedback.Execute takes and stores as lastMode.
/// </summary>
public enum HapticFeedbackMode
{
    STRONG_BUMP,
    THREE_WEAK_BUMPS
}
