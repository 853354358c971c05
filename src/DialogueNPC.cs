/*
 * Runs an NPC's voice and subtitle boxes as a small state machine: narration, a hint when the
 * player presses Use inside the trigger, an exit line if the player walks away mid-hint, and a
 * random transition line before narration resumes. Narration resumes from the start of the last
 * segment reached, recorded by setNarrationTime whenever narration is left. Two text boxes share
 * one texture strip; fade crossfades them and preloads the hidden one with the next segment.
 * Messenger events start narration, end it on TRANSITION_OUT and pause it during cinematics.
 */
using UnityEngine;
using System.Collections;

public class DialogueNPC : MonoBehaviour {

	/// <summary>
	/// State codes held in currentState; NULL means silent.
	/// </summary>
	private const int NULL = -1;
	private const int NARRATING = 0;
	private const int HINTING = 1;
	private const int YELLING = 2;
	private const int TRANSITIONING = 3;
	
	public Renderer[] textBoxRenderers = new Renderer[2];
	public AudioClip narration;
	public AudioClip[] hintDialogue;
	public AudioClip exitDialogue;
	private AudioClip[] transitionDialogue;
	
	public float[] narrationSegmentTimes;
	/// <summary>
	/// Start of the last narration segment reached, used by switchState to resume after a hint.
	/// </summary>
	private float recordedNarrationTime;
	
	private int currentState = NULL;
	/// <summary>
	/// Index (0 or 1) of the text box now shown.
	/// </summary>
	private int currentTextBox;
	
	public Texture textTexture;
	
	private int narrationIndex;
	public bool narrationComplete;
	private bool hintComplete;	
	private int currentHint = 0;
	
	/// <summary>
	/// Set only when pause actually stopped playing audio, so Update does not mistake paused audio
	/// for a finished clip.
	/// </summary>
	private bool _paused;

	public bool paused {
		get {
			return _paused;
		}
	}
	
	private bool dialogueFadedOut;
	
	private HintSystem hintSystem;
	
	void Awake() {
		collider.isTrigger = true;
		
		Messenger.AddListener( ListenerNames.TRANSITION_OUT, endNarration );	
		Messenger.AddListener( ListenerNames.CINEMATIC_STARTING, pause );
		Messenger.AddListener( ListenerNames.CINEMATIC_ENDING, unpause ); 		
		
		Messenger.AddListener( "StartNarration", startNarration );
		Messenger.AddListener( "Pause", pause );
		Messenger.AddListener( "Unpause", unpause );
		
		// This name marks the NPC as usable; switchState clears it while hinting and restores it
		// on every other state.
		name = "hintTrigger_USE";
		
		if( !GetComponent<AudioSource>()) 
			gameObject.AddComponent<AudioSource>();
		audio.rolloffMode = AudioRolloffMode.Linear;
		
		for( int i = 0; i < 2; i++ ) {
			textBoxRenderers[i].material.mainTexture = textTexture;
			
			// The second box starts one strip step down, showing the next segment, and fully
			// transparent.
			if( i == 1 ) {
				textBoxRenderers[i].material.mainTextureOffset = new Vector2(0, 0.166f);
				textBoxRenderers[i].material.color = new Color(0, 0, 0, 0);
			}
			
			textBoxRenderers[i].enabled = false;
		}
	}
	
	void Start() {
		transitionDialogue = GameManager.audioAssets.npcTransitionDialogue;
		hintSystem = GameManager.currentWorld.player.GetComponent<HintSystem>();
	}
	
