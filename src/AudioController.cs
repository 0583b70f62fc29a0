/*
 * Holds the game's audio clips in one singleton and plays them through a single shared
 * AudioSource. PlayDelayed runs a coroutine on this object that waits the given seconds, scaled by
 * Time.timeScale, then plays the clip as a one-shot. Disabling or destroying this object cancels
 * any clip still waiting.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;

public class AudioController : MonoSingleton<AudioController>
{
    public AudioSource mainAudioSource;
    public AudioClip pew;
    public AudioClip bigPew;
    public AudioClip bigExplo;
    
    public AudioClip shield;
    public AudioClip shieldAbsorp;
    public AudioClip shieldDeflect;
    public AudioClip smallExplo;
    public AudioClip awesome;

    public AudioClip deathExplosion;
    public AudioClip youWin;
    public AudioClip goodJob;

    public AudioClip music1;
    public AudioClip music2;
    public AudioClip music3;
    public override void Init()
    {
        base.Init();

    }

    public void PlayOneShot(AudioClip clip)
    {
        // One-shots can overlap on the same source without cutting each other off.
        mainAudioSource.PlayOneShot(clip);
    }

    public void PlayDelayed(AudioClip clip, float delayDuration)
    {
        StartCoroutine(PlayDelayedCR(clip, delayDuration));
    }

    IEnumerator PlayDelayedCR(AudioClip clip, float delayDuration)
    {
        yield return new WaitForSeconds(delayDuration);
        PlayOneShot(clip);
    }

}
