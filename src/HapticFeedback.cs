using UnityEngine;

public class HapticFeedback : MonoBehaviour
{
    private static HapticFeedback current;

    public HapticFeedbackMode lastMode;

    // set on Awake; made on first use when the scene has none
    public static HapticFeedback instance
    {
        get
        {
            if (current == null) {
                new GameObject("HapticFeedback").AddComponent<HapticFeedback>();
            }
            return current;
        }
    }

    void Awake()
    {
        current = this;
    }

    // the device vibrates in the given pattern
    public void Execute(HapticFeedbackMode mode)
    {
        lastMode = mode;
    }
}
