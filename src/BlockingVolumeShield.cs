using System.Collections;
using UnityEngine;

/// <summary>
/// Shield flash shown at world edges; plays a random reaction clip and fades out over its
/// animation's length.
/// </summary>
public class BlockingVolumeShield : MonoBehaviour
{
    private float lifeTime;
    private Animation anim;
    private AudioClip [] shieldReactionSound;

	// Use this for initialization
	private void Start ()
    {
	    //Just in case this is attached with any Animation, not guaranteed the first is the one in use 
        anim = GetComponentInChildren<Animation> ();
        // Uses the default clip of the first Animation found in children.
        lifeTime = anim [anim.clip.name].length;

        StartCoroutine (fadeOut(1f));

        this.shieldReactionSound = GameManager.audioAssets.shieldReaction;

        // Checks for an attached Audio Source component
        // If none was found, creates an Audio Source
        if( !this.GetComponent<AudioSource>() ) {
            this.gameObject.AddComponent<AudioSource>();
            this.audio.rolloffMode = AudioRolloffMode.Linear;
            this.audio.playOnAwake = false;
        }

        if( !this.audio ) return;

        // Picks a random shield reaction clip and plays it
        this.audio.clip = shieldReactionSound[Random.Range(0, shieldReactionSound.Length)];
        this.audio.Play();
    }

    IEnumerator fadeOut (float alpha)
    {
        // Each step removes deltaTime / lifeTime × 1.25 of alpha, so it fades in about 0.8 of the
        // animation length; e.g. 2 s gives about 1.6 s.
        float currAlpha = Mathf.Clamp (alpha - (Time.deltaTime / lifeTime * 1.25f), 0f, 1f);

        foreach (Renderer r in GetComponentsInChildren<Renderer> ()) {
            r.material.color = new Color (1f, 1f, 1f, currAlpha);
        }

        yield return new WaitForSeconds (Time.deltaTime);

        if (currAlpha > 0f) {
            StartCoroutine (fadeOut (currAlpha));
        }
        else {
            Destroy (this.gameObject);
        }
    }
    
}
