using UnityEngine;

/// <summary>
/// Match recording. The device setting deviceSupportsRecording says whether this device can
/// record; the machines this runs on cannot unless it is set.
/// </summary>
public class RecordingController : MonoBehaviour
{
    public static bool deviceSupportsRecording = false;

    public bool isRecording;

    public bool IsRecordingSupported()
    {
        return deviceSupportsRecording;
    }

    public void StartRecording()
    {
        if (IsRecordingSupported())
        {
            isRecording = true;
        }
    }
}