	void Update () {
		
		// Runs once after narration ends: fades the shown box and hides the other at once.
		if ( narrationComplete && !dialogueFadedOut ) {
			StartCoroutine( fadeOut( 1f ) );
			if( currentTextBox == 0 )
				textBoxRenderers[1].enabled = false;
			else
				textBoxRenderers[0].enabled = false;
			dialogueFadedOut = true;
		}
		
		if( currentState == NARRATING ) {
			if( narrationComplete == true )
				return;
			
			// A clip counts as finished when its time reaches its length, or when it stopped
			// playing without being paused.
			if( Mathf.Approximately(audio.time, audio.clip.length) || ( audio.isPlaying == false && !_paused )) {
				narrationComplete = true;
				switchState(NULL);
			} else {
				setNarrationTime();	
			}
		} else if( currentState == HINTING ) {
			// An interruption ends by going to TRANSITIONING, whose clip leads back into
			// NARRATING; after narration is complete it goes silent instead.
			if( Mathf.Approximately( audio.time, audio.clip.length) || ( audio.isPlaying == false && !_paused ) ) {
				hintComplete = true;
				if( narrationComplete == false )
					switchState( TRANSITIONING );
				else
					switchState(NULL);
			}
		} else if( currentState == YELLING ) {
			if( Mathf.Approximately( audio.time, audio.clip.length) || ( audio.isPlaying == false && !_paused ) ) {
				if( narrationComplete == false )
					switchState( TRANSITIONING );
				else
					switchState(NULL);
			}
		} else if( currentState == TRANSITIONING ) {
			if( Mathf.Approximately( audio.time, audio.clip.length ) || ( audio.isPlaying == false && !_paused ) ) {
				if( narrationComplete == false )
					switchState( NARRATING );
				else
					switchState(NULL);
			}
		}
	}
	
	void switchState( int newState ) {
		// Recorded before leaving narration so a later return resumes at the current segment's
		// start.
		if( currentState == NARRATING )
			setNarrationTime();
		
		currentState = newState;
		
		audio.Stop();
		name = "hintTrigger_USE";
		if( newState == NARRATING ) {
			audio.clip = narration;
			audio.time = recordedNarrationTime;
		} else if( newState == HINTING ) {
			hintComplete = false;
			audio.clip = hintDialogue[ currentHint ];
			name = string.Empty;
			// The first hint arms setHintClip, so any hint asked after five seconds uses the
			// second clip; StopAllCoroutines here also stops any running text fade.
			if( currentHint == 0 ) {
				StopAllCoroutines();
				StartCoroutine( setHintClip() );
			}
		}
		else if( newState == YELLING ) {
			audio.clip = exitDialogue;
		}
		else if( newState == TRANSITIONING ) {
			// Random.Range with ints excludes the upper bound, so any index of the array can be
			// chosen.
			audio.clip = transitionDialogue[Random.Range( 0, transitionDialogue.Length )];	
		}
		
		if( newState == NULL )
			audio.Stop();
		else 
			audio.Play();
	}
	
	void OnTriggerStay( Collider other ) {
		
		// Runs for any collider staying inside, every physics step while a hint plays.
		if( currentState == HINTING )
			hintSystem.deactivate();
						
		if( other.tag == "Player" ) {
			if( currentState == HINTING )
				return;
			
			if( (Input.GetButtonDown( "Use" ) )) {
				switchState( HINTING );
			}
		}
	}
	
	/// <summary>
	/// Any collider leaving while a hint is unfinished switches to the exit line.
	/// </summary>
	void OnTriggerExit( Collider other ) {
		
		if( currentState != HINTING )
			return;
			
		if( hintComplete )
			return;
			
		switchState( YELLING );
	}
	
	void startNarration() {
		
		Messenger.RemoveListener( ListenerNames.TRANSITION_COMPLETE, startNarration );		
		switchState(NARRATING);
		for( int i = 0; i < 2; i++ ) {
			textBoxRenderers[i].enabled = true;
		}
		StartCoroutine(fadeIn(0));
	}
	
	void endNarration() {
		Messenger.RemoveListener( ListenerNames.TRANSITION_OUT, endNarration );				

		narrationComplete = true;
		switchState(NULL);
	}
	
	void setNarrationTime() {
		// With ascending times, the last segment start not later than audio.time is kept: times
		// {0, 4, 9} at audio.time 5 record 4, and since index 1 exceeds narrationIndex 0 a
		// crossfade starts.
		for( int i = 0; i < narrationSegmentTimes.Length; i++ ) {
			if( audio.time >= narrationSegmentTimes[i] ) {
				recordedNarrationTime = narrationSegmentTimes[i];
					
				if( i > narrationIndex ) {
					narrationIndex = i;
					StartCoroutine(fade(1));
				}
			}
		}
	}
	
