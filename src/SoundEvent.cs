/*
 * Asset that plays one randomly picked clip from its list, at its set volume, on the given
 * AudioSource.
 */
using UnityEngine;

public class SoundEvent : ScriptableObject
{
    public AudioClip[] clips = new AudioClip[0];
    public float volume = 1f;

    public void Play(AudioSource source)
    {
        // With no clips, the source keeps and replays whatever clip it already had.
        if (clips.Length > 0) {
            source.clip = clips[Random.Range(0, clips.Length)];
        }
        source.volume = volume;
        source.Play();
    }
}
