/*
 * Drives the player's legacy Animation component from PlayerController state on every physics
 * step: it picks idle, run, jump, fall and land clips, turns the model toward its movement,
 * toggles foot dust, and plays surface-matched footstep, jump and landing sounds from
 * GameManager's audio lists. Messenger events trigger one-off animations: a victory pose, a use
 * animation that locks input until it ends, and page-flip animations with magic particles. Awake
 * registers the listeners and prepares three AudioSources. Start needs GameManager.audioAssets and
 * currentWorld to be set, and configures clip speeds and layers. FixedUpdate then treats
 * currentAnim and the landedReset/jumpReset flags as a small state machine, and OnDestroy removes
 * the same listeners.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimation : MonoBehaviour {

	public AnimationClip runAnim;
	public AnimationClip idleAnim;
	public AnimationClip jumpAnim;
	public AnimationClip fallAnim;
	public AnimationClip landAnim;
	public AnimationClip flipLeftPageAnim;
	public AnimationClip flipPageRightAnim;
	public AnimationClip useAnim;
	public AnimationClip victoryAnim;

	/// <summary>
	/// Emits only while the run clip is at full speed and the player can move; its position also
	/// anchors the landing dust.
	/// </summary>
	public ParticleEmitter footDustParticle;
	/// <summary>
	/// Prefab taken from GameManager.commonAssets in Start; one copy is instantiated per hard
	/// landing.
	/// </summary>
	private GameObject landParticle;
	/// <summary>
	/// Index 0 goes with flipPageRightAnim and index 1 with flipLeftPageAnim; Awake reads index 0
	/// and the flip handlers use index 1, so at least two emitters are needed.
	/// </summary>
	public ParticleEmitter[] magicParticles;
	
	/// <summary>
	/// State read by FixedUpdate and set by the event handlers, compared by reference against the
	/// clip fields; while it is victoryAnim, FixedUpdate does nothing.
	/// </summary>
	private AnimationClip currentAnim;
	
	// A list of sounds to randomize
	private AudioClip[] sfx_footsteps_earth;
	private AudioClip[] sfx_footsteps_grass;
	private AudioClip[] sfx_footsteps_stone;
	private AudioClip[] sfx_footsteps_tree;
	private AudioClip[] sfx_footsteps_cloud;
	private AudioClip[] sfx_jump_earth;
	private AudioClip[] sfx_jumpVoice;
	private AudioClip[] sfx_landed_earth;
	private AudioClip[] sfx_landed_shout;
	
	/// <summary>
	/// landedReset is raised whenever the player leaves the ground, so the next grounded step
	/// decides whether to play a landing; jumpReset is cleared when the jump clip starts so it
	/// plays once per airborne stretch.
	/// </summary>
	private bool landedReset = false;
	private bool jumpReset = true;
	/// <summary>
	/// Run clip speed at full stick input, and the value FixedUpdate compares against to turn foot
	/// dust on.
	/// </summary>
	private float maxWalkSpeed = 1.45f;
	/// <summary>
	/// Checked by playFootstepSound, which returns early while it is set; playLandedSound clears
	/// it.
	/// </summary>
	private bool playerJumping = false;
	/// <summary>
	/// Captured from the first magic emitter's material in Awake and reapplied before every flip
	/// emission.
	/// </summary>
	private Vector4 magicParticleColor = Vector4.zero;
	/// <summary>
	/// Separate sources let footsteps, jump/land impacts and voice lines play without cutting each
	/// other off.
	/// </summary>
	private AudioSource audio_Footsteps;
	private AudioSource audio_JumpLand;
	private AudioSource audio_Voices;

	
	/// <summary>
	/// World-space point the model faces; when the player stops, FixedUpdate keeps the last point,
	/// so the heading is kept.
	/// </summary>
	public Vector3 lookVector = new Vector3(0, 0, 1);

	// References
	private WorldManager world;
	private Transform player;
	private PlayerController playerController;
	
	void Awake() {
		// Track events
		Messenger.AddListener( ListenerNames.KEY_FOUND, playVictoryAnim);
		Messenger.AddListener( ListenerNames.CINEMATIC_ENDING, endVictoryAnim);
		Messenger.AddListener( ListenerNames.USING_INTERACTIVE, playInteractiveAnim);
		Messenger.AddListener( ListenerNames.PAGEFLIP_RIGHT, playRightFlipAnim);
		Messenger.AddListener( ListenerNames.PAGEFLIP_LEFT, playLeftFlipAnim);
		Messenger.AddListener( ListenerNames.PAGEFLIP_RIGHTDOWN, playRightFlipAnim);
		Messenger.AddListener( ListenerNames.PAGEFLIP_LEFTDOWN, playLeftFlipAnim);
		
		// Check if theres an AudioSource component
		if( !gameObject.GetComponent<AudioSource>() ) { gameObject.AddComponent<AudioSource>(); }
		// audio is the first AudioSource on the object, which the line above guarantees exists.
		audio.mute = false;
		audio.rolloffMode = AudioRolloffMode.Linear;
		
		// Look forwards
		transform.LookAt(lookVector);
		
		// Stop all the Magic particles
		foreach(ParticleEmitter particle in magicParticles) {
			particle.emit = false;
		}
		
		// Find the audio components
		while(GetComponents<AudioSource>().Length < 3)
		{
			gameObject.AddComponent<AudioSource>();
		}
		foreach(AudioSource audioo in GetComponents<AudioSource>())
		{
			audioo.rolloffMode = AudioRolloffMode.Linear;
			if(audio_Footsteps == null)
			{
				audio_Footsteps = audioo;
				continue;
			}
			
			if(audio_JumpLand == null)
			{
				audio_JumpLand = audioo;
				continue;
			}
			
			audio_Voices = audioo;
		}
		
		// Needs magicParticles to have at least one element.
		magicParticleColor = magicParticles[0].renderer.material.color;
	}
		
	// Use this for initialization
	void  Start () {
		// Store references
		sfx_footsteps_earth = GameManager.audioAssets.footsteps_Walking_Earth;
		sfx_footsteps_grass = GameManager.audioAssets.footsteps_Walking_Grass;
		sfx_footsteps_stone = GameManager.audioAssets.footsteps_Walking_Stone;
		sfx_footsteps_tree = GameManager.audioAssets.footsteps_Walking_Tree;
		sfx_footsteps_cloud = GameManager.audioAssets.footsteps_Walking_Cloud;
		sfx_jump_earth = GameManager.audioAssets.jump_Earth;
		sfx_jumpVoice = GameManager.audioAssets.jump_Shout;
		sfx_landed_earth = GameManager.audioAssets.landed_Earth;
		sfx_landed_shout = GameManager.audioAssets.landed_Shout;
		
		// Grab reference to the World Instance
		world = GameManager.currentWorld;
		player = world.player;
		playerController = world.playerController;

		// Double the speed of the jump/land animation
		animation[landAnim.name].speed = 2f;
		animation[fallAnim.name].speed = 0.5f;
		animation[flipLeftPageAnim.name].speed = 1.15f;
		animation[flipPageRightAnim.name].speed = 1.15f;
		animation[ victoryAnim.name ].speed = 0.75f;
		
		currentAnim = idleAnim;
		
		/// Idle Animation
		animation[idleAnim.name].blendMode = AnimationBlendMode.Blend;
		animation[idleAnim.name].layer = 1;
		animation[idleAnim.name].weight = 1.0f;
		animation[idleAnim.name].AddMixingTransform(transform);
		
		// Run Animation
		animation[runAnim.name].blendMode = AnimationBlendMode.Blend;
		animation[runAnim.name].layer = 1;
		animation[runAnim.name].weight = 1.0f;
		animation[runAnim.name].AddMixingTransform(transform);
		
		// Jump Animation
		animation[jumpAnim.name].blendMode = AnimationBlendMode.Blend;
		animation[jumpAnim.name].layer = 1;
		animation[jumpAnim.name].weight = 1.0f;
		animation[jumpAnim.name].AddMixingTransform(transform);
		
		// Land Animation
		animation[landAnim.name].blendMode= AnimationBlendMode.Blend;
		animation[landAnim.name].layer = 1;
		animation[landAnim.name].weight = 1.0f;
		animation[landAnim.name].AddMixingTransform(transform);
		
		// Fall Animation
		animation[fallAnim.name].blendMode = AnimationBlendMode.Blend;
		animation[fallAnim.name].layer = 1;
		// Half weight lets the fall clip blend with other layer-1 clips instead of fully replacing
		// them.
		animation[fallAnim.name].weight = 0.5f;
		animation[fallAnim.name].AddMixingTransform(transform);
		
		// Use Animation
		animation[ useAnim.name ].blendMode = AnimationBlendMode.Blend;
		animation[ useAnim.name ].layer = 2;
		animation[ useAnim.name ].weight = 1.0f;
		animation[ useAnim.name ].AddMixingTransform(transform);
		
		// Page Right Animation
		animation[ flipPageRightAnim.name ].blendMode = AnimationBlendMode.Additive;
		animation[ flipPageRightAnim.name ].layer = 2;
		animation[ flipPageRightAnim.name ].weight = 1.0f;
		animation[ flipPageRightAnim.name ].AddMixingTransform(transform);
		
		// Page Left Animation
		animation[ flipLeftPageAnim.name ].blendMode = AnimationBlendMode.Additive;
		animation[ flipLeftPageAnim.name ].layer = 2;
		animation[ flipLeftPageAnim.name ].weight = 1.0f;
		animation[ flipLeftPageAnim.name ].AddMixingTransform(transform);
		
		landParticle = GameManager.commonAssets.landParticle;
	}


	/// <summary>
	/// KEY_FOUND handler: stops every clip, kills the dust and faces a fixed yaw of 270; setting
	/// currentAnim to victoryAnim makes FixedUpdate return early until endVictoryAnim.
	/// </summary>
	public void playVictoryAnim() {
		footDustParticle.emit = false;
		transform.eulerAngles = new Vector3(0, 270, 0);
		
		animation.Stop();
		animation.clip = victoryAnim;
		animation.Play();
		
		currentAnim = victoryAnim;		
	}
	
	/// <summary>
	/// CINEMATIC_ENDING handler; it only acts when the victory pose is active, so the event leaves
	/// other animations alone.
	/// </summary>
	public void endVictoryAnim(){
		
		if( currentAnim != victoryAnim) { return; }
		
		animation.Stop();
		animation.clip = idleAnim;
		animation.Play();
		
		currentAnim = idleAnim;
	}
	
	void FixedUpdate () {
				
		// Ignore if current animation is victory
		if( currentAnim == victoryAnim ) { return; }
				
		// Check if moving
		if( playerController.targetVelocity != Vector3.zero ) {
			lookVector = playerController.targetVelocity.normalized;
			lookVector.x = player.position.x + lookVector.x;
			lookVector.z = player.position.z + lookVector.z;
		}
		lookVector.y = transform.position.y;
		transform.LookAt( lookVector );
		
		// Check if the player is running
		if( currentAnim == runAnim )
		{						
			// Decide which speed the player should be running animation
			Vector2 inputMovement = new Vector2( Mathf.Abs( Input.GetAxis("Vertical") ), Mathf.Abs( Input.GetAxis("Horizontal") ) );

			// Get player running animspeed
			float moveSpeed = maxWalkSpeed * Mathf.Clamp(inputMovement.magnitude + 0.1f, 0.25f, 1);
			
			// Move ring at full speed
			animation[ runAnim.name ].speed = moveSpeed;
			
			// Make sure player is moving at the same speed
			if( Mathf.Approximately(moveSpeed, maxWalkSpeed) )
			{
				if(playerController.canMove){
					footDustParticle.renderer.material.shader = Shader.Find("Particles/Alpha Blended");
					footDustParticle.emit = true;
				}
				else
					footDustParticle.emit = false;
			}
			else {
				footDustParticle.emit = false;
			}
			
		}
		else {
			footDustParticle.emit = false;
		}
		
		// Check our current animation
		if( playerController.grounded )
		{
			// Runs once after being airborne. A downward speed slower than 6 (e.g. -4) counts as a
			// soft landing: the flags reset and this step ends with no sound or clip. A faster one
			// (e.g. -8) plays the landing sound, clip and dust.
			if(landedReset && currentAnim != landAnim){
				/// If the player was falling really fast when they stopped, we need to show them landing
				if(player.rigidbody.velocity.y > -6){
					landedReset = false;
					jumpReset = true;
					return;
				}
				
				playLandedSound();
				
				if(currentAnim.name != landAnim.name){
					animation.Stop(); 
					animation.clip = landAnim;
					animation.Play();
				}
				
				
				// Create a bit of dust
				Instantiate(landParticle, footDustParticle.transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);

				
				landedReset = false;
				jumpReset = true;
				currentAnim = landAnim;
			}
			else if( !playerController.moving && currentAnim != idleAnim )
			{
				// This is to prevent the player from freaking out at the last moment of a jump
				if(currentAnim == landAnim){
					// If animation is playing then let it work normally...
					if(animation.isPlaying == false){
						animation.Stop(); 
						animation.clip = idleAnim;
						animation.Play();
					}
					else {
						return; 
					}
					
				}
				else {
					animation.CrossFade( idleAnim.name );
				}
						
				currentAnim = idleAnim;
			}
			else if( playerController.moving && currentAnim != runAnim && currentAnim != runAnim )
			{
				
				// This is to prevent the player from freaking out at the last moment of a jump
				if(currentAnim == landAnim){
					// A longer 0.5 s fade out of the landing clip; other clips use CrossFade's
					// default fade time.
					animation.CrossFade( runAnim.name, 0.5f );
				}
				else {
					animation.CrossFade( runAnim.name );
				}
				
				currentAnim = runAnim;
			}


		}
		else if( playerController.jumping )
		{
			if( jumpReset && currentAnim != jumpAnim)
			{
				// Flip clips are stopped first so the jump and fall clips start without a leftover
				// page-flip pose.
				animation.Stop( flipLeftPageAnim.name );					// Prevents quick animation glitches
				animation.Stop( flipPageRightAnim.name );					// Prevents quick animation glitches
				
				animation.Play( jumpAnim.name );							// Perform jump animation
				playJumpSound();											// Play player jumping sounds
				
				jumpReset = false;											// Disable jump reset, so the player cant jump before they are on the ground
				landedReset = true;											// Enable landed reset, so the player can play a matching landing animation
				currentAnim = jumpAnim;										// Update the current animation
			}
			else if( animation.isPlaying == false && currentAnim != fallAnim)
			{
				landedReset = true;											// Enable landed reset...
				
				animation.Stop( flipLeftPageAnim.name );					// Prevents quick animation glitches
				animation.Stop( flipPageRightAnim.name );					// Prevents quick animation glitches
				
				animation.Play( fallAnim.name );							// Play the falling animation
				currentAnim = fallAnim;
			}
			
		}
		else
		{
			// Airborne without jumping, such as walking off an edge: fade to fall and raise
			// landedReset so the landing check runs on touchdown.
			if(currentAnim != fallAnim)
			{
				landedReset = true;											// Enable landed reset...
				
				animation.CrossFade( fallAnim.name, 0.5f );
				currentAnim = fallAnim;
			}
		}
	}
	
	/// <summary>
	/// USING_INTERACTIVE handler. Input stays off for the clip's scaled duration; e.g. a 2 s clip
	/// at speed 1 with timeScale 1 waits 2 s before restorePlayerInput re-enables it.
	/// </summary>
	void playInteractiveAnim(){
		animation.CrossFade( useAnim.name );
		
		// Disable player control during the interactive
		world.disablePlayerInput(true,false,true);
		
		// Re-enable control once the animation has played
		StartCoroutine(restorePlayerInput( animation[ useAnim.name ].length / Mathf.Abs(animation[ useAnim.name ].speed) * Time.timeScale));
	}
	
	/// <summary>
	/// Handles PAGEFLIP_RIGHT and PAGEFLIP_RIGHTDOWN. When the player's yaw and arrowRot fall in
	/// the same half (both strictly between 90 and 270, or both outside), the left-page clip plays
	/// with emitter 1; otherwise the right-page clip plays with emitter 0. E.g. a player yaw of 0
	/// and a model yaw of 180 give arrowRot 180, so the right clip plays.
	/// </summary>
	void playRightFlipAnim(){
		
		// Stop the interactive animation...
		animation.Stop( useAnim.name );
		
		// Get angles from player and directional arrow
		float playerRot = clampAngle( player.eulerAngles.y );
		// Sums the wrapped player yaw and this model's yaw and wraps again; exactly 90 or 270
		// counts as outside the range.
		float arrowRot = clampAngle( playerRot + transform.eulerAngles.y );

		// Check for changes in 90 degree bounds
		if( playerRot > 90 && playerRot < 270)
		{
			if( arrowRot > 90 && arrowRot < 270) {
				
				// Play animation
				if(playerController.grounded){ animation.Play( flipLeftPageAnim.name ); }
				else { animation.CrossFade( flipLeftPageAnim.name ); }
				
				// Play magic particles
				magicParticles[1].emit = true;	
				// Shader and color are reset before every emission, then stopMagic turns the
				// emitter off after one flip clip length.
				magicParticles[1].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[1].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(1) );
				
				// Track current Animation
				currentAnim = flipLeftPageAnim;
			}
			else
			{
				// Play animation
				if(playerController.grounded){ animation.Play( flipPageRightAnim.name ); }
				else { animation.CrossFade( flipPageRightAnim.name ); }
				
				// Play magic particles
				magicParticles[0].emit = true;	
				magicParticles[0].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[0].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(0) );
				
				// Track current Animation
				currentAnim = flipPageRightAnim;
			}
		}
		else
		{
			if( arrowRot > 90 && arrowRot < 270) {
				
				// Play animation			
				if(playerController.grounded){ animation.Play( flipPageRightAnim.name ); }
				else { animation.CrossFade( flipPageRightAnim.name ); }
				
				// Play magic particles
				magicParticles[0].emit = true;	
				magicParticles[0].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[0].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(0) );
				
				// Track current Animation
				currentAnim = flipPageRightAnim;
			}
			else
			{
				// Play animation			
				if(playerController.grounded){ animation.Play( flipLeftPageAnim.name ); }
				else { animation.CrossFade( flipLeftPageAnim.name ); }
				
				// Play magic particles
				magicParticles[1].emit = true;	
				magicParticles[1].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[1].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(1) );
				
				// Track current Animation
				currentAnim = flipLeftPageAnim;
			}
		}
	}
	
	/// <summary>
	/// Handles PAGEFLIP_LEFT and PAGEFLIP_LEFTDOWN as the mirror of playRightFlipAnim: the same
	/// half gives the right-page clip with emitter 0, and a differing half gives the left-page clip
	/// with emitter 1.
	/// </summary>
	void playLeftFlipAnim(){
		
		// Stop the interactive animation...
		animation.Stop( useAnim.name );
		
		// Get angles from player and directional arrow
		float playerRot = clampAngle( player.eulerAngles.y );
		float arrowRot = clampAngle( playerRot + transform.eulerAngles.y );

		// Check for changes in 90 degree bounds
		if( playerRot > 90 && playerRot < 270)
		{
			if( arrowRot > 90 && arrowRot < 270) {
				
				// Play animation			
				if(playerController.grounded){ animation.Play( flipPageRightAnim.name ); }
				else { animation.CrossFade( flipPageRightAnim.name ); }
				
				// Play magic particles
				magicParticles[0].emit = true;	
				magicParticles[0].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[0].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(0) );
				
				// Track current Animation
				currentAnim = flipPageRightAnim;
			}
			else
			{
				// Play animation
				if(playerController.grounded){ animation.Play( flipLeftPageAnim.name ); }
				else { animation.CrossFade( flipLeftPageAnim.name ); }
				
				// Play magic particles
				magicParticles[1].emit = true;	
				magicParticles[1].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[1].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(1) );
				
				// Track current Animation
				currentAnim = flipLeftPageAnim;
			}
		}
		else
		{
			if( arrowRot > 90 && arrowRot < 270) {
				
				// Play animation			
				if(playerController.grounded){ animation.Play( flipLeftPageAnim.name ); }
				else { animation.CrossFade( flipLeftPageAnim.name ); }
				
				// Play magic particles
				magicParticles[1].emit = true;	
				magicParticles[1].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[1].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(1) );
				
				// Track current Animation
				currentAnim = flipLeftPageAnim;
			}
			else
			{
				// Play animation			
				if(playerController.grounded){ animation.Play( flipPageRightAnim.name ); }
				else { animation.CrossFade( flipPageRightAnim.name ); }
				
				// Play magic particles
				magicParticles[0].emit = true;	
				magicParticles[0].renderer.material.shader = Shader.Find("Particles/Alpha Blended");
				magicParticles[0].renderer.material.color = magicParticleColor;
				StartCoroutine( stopMagic(0) );
				
				// Track current Animation
				currentAnim = flipPageRightAnim;
			}
		}
	}
	
	/// <summary>
	/// Overlapping uses each start their own coroutine, and each one re-enables input when its own
	/// wait ends.
	/// </summary>
	IEnumerator restorePlayerInput(float time) {
		yield return new WaitForSeconds(time);
		world.enablePlayerInput();
	}
	
	IEnumerator stopMagic( int index ) {
		// Both emitters are timed by the right-page clip's length over its speed, with both flip
		// clips set to 1.15x in Start.
		yield return new WaitForSeconds( animation[ flipPageRightAnim.name ].length / Mathf.Abs(animation[ flipPageRightAnim.name ].speed) * Time.timeScale );
		magicParticles[index].emit = false;
	}
	
	void playFootstepSound() {
		// Volume is set before the jumping check, so it changes even when no step sound plays.
		audio_Footsteps.volume = 0.6f;
		
		if(playerJumping)
			return;
		
		if(playerController.ground == null)
		{
			audio.clip = sfx_footsteps_grass[Random.Range(0, sfx_footsteps_grass.Length)];
		}
		else
		{
			// Both branches choose the same way: the trigger's tag, lowercased, is matched against
			// five surface names, and a missing trigger or any other tag falls back to grass.
			// Random.Range with int bounds excludes the upper one, so any clip in the list can be
			// picked, but each list must be non-empty.
			if(playerController.specialGroundTriggerEntered)
			{
				string tag = string.Empty;
				if(playerController.specialGroundTrigger != null)
				{
					tag = playerController.specialGroundTrigger.tag.ToLower();
				}
				
				if(tag == "earth") {
					audio_Footsteps.clip = sfx_footsteps_earth[Random.Range(0, sfx_footsteps_earth.Length)];
				}
				else if(tag == "stone") {
					audio_Footsteps.clip = sfx_footsteps_stone[Random.Range(0, sfx_footsteps_stone.Length)];
				}
				else if(tag == "grass") {
					audio_Footsteps.clip = sfx_footsteps_grass[Random.Range(0, sfx_footsteps_grass.Length)];
				}
				else if(tag == "tree") {
					audio_Footsteps.clip = sfx_footsteps_tree[Random.Range(0, sfx_footsteps_tree.Length)];
				}
				else if(tag == "cloud") {
					audio_Footsteps.clip = sfx_footsteps_cloud[Random.Range(0, sfx_footsteps_cloud.Length)];
				}
				else{
					audio_Footsteps.clip = sfx_footsteps_grass[Random.Range(0, sfx_footsteps_grass.Length)];
				}
			}
			else
			{
				string tag = string.Empty;
				if(playerController.specialGroundTrigger != null)
				{
					tag = playerController.specialGroundTrigger.tag.ToLower();
				}
				
				if(tag == "earth") {
					audio_Footsteps.clip = sfx_footsteps_earth[Random.Range(0, sfx_footsteps_earth.Length)];
				}
				else if(tag == "stone") {
					audio_Footsteps.clip = sfx_footsteps_stone[Random.Range(0, sfx_footsteps_stone.Length)];
				}
				else if(tag == "grass") {
					audio_Footsteps.clip = sfx_footsteps_grass[Random.Range(0, sfx_footsteps_grass.Length)];
				}
				else if(tag == "tree") {
					audio_Footsteps.clip = sfx_footsteps_tree[Random.Range(0, sfx_footsteps_tree.Length)];
				}
				else if(tag == "cloud") {
					audio_Footsteps.clip = sfx_footsteps_cloud[Random.Range(0, sfx_footsteps_cloud.Length)];
				}
				else{
					audio_Footsteps.clip = sfx_footsteps_grass[Random.Range(0, sfx_footsteps_grass.Length)];
				}
			}
			
		}
		
		
		audio_Footsteps.Play();

	}
	
	void playJumpSound()
    {
		// Impact and voice go to separate sources so both are heard together.
		audio_JumpLand.volume = 0.7f;
		audio_Voices.volume = 0.7f;

		// Jump Sound
		audio_JumpLand.clip = sfx_jump_earth[ Random.Range(0, sfx_jump_earth.Length) ];
		audio_JumpLand.Play();
		
		// Jump Voice
		audio_Voices.clip = sfx_jumpVoice[ Random.Range(0, sfx_jumpVoice.Length) ];
		audio_Voices.Play();
    }
	
	void playLandedSound() {
		
		// Landed Sound
		audio_JumpLand.clip = sfx_landed_earth[ Random.Range(0, sfx_landed_earth.Length) ];
		audio_JumpLand.Play();
		
		// Landed Voice
		audio_Voices.clip = sfx_landed_shout[ Random.Range(0, sfx_landed_shout.Length) ];
		audio_Voices.Play();
		
		// Reset
		playerJumping = false;
	}
	
	/// <summary>
	/// Removes exactly the seven registrations made in Awake, so the messenger holds no handlers
	/// from a destroyed object.
	/// </summary>
	void OnDestroy() {
		Messenger.RemoveListener( ListenerNames.KEY_FOUND, playVictoryAnim);		
		Messenger.RemoveListener( ListenerNames.CINEMATIC_ENDING, endVictoryAnim);
		
		Messenger.RemoveListener( ListenerNames.USING_INTERACTIVE, playInteractiveAnim);
		Messenger.RemoveListener( ListenerNames.PAGEFLIP_RIGHT, playRightFlipAnim);
		Messenger.RemoveListener( ListenerNames.PAGEFLIP_LEFT, playLeftFlipAnim);
		Messenger.RemoveListener( ListenerNames.PAGEFLIP_RIGHTDOWN, playRightFlipAnim);
		Messenger.RemoveListener( ListenerNames.PAGEFLIP_LEFTDOWN, playLeftFlipAnim);
	}
	
	/// <summary>
	/// Wraps an angle into 0–360 by repeatedly adding or removing 360: -30 becomes 330, and 725
	/// becomes 365 and then 5. Both 0 and 360 are left as they are, and both fall outside the
	/// 90–270 test.
	/// </summary>
	private float clampAngle( float angle ) {
		if( angle > 360){
			return clampAngle( angle - 360 );
		}
		else if( angle < 0) {
			return clampAngle( angle + 360 );
		}
		
		return angle;
	}
}
