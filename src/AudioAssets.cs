/*
 * Holds the game's audio clips, assigned in the Inspector: arrays where a caller picks a random
 * variant, single clips otherwise. Awake registers the instance as GameManager.audioAssets, and
 * other components read their clips from there in their own Start, for example the water splash
 * set and the shield reaction set.
 */
using UnityEngine;

public class AudioAssets : MonoBehaviour {

    public AudioClip[] footsteps_Walking_Earth;
    public AudioClip[] footsteps_Walking_Grass;
    public AudioClip[] footsteps_Walking_Stone;
    public AudioClip[] footsteps_Walking_Tree;
    public AudioClip[] footsteps_Walking_Cloud;
    public AudioClip[] jump_Earth;
    public AudioClip[] jump_Shout;
    public AudioClip[] landed_Earth;
    public AudioClip[] landed_Shout;

	// Pageflip Sounds
	
	public AudioClip[] pageFlip_Up_Start;
	public AudioClip[] pageFlip_Up_End;			
	public AudioClip[] pageFlip_Down_Start;	      
	public AudioClip[] pageFlip_Down_End;			
	public AudioClip[] pageFlip_Mid_Up;		   	  
	public AudioClip[] pageFlip_Mid_Down;		
	public AudioClip pageFlip_Middle_Loop;	

    public AudioClip keyCollected;
    public AudioClip menuTheme;

    // Water Sounds

    public AudioClip[] bounceSounds;
    /// <summary>
    /// Water.Start copies this array over its own waterSound and then picks one clip with
    /// Random.Range(0, Length), so it must hold at least one clip.
    /// </summary>
    public AudioClip[] splashSounds;
    public AudioClip wellPouring;

    // UI Sounds
    public AudioClip menuOver;
    public AudioClip menuSelect;
    public AudioClip counterLoop;
    public AudioClip rank;
    public AudioClip sunUp;
    public AudioClip moonUp;
    public AudioClip clockChimeSun;
    public AudioClip clockChimeMoon;

    // Effects

    public AudioClip[] shieldReaction;
    public AudioClip doorPortalSound;
    public AudioClip outDoorPortalSound;
    public AudioClip doorUnlocking;
    public AudioClip[] npcTransitionDialogue;
    public AudioClip victory;
    public AudioClip keyCollect;
    public AudioClip treeKeyCollect;
    public AudioClip[] crowCaw;
    public AudioClip bellDing;
    public AudioClip[] collectionDing;
    public AudioClip textScroll;
    public AudioClip beastalkGrowing;
    public AudioClip cloudInteract;
    public AudioClip cloudDroppping;
    public AudioClip stayInBook;
    public AudioClip leaveBook;
    public AudioClip bridgeSlide;
    public AudioClip birdScare;

	private void Awake()
	{
        // Only the first instance to wake registers itself; any later instance is not reachable
        // through GameManager, and its clips go unused.
        if (!GameManager.audioAssets)
            GameManager.audioAssets = this;
	}
}
