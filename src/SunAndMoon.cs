/*
 * Plays the sun and moon clock animations and their sounds in step with day and night messages and
 * page transitions. Before TRANSITION_COMPLETE, each message plays an opening clip; after it, only
 * a change of day state plays a rising clip. TRANSITION_OUT plays the closing clip for the current
 * state. The sound methods are animation-event targets that play clips fetched from
 * GameManager.audioAssets.
 */
using UnityEngine;

public class SunAndMoon : MonoBehaviour 
{
	private AnimationClip moonOpen;
	private AnimationClip moonClose;
	private AnimationClip moonUp;
	private AnimationClip sunOpen;
	private AnimationClip sunClose;
	private AnimationClip sunUp;
	private float animRate = 0.25f;
	private bool transitionedIn;
	private bool daytime;
	private AudioClip sunUpSound;
	private AudioClip moonUpSound;
	private AudioClip clockChimeSoundSun;
	private AudioClip clockChimeSoundMoon;

	void Awake()
	{
		foreach (AnimationState state in animation)
		{
			// Clips are matched by lowercase substrings of state names, so one state can fill
			// several fields. States whose names contain sun and up, and moon and up, must exist,
			// because their speed is set right after the loop.
			string name = state.name.ToLower();

			if (name.Contains("moon"))
			{
				if (name.Contains("open"))
				{
					moonOpen = state.clip;
				}
				if (name.Contains("close"))
				{
					moonClose = state.clip;
				}
				if (name.Contains("up"))
				{
					moonUp = state.clip;
				}
			}

			if (name.Contains("sun"))
			{
				if (name.Contains("open"))
				{
					sunOpen = state.clip;
				}
				if (name.Contains("close"))
				{
					sunClose = state.clip;
				}
				if (name.Contains("up"))
				{
					sunUp = state.clip;
				}
			}
		}

		// At 0.25 the rising clips play at quarter speed, so they take four times their length.
		animation[sunUp.name].speed = animRate;
		animation[moonUp.name].speed = animRate;

		Messenger.AddListener("SunUp", sunrise);
		Messenger.AddListener("SunDown", sunset);
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
	}

	void Start()
	{
		if (!audio)
		{
			gameObject.AddComponent<AudioSource>();
			audio.rolloffMode = AudioRolloffMode.Linear;
			audio.playOnAwake = false;

		}

		sunUpSound = GameManager.audioAssets.sunUp;
		moonUpSound = GameManager.audioAssets.moonUp;
		clockChimeSoundSun = GameManager.audioAssets.clockChimeSun;
		clockChimeSoundMoon = GameManager.audioAssets.clockChimeMoon;
	}

	void sunrise()
	{
		// The running clip is stopped even when the day state has not changed and nothing new
		// plays.
		animation.Stop();

		if (!transitionedIn)
		{
			animation.clip = sunOpen;
		}
		else
		{
			if (!daytime)
			{
				animation.clip = sunUp;
			}
			else
			{
				return;
			}
		}

		daytime = true;
		animation.Play();
	}

	void sunset()
	{
		animation.Stop();
		
		if (!transitionedIn)
		{
			animation.clip = moonOpen;
		}
		else
		{
			if (daytime)
			{
				animation.clip = moonUp;
			}
			else
			{
				return;
			}
		}
		
		daytime = false;
		animation.Play();
	}

	void transitionComplete()
	{
		transitionedIn = true;
	}

	void transitionOut()
	{
		animation.Stop();

		// Closes whichever body the last message showed.
		if (daytime)
		{
			animation.clip = sunClose;
		}
		else
		{
			animation.clip = moonClose;
		}

		animation.Play();
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("SunUp", sunrise);
		Messenger.RemoveListener("SunDown", sunset);
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
	}

	// animation events
	void sunUpSoundPlay()
	{
		// Each call swaps the clip on the single AudioSource, cutting off any sound still playing.
		audio.clip = sunUpSound;
		audio.Play();
	}

	void moonUpSoundPlay()
	{
		audio.clip = moonUpSound;
		audio.Play();
	}

	void clockChimePlaySun()
	{
		audio.clip = clockChimeSoundSun;
		audio.Play();	
	}

	void clockChimePlayMoon()
	{
		audio.clip = clockChimeSoundMoon;
		audio.Play();
	}
}
