/*
 * Runs the door entrance at the start of a world: when a transition completes it opens the door,
 * moves the camera and brightens the door light, and once the door animation ends it places the
 * player at the start point and fades them in. After the fade the player is tweened to the end
 * point, where control is handed back, the door plays its open clip backwards, the light dims and
 * StartNarration is broadcast. Update steps through this by checking flags in order, and once the
 * door has closed the object fades its renderers and destroys itself. If GameManager reports no
 * first level loaded, Awake goes straight to that fade-out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InDoor : MonoBehaviour {
	
	public Transform playerStartPosition;
	public Transform playerEndPosition;
	public Transform cameraEnd;
	
	public Transform doorPivot;
	private AnimationClip doorOpenAnim;
	private AudioClip doorSound;
	public Light doorLight;
	public ParticleEmitter doorParticle;
	
	/// <summary>
	/// Targets for lightAdd and the starting values for lightSubtract.
	/// </summary>
	private float maxLightRange = 10f;
	private float maxLightIntensity = 1f;
	
	private Vector3 cameraEndPosition;
	private Vector3 cameraEndRotation;	
	
	/// <summary>
	/// Flags set in order as the sequence progresses; Update returns at the first stage not yet
	/// reached.
	/// </summary>
	private bool transitionIn;
	private bool opened;
	private bool playerFadeIn;
	private bool playerStartedWalking;
	private bool playerMovedToEndPosition;
	/// <summary>
	/// Set by startFadeOut; stops Update and skips the rest of Start.
	/// </summary>
	private bool fadingOut;
		
	public float openAnim_PlayRate = 1f;
	public float playerLerpRate = 2f;
	public float playerFadeInRate = 5f;
	
	public WorldManager world;	
	private Transform player;
	private Transform playerModel;
	private PlayerAnimation playerAnimation;
	private Camera mainCamera;
	private PlayerCamera playerCamera;
	
	private GameObject enterParticle;
	
	private List<Renderer> playerRenderers = new List<Renderer>();
	
	void Awake() {
		
		if( !GameManager.firstLevelLoaded ) {
			startFadeOut();
			// Returning here also skips the TRANSITION_COMPLETE listener, so the sequence never
			// starts.
			return;
		}
		
		doorOpenAnim = doorPivot.animation.clip;	
		doorPivot.animation.playAutomatically = false;		
		
		if( cameraEnd == null ) {
			// Without a camera end transform, the camera goes to 3 units left, up and forward of
			// the door, looking down at 22.5 degrees.
			cameraEndPosition = new Vector3( transform.position.x - 3, transform.position.y + 3, transform.position.z + 3 );
			cameraEndRotation = new Vector3( 22.5f, 135f, 0 );
		} else {
			cameraEndPosition = cameraEnd.position;
			cameraEndRotation = cameraEnd.eulerAngles;
		}
		
		Messenger.AddListener( ListenerNames.TRANSITION_COMPLETE, transitionComplete );
	}
	
	void Start() {

		Messenger.AddListener( "StartNarration", startNarrationGround );
		
		if( doorParticle != null )
			doorParticle.emit = false;		
		
		if( fadingOut )
			return;
		
		if( !GetComponent<AudioSource>()) {
			gameObject.AddComponent<AudioSource>();
			audio.rolloffMode = AudioRolloffMode.Linear;
		}
		
		if( world == null ) {
			world = GameObject.FindGameObjectWithTag( "GameController" ).GetComponent<WorldManager>();
		}
		
		player = world.player;
		mainCamera = world.mainCamera;
		playerModel = world.playerModel;
		playerAnimation = world.playerAnimation;
		
		mainCamera = world.mainCamera;
		playerCamera = world.playerCamera;
		
		foreach( Renderer renderer in player.GetComponentsInChildren<Renderer>() ) {
			// Dust and magic renderers are left out of the player fade and shader swap.
			if( !renderer.name.ToLower().Contains( "dust" ) && !renderer.name.ToLower().Contains( "magic" ) )
				playerRenderers.Add( renderer );
		}
		
		doorPivot.animation[doorOpenAnim.name].speed = openAnim_PlayRate;
		
		enterParticle = GameManager.commonAssets.instantiationParticle;
		
		doorSound = GameManager.audioAssets.doorPortalSound;
	}	
	
	// Update is called once per frame
	void Update () {
		
		if ( !transitionIn )
			return;
		
		if( fadingOut )
			return;
		
		if( !opened ) {
			// The door has finished opening, so this block runs once to stage the player.
			if( !doorPivot.animation.isPlaying ) {
				
				opened = true;
				player.rigidbody.velocity = Vector3.zero;
				player.position = playerStartPosition.position;
				
				player.LookAt( new Vector3( playerEndPosition.position.x, player.position.y, playerEndPosition.position.z ));
				playerModel.LookAt(new Vector3( playerEndPosition.position.x, playerModel.position.y, playerEndPosition.position.z ));
				
				playerAnimation.enabled = false;
				playerModel.animation.Stop();
				playerModel.animation.clip = playerAnimation.idleAnim;
				playerModel.animation.Play();
				StartCoroutine( fadePlayerIn( playerFadeInRate ) );
				
				iTween.MoveTo( GameManager.audioListener.gameObject, player.transform.position, playerFadeInRate);
				iTween.RotateTo( GameManager.audioListener.gameObject, player.transform.eulerAngles, playerFadeInRate);
				
				// The player grows from 0.3 scale and rises from 1.1 units below over the fade
				// time.
				iTween.ScaleFrom( player.gameObject, new Vector3( 0.3f, 0.3f, 0.3f ), playerFadeInRate );
				iTween.MoveFrom( player.gameObject, new Vector3( player.position.x, player.position.y - 1.1f, player.position.z ), playerFadeInRate );				
				
				Instantiate( enterParticle, player.transform.position, Quaternion.identity ); 
			}
			return;
		}
		
		
		// Waits for fadePlayerIn to see full opacity.
		if( !playerFadeIn )
			return;
		
		if( !playerStartedWalking ) {
			playerStartedWalking = true;
			Hashtable lookArgs = new Hashtable();
			lookArgs.Add( "position", new Vector3( playerEndPosition.position.x, player.position.y, playerEndPosition.position.z ) );
			lookArgs.Add( "time", playerLerpRate );
			lookArgs.Add( "oncompletetarget", gameObject );
			lookArgs.Add( "oncomplete", "playerArrivesAtEndPoint" );
			lookArgs.Add( "easetype", iTween.EaseType.linear );
			iTween.MoveTo( player.gameObject, lookArgs );
			// Returning here leaves the walk to iTween, which calls playerArrivesAtEndPoint on
			// arrival.
			return;
		}
		
		if( !playerMovedToEndPosition )
			return;
		
		// Waits for the door to finish closing before removing it.
		if( doorPivot.animation.isPlaying )
			return;
		
		startFadeOut();	
	}

	void playerArrivesAtEndPoint() {
		// Called by iTween at the end of the walk.
		playerModel.animation.CrossFade( playerAnimation.idleAnim.name );
		// The camera controller is seeded from where the tweens left the camera, so taking control
		// does not make it jump.
		playerCamera.pan = mainCamera.transform.eulerAngles.y;
		playerCamera.tilt =	mainCamera.transform.eulerAngles.x;
		playerCamera.currentDistance = Vector3.Distance( player.position, mainCamera.transform.position );
		
		world.enablePlayerInput();
		GameManager.currentWorld.playerController.isActive = true;
	
		if( !playerCamera.enabled)
			playerCamera.enabled = true;
		
		if( GameManager.commonAssets.guiCamera ) {			
			GameManager.mainCamera.GetComponent<PlayerGUI>().bounceIn();
		}
		playerAnimation.enabled = true;
		
		playerAnimation.lookVector = new Vector3( playerEndPosition.position.x, playerModel.position.y, playerEndPosition.position.z );
		
		// Starting at the end with negative speed plays the open clip backwards, closing the door.
		doorPivot.animation[doorOpenAnim.name].normalizedTime = 1;
		doorPivot.animation[doorOpenAnim.name].speed = -openAnim_PlayRate;
		doorPivot.animation.Play();	
		
		if( doorLight != null )
			StartCoroutine( lightSubtract( maxLightRange, maxLightIntensity ) );
		
		if( doorParticle != null )
			doorParticle.emit = false;
		
		playerMovedToEndPosition = true;
		
		GameManager.commonAssets.pauseMenu.enabled = true;
		
		// DialogueNPC listens for this to begin its narration.
		Messenger.Broadcast( "StartNarration" );
	}
	
	void transitionComplete() {
		
		// Reached through the TRANSITION_COMPLETE listener set in Awake.
		audio.clip = doorSound;
		audio.Play();
		transitionIn = true;
		
		if( mainCamera == null )
			mainCamera = Camera.main;
				
		GameManager.currentWorld.disablePlayerInput( true, true, true);
		GameManager.currentWorld.playerController.isActive = false;
		
		iTween.MoveTo( mainCamera.gameObject, cameraEndPosition, GameManager.transitionCameraSpeed );
		iTween.RotateTo( mainCamera.gameObject, cameraEndRotation, GameManager.transitionCameraSpeed );
		
		doorPivot.animation.Play();
		
		if( doorLight != null )
			StartCoroutine( lightAdd( 0f, 0f ) );
		
		if( doorParticle != null )
			doorParticle.emit = true;
		
	}
	
	/// <summary>
	/// Raises each renderer's alpha by time × frame time per step, re-starting itself until the
	/// first renderer is opaque: at rate 5 and 60 frames a second that is about 0.083 a step, so
	/// roughly 12 steps.
	/// </summary>
	public IEnumerator fadePlayerIn( float time ) {
		
		foreach( Renderer playerRenderer in playerRenderers ) {
			float alpha = Mathf.Clamp( playerRenderer.material.color.a + ( time * Time.deltaTime ), 0f, 1f );
			Color transparency = new Color( playerRenderer.material.color.r, playerRenderer.material.color.g, playerRenderer.material.color.b, alpha );
			playerRenderer.material.color = transparency;
		}
		
		yield return new WaitForSeconds( Time.deltaTime );
		if( Mathf.Approximately( playerRenderers[0].material.color.a, 1f ) ) {
			playerFadeIn = true;
			foreach( Renderer playerRenderer in playerRenderers ) {
				// Once opaque, the player is switched to the diffuse shader, starts running and
				// the camera rises by targetHeight while turning to the end point.
				playerRenderer.material.shader = GameManager.commonAssets.diffuseShader;
			}
			playerModel.animation.CrossFade( playerAnimation.runAnim.name );
			
			iTween.LookTo( mainCamera.gameObject, playerEndPosition.position, playerLerpRate );
			
			Vector3 cameraMove = new Vector3( mainCamera.transform.position.x, mainCamera.transform.position.y + playerCamera.targetHeight, mainCamera.transform.position.z );
			
			iTween.MoveTo( mainCamera.gameObject, cameraMove, playerLerpRate );
		} else {
			StartCoroutine( fadePlayerIn( time ) );
		}
	}

	
	
	void groundMessenger() {
	}
	
	void startFadeOut() {
		fadingOut = true;
		foreach( Renderer renderer in GetComponentsInChildren<Renderer>() ) {
			renderer.material.shader = Shader.Find( "Transparent/Diffuse");
		}
		StartCoroutine( fadeOut( 1f ) );
	}
	
	/// <summary>
	/// Lowers all child renderers' alpha by the frame time per step, about one second in total,
	/// then destroys the door object.
	/// </summary>
	IEnumerator fadeOut( float alpha ) {
		alpha = Mathf.Clamp( alpha - Time.deltaTime, 0f, 1f );
		foreach( Renderer renderer in GetComponentsInChildren<Renderer>() ) {
			renderer.material.color = new Color( 1f, 1f, 1f, alpha );
		}
		
		yield return new WaitForSeconds( Time.deltaTime );
		if( alpha > 0f ) {
			StartCoroutine( fadeOut( alpha ) );
		} else {
			Destroy( gameObject );
		}
	}
	
	/// <summary>
	/// Range climbs 10 units and intensity 1 a second; Clamp stops both exactly on the maxima,
	/// which ends the recursion after about a second.
	/// </summary>
	IEnumerator lightAdd( float r, float b ) {
		doorLight.range = r;
		doorLight.intensity = b;
		yield return new WaitForSeconds( Time.deltaTime );
		if( r != maxLightRange || b != maxLightIntensity ) {
			r = Mathf.Clamp( r + ( 10 * Time.deltaTime ), 0f, maxLightRange );
			b = Mathf.Clamp( b + Time.deltaTime, 0f, maxLightIntensity );
			StartCoroutine( lightAdd( r, b ) );
		}
	}

	/// <summary>
	/// Mirror of lightAdd, running both values down to exactly zero.
	/// </summary>
	IEnumerator lightSubtract( float r, float b ) {
		doorLight.range = r;
		doorLight.intensity = b;
		yield return new WaitForSeconds( Time.deltaTime );
		if( r != 0f || b != 0f ) {
			r = Mathf.Clamp( r - ( 10 * Time.deltaTime ), 0f, maxLightRange );
			b = Mathf.Clamp( b - Time.deltaTime, 0f, maxLightIntensity );
			StartCoroutine( lightSubtract( r, b ) );
		}
	}	
	
	void startNarrationGround() {
	}
	
	void OnDestroy() {
		Messenger.RemoveListener( "StartNarration", startNarrationGround );
		Messenger.RemoveListener( ListenerNames.TRANSITION_COMPLETE, transitionComplete );
		
		StopAllCoroutines();
	}
}
