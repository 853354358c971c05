/*
 * Cross-fades music between trackOne and trackTwo. currentTrack is 0 until the first clip, then
 * alternates between 1 and 2, so each new clip fades in on one source while the other fades out
 * and is finally stopped. A clip whose name matches the current one is ignored. No message
 * listener is registered, so tracks change only through changeTrack.
 */
using UnityEngine;
using System.Collections;

public class MusicFade : MonoBehaviour {
    int currentTrack = 0;
    AudioClip currentClip;
	public GameObject trackOne;
    public GameObject trackTwo;
	
	public void changeTrack(AudioClip newClip)
    {
        // currentClip is null only before the first accepted clip, so the first call always
        // passes.
        if (currentClip != null && newClip.name == currentClip.name)
            return;
        currentClip = newClip;
        // A fade-out cut short here is always on the source that the branch below restarts at
        // volume 0.
        StopAllCoroutines();

        if (currentTrack == 0)
        {
            currentTrack = 1;
            trackOne.audio.clip = newClip;
            trackOne.audio.volume = 0f;
            trackOne.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, trackOne.audio));

        }
        else if (currentTrack == 1)
        {
            currentTrack = 2;
            StartCoroutine(fadeOut(1.0f, 1f, trackOne.audio));
            trackTwo.audio.clip = newClip;
            trackTwo.audio.volume = 0f;
            trackTwo.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, trackTwo.audio));

        }
        else if (currentTrack == 2)
        {
            currentTrack = 1;
            StartCoroutine(fadeOut(1.0f, 1f, trackTwo.audio));
            trackOne.audio.clip = newClip;
            trackOne.audio.volume = 0f;
            trackOne.audio.Play();
            StartCoroutine(fadeIn(1f, 1f, trackOne.audio));

        }
    }
    
    /// <summary>
    /// Raises the volume by deltaTime * 0.7 / originalTime per step, up to 0.7, while currentTime
    /// counts down by the same deltaTime. Each step waits about a frame and starts the next one as
    /// a new coroutine, which StopAllCoroutines still cancels.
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
    /// Calls Stop only at the end; changeTrack stops the pending fades before it reuses the source.
    /// </summary>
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
            audioSource.Stop();
        }
    }

    void OnDestroy()
    {
    }

}
