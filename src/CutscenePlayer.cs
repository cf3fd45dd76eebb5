/*
 * Plays a cutscene built from this object's child images: on enable they fade in together, then
 * after a short pause the panel pans and zooms to the first entry of positionZoom and waits.
 * Update drives a small state machine. OnClick, wired to a sibling "Background" button, moves from
 * Idle either to the next pan and zoom step or, once every child has been reached, to the outro
 * that deactivates the parent. Disabling saves the player state, detaches the button listeners,
 * raises onCutsceneEnded and turns safe particles back on. positionZoom needs at least as many
 * entries as there are children.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CutscenePlayer : MonoBehaviour
{

    public float introTime = 1f;
    public float transitionDelay = 0.5f;
    public float transitionTime = 0.5f;
    /// <summary>
    /// Entry i drives transition i+1: x and y give the anchored-position target (x shifted by
    /// offset), and z gives the uniform scale.
    /// </summary>
    public Vector3[] positionZoom;

    /// <summary>
    /// Filled in Awake from direct children in hierarchy order; its length caps how many
    /// transitions OnClick will start.
    /// </summary>
    GameObject[] scenes;
    public event System.Action onCutsceneEnded;

    /// <summary>
    /// Number of transitions started so far; it is incremented before use, so the positionZoom
    /// index is activeScene - 1.
    /// </summary>
    int activeScene;
    AnimationState state;
    /// <summary>
    /// Seconds spent in the current state; reset to zero at each state change so every phase
    /// interpolates from zero.
    /// </summary>
    float time;
    /// <summary>
    /// Captured once per transition in TransitionSetup, so interpolation runs from wherever the
    /// previous step left the panel.
    /// </summary>
    float startZoom, endZoom;
    Vector2 startPosition, endPosition;
    /// <summary>
    /// Half of the amount by which the panel is wider than 640, added to each target x; for
    /// example, width 800 gives offset 80.
    /// </summary>
    float offset;

    private enum AnimationState
    {
        Idle,
        Intro,
        TransitionDelay,
        TransitionSetup,
        Transition,
        Outro
    }

    void Awake()
    {
        scenes = new GameObject[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            scenes[i] = transform.GetChild(i).gameObject;
        }
    }

    private void OnEnable()
    {
        activeScene = 0;
        time = 0f;
        state = AnimationState.Intro;
        for (int i = 0; i < scenes.Length; i++)
        {
            scenes[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        offset = (gameObject.GetComponent<RectTransform>().rect.width - 640f) / 2;

        Button clickButton = transform.parent.Find("Background").GetComponent<Button>();
        // A listener is added on every enable, and OnDisable clears all of the button's listeners,
        // so repeated enables do not stack click handlers.
        clickButton.onClick.AddListener(() => OnClick());

        // Particles stay off for the length of the cutscene and are switched back on in OnDisable.
        Singleton<GameContext>.Instance.Player.safeController.SwitchAllSafeParticles(false);
    }

    private void OnDisable()
    {
        Singleton<GameContext>.Instance.Player.SaveState();

        Button clickButton = transform.parent.Find("Background").GetComponent<Button>();
        clickButton.onClick.RemoveAllListeners();

        if (onCutsceneEnded != null)
            onCutsceneEnded();

        Singleton<GameContext>.Instance.Player.safeController.SwitchAllSafeParticles(true);
    }

    void Update()
    {
        switch (state)
        {
            case AnimationState.Intro:
                time += Time.deltaTime;
                for (int i = 0; i < scenes.Length; i++)
                {
                    // Alpha is time / introTime, capped at 1; with introTime 1 and time 0.25 every
                    // image is at alpha 0.25.
                    scenes[i].GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Min(1f / introTime * time, 1));
                }
                if (time >= introTime)
                {
                    state = AnimationState.TransitionDelay;
                    for (int i = 0; i < scenes.Length; i++)
                    {
                        // Forces exactly full opacity, whatever step the last frame ended on.
                        scenes[i].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    }
                    time = 0f;
                }
                break;

            case AnimationState.TransitionDelay:
                time += Time.deltaTime;
                // Strict comparison, so the pause lasts slightly longer than transitionDelay
                // before the next transition is set up.
                if (time > transitionDelay)
                {
                    state = AnimationState.TransitionSetup;
                    time = 0f;
                }
                break;

            case AnimationState.TransitionSetup:
                activeScene++;
                startZoom = gameObject.transform.localScale.x;
                endZoom = positionZoom[activeScene - 1].z;
                startPosition = gameObject.GetComponent<RectTransform>().anchoredPosition;
                endPosition = new Vector2(positionZoom[activeScene - 1].x + offset, positionZoom[activeScene - 1].y);
                state = AnimationState.Transition;
                time = 0f;
                // Falls straight into Transition so the first frame of movement happens in the
                // same Update rather than one frame later.
                goto case AnimationState.Transition;

            case AnimationState.Transition:
                time += Time.deltaTime;

                // Linear blend with fraction time / transitionTime capped at 1; start 1, end 2,
                // transitionTime 0.5 and time 0.25 give fraction 0.5 and scale 1.5.
                float scale = startZoom + ((endZoom - startZoom) * Mathf.Min(1f / transitionTime * time, 1));
                gameObject.transform.localScale = new Vector3(scale, scale, 1);

                Vector2 position = startPosition + ((endPosition - startPosition) * Mathf.Min(1f / transitionTime * time, 1));
                gameObject.GetComponent<RectTransform>().anchoredPosition = position;

                if (time >= transitionTime)
                {
                    // Snaps to the exact targets so that frame-time overshoot leaves no drift
                    // between steps.
                    gameObject.transform.localScale = new Vector3(endZoom, endZoom, 1);
                    gameObject.GetComponent<RectTransform>().anchoredPosition = endPosition;
                    // Idle has no case in the switch, so nothing moves until OnClick changes the
                    // state.
                    state = AnimationState.Idle;
                }
                break;

            case AnimationState.Outro:
                // Deactivating the parent also deactivates this object, which triggers OnDisable
                // and the end-of-cutscene callback.
                gameObject.transform.parent.gameObject.SetActive(false);
                break;
        }
    }

    public void OnClick()
    {
        // Clicks during the fade, the pause or a transition are ignored.
        if (state == AnimationState.Idle)
        {
            // activeScene equals scenes.Length once the final target has been reached, so the next
            // click ends the cutscene.
            if (activeScene >= scenes.Length)
            {
                state = AnimationState.Outro;
            }
            else
            {
                state = AnimationState.TransitionSetup;
            }
        }
    }
}
