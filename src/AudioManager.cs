/*
 * Plays sounds through one AudioSource made in Awake. Named clips are created once and cached by
 * enum value, and SoundEvent objects play themselves on the same source. Each call swaps the
 * source's clip, so a new sound replaces the one playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public enum SoundClip
    {
        CrateDrop,
        OneMinuteRemaining,
        GenericClickForSpawn,
        GettingCardFanfares,
        SlotsPayoff,
        WheelOfFortuneSlotMachine1,
        WheelOfFortuneSlotMachine2,
        WheelOfFortuneSlotMachine3,
        WheelOfFortuneSlotMachine4
    }

    private static AudioManager instance;

    public float volume = 1f;

    private AudioSource source;
    private Dictionary<SoundClip, AudioClip> clips = new Dictionary<SoundClip, AudioClip>();

    // made on first use when the scene has none
    public static AudioManager Instance
    {
        get
        {
            if (instance == null) {
                // Adding the component runs Awake at once, which sets instance, so the getter
                // returns the new object.
                new GameObject("AudioManager").AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        // The last AudioManager to wake replaces the static reference.
        instance = this;
        source = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySound(SoundClip clip)
    {
        AudioClip audioClip;
        if (!clips.TryGetValue(clip, out audioClip)) {
            // no sound data ships with the scripts: each clip is a blank one named after it
            audioClip = AudioClip.Create(clip.ToString(), 1, 1, 44100, false);
            clips[clip] = audioClip;
        }
        source.clip = audioClip;
        source.volume = volume;
        source.Play();
    }

    public void PlaySound(SoundEvent soundEvent)
    {
        soundEvent.Play(source);
    }
}
