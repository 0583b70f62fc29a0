using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ResourceEffect : MonoBehaviour
{
	public Animation bounceAnimation;
    public AnimationClip[] clips;
    public string audioClipName;
    public float clipSpeed = 2f;

    // Use this for initialization
    void Awake()
    {
        // NGUITools.RandomRange includes the max, so this picks clip 0 or 1. At least two clips
        // are needed.
        bounceAnimation.clip = clips[NGUITools.RandomRange(0, 1)];
        bounceAnimation[bounceAnimation.clip.name].speed = clipSpeed;
        bounceAnimation.Play(bounceAnimation.clip.name);
    }
    
    IEnumerator Start()
    {
        // The sound plays when the bounce ends. At clipSpeed 2 the clip runs twice as fast as its
        // length, so the wait is half of it.
        yield return new WaitForSeconds(bounceAnimation.clip.length / clipSpeed);
        MasterAudio.PlaySound(audioClipName);
        
    }
}
