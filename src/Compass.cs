/*
 * Drives an on-screen selector for page flips. Each frame it pins itself near the bottom centre of
 * the main camera's view, and a state machine (IDLE, SELECTING, EVALUATE_SELECTION) reads the
 * "Omni-Use" button and stick or mouse axes to step between LEFT, CANCEL and RIGHT, then sets
 * PageFlip's flipped flags and broadcasts PAGEFLIP messages. World references arrive with
 * TRANSITION_COMPLETE and TRANSITION_OUT deactivates it. When inactive, blocked by PageFlip or
 * airborne, it drops to IDLE, hides its renderers and hands input back to the WorldManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Compass : MonoBehaviour {

	/// <summary>
	/// Selection values: -1 for none, then 0, 1, 2 from left to right, so a step of plus or minus
	/// one clamped to selectionSpan moves between LEFT, CANCEL and RIGHT; IDLE and NW reuse 0 but
	/// are compared in other contexts.
	/// </summary>
	private const int NULL_SELECTION= -1;
	private const int LEFT 			= 0;
	private const int CANCEL		= 1;
	private const int RIGHT			= 2;
	private const int IDLE			= 0;
	private const int SELECTING		= 1;
	private const int EVALUATE_SELECTION = 2;
	private const int NW			= 0;
	private const int SW			= 1;
	private const int SE			= 2;
	private const int NE			= 3;
	public bool isActive;
	
	private int currentSelection = NULL_SELECTION;
	public int selection{
		get{return currentSelection;}
	}
	
	private int mCurrentState;
	public int currentState{
		get{return mCurrentState;}
	}
	
	private int currentQuadrant;
		/// <summary>
		/// Flips deferred until the opposite page reports down; set when a selection is evaluated
		/// and consumed near the top of Update.
		/// </summary>
		bool queueLeftFlip;
		bool queueRightFlip;	
	
	private Camera mainCamera;
	private WorldManager world;
	private GameObject page;
	private PageFlip pageFlip;
	private PlayerCamera playerCamera;
	private PlayerController playerController;
	public Renderer leftArrow;
	public Renderer rightArrow;
	public Renderer cancelCircle;
	public Renderer useCircle;
	public Renderer leftUpArrow;
	public Renderer rightUpArrow;			
		/// <summary>
		/// Holds the inspector value of selectionTimer so switchSelection can restore the repeat
		/// delay after Update sets the timer to zero.
		/// </summary>
		private float selectionTimerReset;
		
	public Material defaultMaterial;
	public Material selectionMaterial;
	public Material cancelSelectionMaterial;
	public Material useSelectionMaterial;
	
	List<Renderer> arrowRenderers = new List<Renderer>();
	int[] selectionSpan = new int[2]{LEFT,RIGHT};
	
	float deadZone = 0.3f;
	float selectionTimer = 0.125f; // in seconds.
	
	// Use this for initialization
	void Awake () {
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, new Callback(levelStart));
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, new Callback(levelEnd));
		selectionTimerReset = selectionTimer;
		arrowRenderers.Add(leftArrow);
		arrowRenderers.Add(rightArrow);
		arrowRenderers.Add(leftUpArrow);
		arrowRenderers.Add(rightUpArrow);		
		arrowRenderers.Add(cancelCircle);
		arrowRenderers.Add(useCircle);
		
		leftUpArrow.material = selectionMaterial;
		rightUpArrow.material = selectionMaterial;
		
		foreach(Renderer ren in arrowRenderers){
			ren.enabled = false;
		}
	}
	
	void Start () {
		mainCamera = GameManager.mainCamera;
		
		Messenger.AddListener(ListenerNames.PAGEFLIP_RIGHT, new Callback(pageMessengerGround));
		Messenger.AddListener(ListenerNames.PAGEFLIP_LEFT, new Callback(pageMessengerGround));
		Messenger.AddListener(ListenerNames.PAGEFLIP_RIGHTDOWN, new Callback(pageMessengerGround));
		Messenger.AddListener(ListenerNames.PAGEFLIP_LEFTDOWN, new Callback(pageMessengerGround));
	}
	
	void Update () {
		
		// Each early exit below resets only when not already IDLE, so player input is re-enabled
		// once rather than every frame. These branches use fields that levelStart fills, so
		// isActive must not be true before levelStart runs.
		if(!isActive){
			if(currentState != IDLE){
				mCurrentState = IDLE;
				playerCamera.freezeRotation = false;
				foreach(Renderer ren in arrowRenderers){
					ren.enabled = false;
				}
				world.enablePlayerInput();
			}
			
			return;
		}
		
		if(!pageFlip.acceptInput){
			if(currentState != IDLE){
				mCurrentState = IDLE;
				
				playerCamera.freezeRotation = false;
				foreach(Renderer ren in arrowRenderers){
					ren.enabled = false;
				}
				world.enablePlayerInput();
			}
			
			return;
		}
	
		// Leaving the ground cancels an open selection only while no page is flipped; with a page
		// flipped the selection continues in the air.
		if(!playerController.grounded && (currentState != IDLE) && !pageFlip.rightFlipped && !pageFlip.leftFlipped){
			mCurrentState = IDLE;
			
			playerCamera.freezeRotation = false;
			foreach(Renderer ren in arrowRenderers){
				ren.enabled = false;
			}
			world.enablePlayerInput();
			return;
		}
		
		// One queued flip is handled per frame, left first; a queued left flip waits for
		// rightDown, a queued right flip for leftDown.
		if(queueLeftFlip){
			if(pageFlip.rightDown){
				world.pageFlipped();
				Messenger.Broadcast(ListenerNames.PAGEFLIP_LEFT);
				pageFlip.leftFlipped = true;
				queueLeftFlip = false;
			}
		}
		else if(queueRightFlip && pageFlip.leftDown){
			world.pageFlipped();
			Messenger.Broadcast(ListenerNames.PAGEFLIP_RIGHT);
			pageFlip.rightFlipped = true;
			queueRightFlip = false;
		
		}
		
		// Screen point at half width and one fifth height, just beyond the near plane; on a 1920
		// by 1080 screen that is pixel (960, 216).
		transform.position = mainCamera.ScreenToWorldPoint(new Vector3((Screen.width*0.5f),(Screen.height*0.2f),(mainCamera.nearClipPlane + 0.01f)));
		if(page != null){
			transform.rotation = page.transform.rotation;
		}
		
		if(currentState == IDLE){
			// With a page flipped, pressing Omni-Use only shows the matching up arrow from its
			// first frame; releasing broadcasts the DOWN message and evaluates with
			// NULL_SELECTION, which clears both flipped flags so no new flip is broadcast.
			if(pageFlip.rightFlipped || pageFlip.leftFlipped){
				if(Input.GetButtonDown("Omni-Use")){
					world.disablePlayerInput(true, false, false);
				
					if(pageFlip.rightFlipped){
						rightUpArrow.enabled = true;
						rightUpArrow.animation[rightUpArrow.animation.clip.name].normalizedTime = 0;
						rightUpArrow.animation.Play();
					}else{
						leftUpArrow.enabled = true;
						leftUpArrow.animation[leftUpArrow.animation.clip.name].normalizedTime = 0;
						leftUpArrow.animation.Play();
					}
					
				}
				
				if(Input.GetButtonUp("Omni-Use")){
					if(pageFlip.rightFlipped){
						Messenger.Broadcast(ListenerNames.PAGEFLIP_RIGHTDOWN);
					}else if(pageFlip.leftFlipped) {
						Messenger.Broadcast(ListenerNames.PAGEFLIP_LEFTDOWN);
					}
					switchSelection(NULL_SELECTION);
					
					mCurrentState = EVALUATE_SELECTION;
				}
				
				// Keeps the left-cancel-right selector from opening while a page is flipped.
				return;
			}

			if(Input.GetButtonDown("Omni-Use")){
				if(!playerController.grounded){
					return;
				}
				// The selector opens on CANCEL, and the zero timer below lets the first push past
				// the dead zone step at once.
				switchSelection(CANCEL);
				leftArrow.enabled = true;
				rightArrow.enabled = true;
				useCircle.enabled = true;
				world.disablePlayerInput(true, false, false);
				playerCamera.freezeRotation = true;
				selectionTimer = 0;
				mCurrentState = SELECTING;
			}
		}
		
		if(currentState == SELECTING){
			// Releasing the button commits the choice; the return defers evaluation to the next
			// frame.
			if(Input.GetButtonUp("Omni-Use")){
				mCurrentState = EVALUATE_SELECTION;
				return;
			}
			
			float hAxis = 0;
			float vAxis = 0;
			// A controller steers with the stick, a keyboard player with mouse movement; any other
			// device value leaves both axes at zero.
			if(GameManager.inputDevice == GameManager.CONTROLLER){
				hAxis = Input.GetAxis("Horizontal");
				vAxis = Input.GetAxis("Vertical");
			}else if(GameManager.inputDevice == GameManager.KEYBOARD){
				hAxis = Input.GetAxis("Mouse X");
				vAxis = Input.GetAxis("Mouse Y");
			}
			
			
			// Which push steps toward RIGHT depends on camera yaw: in NW left or up adds one, in
			// SW right or up, in SE right or down, in NE left or down; the opposite pushes
			// subtract one. Yaw -30 wraps to 330, which is NW.
			currentQuadrant = findQuadrant(angleClamp(mainCamera.transform.eulerAngles.y));
			switch(currentQuadrant){
			case NW:
				if((hAxis < -deadZone) || (vAxis > deadZone)){
					// The timer counts down only on frames with a push; once at or below zero the
					// next pushed frame steps. At 0.125 seconds and 60 fps, about eight frames
					// count down first, so holding the push repeats steps.
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection + 1, selectionSpan[0],  selectionSpan[1]));
					}
				} else if((hAxis > deadZone) || (vAxis < -deadZone)) {
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection - 1, selectionSpan[0],  selectionSpan[1]));	
					}
				}
				
				break;
			case SW:
				if((hAxis > deadZone) || (vAxis > deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection + 1, selectionSpan[0],  selectionSpan[1]));
					}
				} else if((hAxis < -deadZone) || (vAxis < -deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection - 1, selectionSpan[0],  selectionSpan[1]));	
					}
				}
				break;
			case SE:
				if((hAxis > deadZone) || (vAxis < -deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection + 1, selectionSpan[0],  selectionSpan[1]));
					}
				} else if((hAxis < -deadZone) || (vAxis > deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection - 1, selectionSpan[0],  selectionSpan[1]));	
					}
				}
				break;
			case NE:
				if((hAxis < -deadZone) || (vAxis < -deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection + 1, selectionSpan[0],  selectionSpan[1]));
					}
				} else if((hAxis > deadZone) || (vAxis > deadZone)){
					if(selectionTimer > 0){
						selectionTimer -= Time.deltaTime;
					}else{
						switchSelection(Mathf.Clamp(currentSelection - 1, selectionSpan[0],  selectionSpan[1]));	
					}
				}
				break;
			}
		}
		
		// For RIGHT, if the right page is not down its flag is cleared and a left flip is queued,
		// otherwise leftFlipped toggles; LEFT mirrors this. NULL_SELECTION clears everything, and
		// CANCEL changes no flag.
		if(currentState == EVALUATE_SELECTION){
			world.enablePlayerInput();
			if(currentSelection == RIGHT){
				queueLeftFlip = false;
				queueRightFlip = false;
				
				if(!pageFlip.rightDown){
					pageFlip.rightFlipped = false;
					queueLeftFlip = true;
						
				} else {
					pageFlip.leftFlipped = !pageFlip.leftFlipped;
				}
				
			} else if (currentSelection == LEFT){
				queueLeftFlip = false;
				queueRightFlip = false;
				if(!pageFlip.leftDown){
					pageFlip.leftFlipped = false;
					queueRightFlip = true;
					
				} else {
					pageFlip.rightFlipped = !pageFlip.rightFlipped;
				}
				
			} else if (currentSelection == NULL_SELECTION){
				queueLeftFlip = false;
				queueRightFlip = false;
				pageFlip.rightFlipped = false;
				pageFlip.leftFlipped = false;
			}
			
			// If both flags are set, PAGEFLIP_LEFT is the one broadcast.
			if(pageFlip.rightFlipped || pageFlip.leftFlipped){
				world.pageFlipped();
				if(pageFlip.leftFlipped){
					Messenger.Broadcast(ListenerNames.PAGEFLIP_LEFT);
				}else{
					Messenger.Broadcast(ListenerNames.PAGEFLIP_RIGHT);
				}
			}
			playerCamera.freezeRotation = false;
			foreach(Renderer ren in arrowRenderers){
				ren.enabled = false;
			}
			// Rewinds all three buttons; selection is then set directly, bypassing switchSelection
			// and its timer reset.
			StartCoroutine(resetButton(leftArrow.animation));
			StartCoroutine(resetButton(rightArrow.animation));
			StartCoroutine(resetButton(cancelCircle.animation));
			mCurrentState = IDLE;
			currentSelection = NULL_SELECTION;
		}
	}
	
	void levelStart(){
		world = GameManager.currentWorld;
		
		page = world.page;		
		pageFlip = world.pageFlip;
		playerCamera = world.playerCamera;
		playerController = world.playerController;
		
		isActive = true;
	}
	
	void levelEnd(){
		
		isActive = false;
	}
	
	void switchSelection(int newSelection){
		// Repeating the current value returns early, so a clamped step at either end neither
		// restarts an animation nor resets the timer.
		if(newSelection == currentSelection){
			return;
		}
		
		// The old button is rewound before the new one plays, and the timer reset sets the delay
		// before another step.
		if(currentSelection == LEFT){
			StartCoroutine(resetButton(leftArrow.animation));
		}else if(currentSelection == RIGHT){
			StartCoroutine(resetButton(rightArrow.animation));
		}else if(currentSelection == CANCEL){
			StartCoroutine(resetButton(cancelCircle.animation));
		}
		currentSelection = newSelection;
		if(newSelection == LEFT){
			leftArrow.animation.Play();
		}else if (newSelection == CANCEL){
			cancelCircle.animation.Play();
		}else if (newSelection == RIGHT){
			rightArrow.animation.Play();
		}
		selectionTimer = selectionTimerReset;
	}
	
	/// <summary>
	/// Wraps one turn, then clamps to 0..360: -30 gives 330, 370 gives 10, and -400 gives -40,
	/// clamped to 0.
	/// </summary>
	float angleClamp(float angles){
		if (angles < 0){
			angles += 360.0f;
		}
		if (angles > 360){
			angles -= 360.0f;
		}
		return Mathf.Clamp(angles,0,360);	
	}
	
	int findQuadrant(float angles){
		if(angles >= 270 && angles <= 360) return NW;
		else if(angles >= 180 && angles < 270) return SW;
		else if(angles >= 90 && angles < 180) return SE;
		else return NE;
	}
	
	/// <summary>
	/// Rewinds the clip, plays it for just over the current frame's deltaTime, then stops it.
	/// </summary>
	IEnumerator resetButton(Animation anim){
		anim[anim.clip.name].normalizedTime = 0;
		anim.Play();
		yield return new WaitForSeconds(Time.deltaTime * 1.01f);
		anim.Stop();
	}
	
	void pageMessengerGround(){
	}
	
	/// <summary>
	/// Same reset as Update's early exits, with null checks because it can run before levelStart
	/// has filled playerCamera and world.
	/// </summary>
	void OnDisable(){
		mCurrentState = IDLE;
		if(playerCamera != null){
			playerCamera.freezeRotation = false;
		}
		foreach(Renderer ren in arrowRenderers){
			if(ren != null){
				ren.enabled = false;
			}
		}
		if(world != null){
			world.enablePlayerInput();
		}
	}
	
	void OnDestroy(){
		// Mirrors the listeners added in Awake and Start; a new Callback for the same method on
		// this instance compares equal to the one added.
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, new Callback(levelStart));
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, new Callback(levelEnd));
		Messenger.RemoveListener(ListenerNames.PAGEFLIP_RIGHT, new Callback(pageMessengerGround));
		Messenger.RemoveListener(ListenerNames.PAGEFLIP_LEFT, new Callback(pageMessengerGround));
		Messenger.RemoveListener(ListenerNames.PAGEFLIP_RIGHTDOWN, new Callback(pageMessengerGround));
		Messenger.RemoveListener(ListenerNames.PAGEFLIP_LEFTDOWN, new Callback(pageMessengerGround));
	}
}