	/// <summary>
	/// Each step moves the shown box down and the other up by three times the frame time,
	/// re-starting itself until the outgoing box reaches zero; that box is then given the segment
	/// after the new one, e.g. narrationIndex 1 sets offset 0.332, and the roles swap.
	/// </summary>
	IEnumerator fade( float alpha ) {
		float alphaDown = alpha;
		float alphaUp = 1f - alpha;
		alphaDown = Mathf.Clamp(alphaDown - ( Time.deltaTime * 3 ), 0f, 1f);
		alphaUp = Mathf.Clamp(alphaUp + ( Time.deltaTime * 3 ), 0f, 1f);
		if( currentTextBox == 0 ) {
			textBoxRenderers[0].material.color = new Color( 1f, 1f, 1f, alphaDown );
			textBoxRenderers[1].material.color = new Color( 1f, 1f, 1f, alphaUp );
		} else {
			textBoxRenderers[0].renderer.material.color = new Color( 1f, 1f, 1f, alphaUp );
			textBoxRenderers[1].renderer.material.color = new Color( 1f, 1f, 1f, alphaDown );
		}
		
		yield return new WaitForSeconds( Time.deltaTime );
		if( alphaDown == 0 ) {
			if( currentTextBox == 0 ) {
				textBoxRenderers[0].material.mainTextureOffset = new Vector2(0, 0.166f * ( narrationIndex + 1) );
				currentTextBox = 1;
			} else {
				textBoxRenderers[1].material.mainTextureOffset = new Vector2(0, 0.166f * ( narrationIndex + 1) );
				currentTextBox = 0;
			}
		} else {
			StartCoroutine(fade(alphaDown));
		}
	}
	
	/// <summary>
	/// Only box 0 is faded in; box 1 stays at alpha 0 until the first crossfade.
	/// </summary>
	IEnumerator fadeIn( float alpha ) {
		alpha = Mathf.Clamp(alpha + ( Time.deltaTime * 3 ), 0f, 1f);
		textBoxRenderers[0].material.color = new Color( 1f, 1f, 1f, alpha );
		yield return new WaitForSeconds(Time.deltaTime);
		if( alpha < 1f )
			StartCoroutine(fadeIn(alpha));
	}
	
	IEnumerator fadeOut( float alpha ) {
		alpha = Mathf.Clamp(alpha - ( Time.deltaTime * 3 ), 0f, 1f);
		if( currentTextBox == 0 )
			textBoxRenderers[0].material.color = new Color( 1f, 1f, 1f, alpha );
		else
			textBoxRenderers[1].material.color = new Color( 1f, 1f, 1f, alpha );
		
		yield return new WaitForSeconds(Time.deltaTime);
		if( alpha > 0f ) {
			StartCoroutine(fadeOut(alpha));
		} else {
			textBoxRenderers[0].enabled = false;
			textBoxRenderers[1].enabled = false;
		}
	}
	
	public void pause() {
		// Only audio that is playing is paused, so unpause resumes just what pause stopped.
		if( audio.isPlaying ) {
			audio.Pause();
			_paused = true;
		}
	}
	
	public void unpause() {
		if( _paused == true ) {
			audio.Play();
			_paused = false;
		}
	}
	
	/// <summary>
	/// Switches later hints to the second clip five seconds after the first hint starts.
	/// </summary>
	IEnumerator setHintClip() {	
		yield return new WaitForSeconds(5);
		this.currentHint = 1;		
	}
	
	void OnDestroy() {
		Messenger.RemoveListener( ListenerNames.TRANSITION_OUT, endNarration );				
		Messenger.RemoveListener( ListenerNames.CINEMATIC_STARTING, pause );
		Messenger.RemoveListener( ListenerNames.CINEMATIC_ENDING, unpause ); 		
		
		Messenger.RemoveListener( "StartNarration", startNarration );
		Messenger.RemoveListener( "Pause", pause );
		Messenger.RemoveListener( "Unpause", unpause );
		
	}
}
