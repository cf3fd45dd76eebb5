/*
 * Shows the match clock from the lockstep step count. It counts down to overtime and then to match
 * end, and it fires notifications, sounds and a flashing colour as time runs out. Start must find
 * Title, Text and a SimStepManager before Update runs.
 */
using DG.Tweening;
using Lockstep;
using LocalizedString;
using UnityEngine;
using UnityEngine.UI;

public class TimeCounter : MonoBehaviour {
    private static readonly int SECONDS_BEFORE_FLASHING_TEXT = 30;

    private UnityEngine.UI.Text title;
    private UnityEngine.UI.Text text;

    private SimStepManager simStepManager;
    
    private Color primaryTextColor;
    int lastSecondsUpdate = -1;
    /// <summary>
    /// Set once and never cleared, so the title change and the sudden-death notice happen only
    /// once, and the 60 s and 30 s warnings stop after that.
    /// </summary>
    private bool switchedToOvertime;

    private void Start()
    {
        title = transform.Find("Title").GetComponent<Text>();
        text = transform.Find("Text").GetComponent<Text>();
        primaryTextColor = text.color;

        simStepManager = FindObjectOfType<SimStepManager>();
    }

    private void Update()
    {
        // Elapsed time is simStep times the step time, converted to float and floored to whole
        // seconds.
        var secondsElapsed = Mathf.FloorToInt((simStepManager.simStep * simStepManager.GetStepTime()).ToFloat());
        // The early return lets each threshold below fire once per second value, not once per
        // frame.
        if (secondsElapsed == lastSecondsUpdate)
        {
            return;
        }

        lastSecondsUpdate = secondsElapsed;
        var secondsRemaining = 0;

        if (secondsElapsed <= MatchController.SECONDS_BEFORE_OVERTIME)
        {
            secondsRemaining = MatchController.SECONDS_BEFORE_OVERTIME - secondsElapsed;
        }
        else
        {
            secondsRemaining = MatchController.SECONDS_BEFORE_MATCH_OVER - secondsElapsed;
            if (!switchedToOvertime)
            {
                switchedToOvertime = true;
                title.text = "OVERTIME".T("MATCH_OVERTIME");

                var go = Instantiate(GSResources.Load("Prefabs/UI/Battle/SuddenDeathNotification"), GameObject.Find("Canvas").transform) as GameObject;
                Destroy(go, 5f);
            }
        }

        // Flashing text near the end.
        if (secondsRemaining <= SECONDS_BEFORE_FLASHING_TEXT)
        {
            // Even and odd seconds alternate between red and the saved colour, so the text blinks
            // once a second.
            if (secondsRemaining %2 == 0)
            {
                text.color = Color.red;
            }
            else
            {
                text.color = primaryTextColor;
            }
        }
        else
        {
            text.color = primaryTextColor;
        }

        // Show extra time notification.
        if (secondsRemaining == 60 && !switchedToOvertime)
        {
            // The 30-second prefab is reused here by rewriting its text to 60. The token notice
            // follows three seconds later.
            var go = Instantiate(GSResources.Load("Prefabs/UI/Battle/TimeLeft30SecondsNotification"), GameObject.Find("Canvas").transform) as GameObject;
            var secondText = go.transform.Find("30Text").GetComponent<Text>();
            secondText.text = "60";
            Destroy(go, 5f);
            DOVirtual.DelayedCall(3f, CreateTokenDisplay);
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.OneMinuteRemaining);
        }
        else if (secondsRemaining == 30 && !switchedToOvertime)
        {
            var go = Instantiate(GSResources.Load("Prefabs/UI/Battle/TimeLeft30SecondsNotification"), GameObject.Find("Canvas").transform) as GameObject;
            Destroy(go, 5f);
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.OneMinuteRemaining);
        }
        else if (secondsRemaining == 10)
        {
            // This has no overtime check, so it also plays 10 s before match end.
            AudioManager.Instance.PlaySound(AudioManager.SoundClip.OneMinuteRemaining);
        }

        // Show countdown from 10.
        if (secondsRemaining <= 10 && secondsRemaining > 0)
        {
            var go = Instantiate(GSResources.Load("Prefabs/UI/Battle/TimeLeft10SecondsNotification"), GameObject.Find("Canvas").transform) as GameObject;
            var countdownText = go.transform.Find("NumberText").GetComponent<Text>();
            countdownText.text = secondsRemaining.ToString();
            go.transform.SetAsFirstSibling();
            Destroy(go, 5f);
        }

        text.text = GetFormattedTime(secondsRemaining);
    }

    private void CreateTokenDisplay()
    {
        var go = Instantiate(GSResources.Load("Prefabs/UI/Battle/TokenProductionNotification"), GameObject.Find("Canvas").transform) as GameObject;
        Destroy(go, 5f);
    }

    private string GetFormattedTime(int secondsRemaining)
    {
        var minutes = secondsRemaining / 60;
        // 75 gives "1:15". A remaining of -5 gives "0:00", because the minutes come from integer
        // division and the seconds are clamped at zero.
        var seconds = Mathf.Max(secondsRemaining % 60, 0);

        return string.Format("{0}:{1:D2}", minutes, seconds);
    }
}
