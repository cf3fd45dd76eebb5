/*
 * Turns a slider value into label text and an integer min/max pair, which are sent through
 * onValueChanged. A value of 0 means no limit; any other value is scaled by stepMultiplier as one
 * number or as a one-step range.
 */
using LocalizedString;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A concrete serializable subclass lets Unity serialize the two-int event and show it in the
/// inspector.
/// </summary>
[System.Serializable]
public class SliderRangeEvent : UnityEvent<int, int> {
}

public class SliderLabel : MonoBehaviour {
    public Text label;
    public bool isRange = false;
    public SliderRangeEvent onValueChanged;
    public int stepMultiplier = 1;

    public void OnValueChanged(float sliderValue)
    {
        // Without a label nothing happens, not even the event.
        if (label != null)
        {
            int min, max;
            if (sliderValue == 0)
            {
                label.text = "All".T("SEARCH_SLIDER_ALL");
                min = 0;
                max = 0;
            }
            else if (isRange)
            {
                // With stepMultiplier 10, value 3 gives min 20 and max 30, shown as "20-30"; the
                // casts truncate fractions.
                min = (int)((sliderValue - 1f) * stepMultiplier);
                max = (int)(sliderValue * stepMultiplier);
                label.text = string.Format("{0}-{1}", min, max);
            }
            else
            {
                min = (int)(sliderValue * stepMultiplier);
                max = min;
                label.text = string.Format("{0}", min);
            }

            if (onValueChanged != null)
            {
                onValueChanged.Invoke(min, max);
            }
        }
    }
}
