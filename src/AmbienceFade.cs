/*
 * Cross-fades background ambience between two sources, ambienceOne and ambienceTwo.
 * currentAmbience is 0 before any clip, then 1 while ambienceOne is live or 2 while ambienceTwo is
 * live. It flips on each accepted clip, so the new clip fades in on one source while the previous
 * one fades out on the other. Fades are coroutine chains: each step changes the volume once per
 * frame and then starts the next step. A TRANSITION_OUT message fades out the live source and
 * forgets the current clip.
 */
using UnityEngine;
using System.Collections;
public class AmbienceFade : MonoBehaviour {
    int currentAmbience = 0;
    AudioClip currentClip;
	public GameObject ambienceOne;
    public GameObject ambienceTwo;
	// Use this for initialization
	void Start () {
        Messenger.AddListener(ListenerNames.TRANSITION_OUT, fadeOutOneTrack);     //stop one track when starting a level
	}
	
	public void changeAmbience(AudioClip newClip)
    {
        
        // Clips are matched by name, so a different asset with the same name is also skipped.
        // currentClip is null at first and after fadeOutOneTrack, which lets any clip through.
        if (currentClip != null && newClip.name == currentClip.name)
            return;
        currentClip = newClip;
        StopAllCoroutines();
        
        if (currentAmbience == 0)
        {
            currentAmbience = 1;
            ambienceOne.audio.clip = newClip;
            ambienceOne.audio.volume = 0f;
            ambienceOne.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, ambienceOne.audio));
        }
        else if (currentAmbience == 1)
        {
            currentAmbience = 2;
            StartCoroutine(fadeOut(1.0f, 1f,  ambienceOne.audio));
            ambienceTwo.audio.clip = newClip;
            ambienceTwo.audio.volume = 0f;
            ambienceTwo.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, ambienceTwo.audio));
        }
        else if (currentAmbience == 2)
        {
            currentAmbience = 1;
            StartCoroutine(fadeOut(1.0f, 1f, ambienceTwo.audio));
            ambienceOne.audio.clip = newClip;
            ambienceOne.audio.volume = 0f;
            ambienceOne.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, ambienceOne.audio));
        }
    }

    /// <summary>
    /// Each step subtracts one frame's deltaTime from currentTime and adds deltaTime * 0.7 /
    /// originalTime to the volume, clamped at 0.7. With originalTime 1 and 0.02 s frames, that is
    /// 0.014 a step, about 50 steps to reach 0.7.
    /// </summary>
    IEnumerator fadeIn(float originalTime, float currentTime, AudioSource audioSource)
    {
        currentTime -= Time.deltaTime;
        audioSource.volume = Mathf.Clamp(audioSource.volume + Time.deltaTime * .7f / originalTime, 0f, .7f);
        yield return new WaitForSeconds(Time.deltaTime);
        if (currentTime > 0f)
        {
            StartCoroutine(fadeIn(originalTime, currentTime, audioSource));
        }

    }

    /// <summary>
    /// Reads currentAmbience without changing it, so a value of 0 falls to ambienceTwo, and the
    /// next changeAmbience still alternates.
    /// </summary>
    void fadeOutOneTrack()      //called by message to stop one of the tracks because a level has been loaded
    {
        currentClip = null;
        if (currentAmbience == 1)
        {      //stop progress of one audio
            StartCoroutine(fadeOut(1.0f, 1f, ambienceOne.audio));
            
        }
        else
            StartCoroutine(fadeOut(1.0f, 1f, ambienceTwo.audio));
    }

    IEnumerator fadeOut(float originalTime, float currentTime, AudioSource audioSource)
    {
        currentTime -= Time.deltaTime;
        audioSource.volume = Mathf.Clamp(audioSource.volume - Time.deltaTime * .7f / originalTime, 0f, .7f);
        yield return new WaitForSeconds(Time.deltaTime);
        if (currentTime > 0f)
        {
            StartCoroutine(fadeOut(originalTime, currentTime, audioSource));
        }
        else
        {
            // The source stops only after the fade has run out; changeAmbience stops the pending
            // fades before it reuses the source.
            audioSource.Stop();
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, fadeOutOneTrack);     //stop one track when starting a level
    }

}
