/*
 * A named sound effect that plays through the AudioSource given to SetSource, so SetSource must be
 * called before Play or Stop. Clip and volume are copied onto the source, so later edits to them
 * don't reach it.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SFX
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume = 1f;

    private AudioSource _source;

    public void SetSource(AudioSource source, AudioMixerGroup mixerGroup)
    {
        _source = source;
        _source.clip = clip;
        _source.volume = volume;
        _source.outputAudioMixerGroup = mixerGroup;
    }

    public void Play()
    {
        _source.Play();
    }

    public void Stop()
    {
        _source.Stop();
    }
}
