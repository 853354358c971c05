using UnityEngine;

public class DialogueActor : MonoBehaviour {

	//Critical components
	/*
	the platform to be a trigger to begin the setup for dialogue
	focal points for lookAt() methods
	
	the camera to render the dialogue actor/scene/player
	*/
	public TriggerVolume dialogueTrigger;	
	public Transform playerPosition;
	public Transform playerFocalPoint;
	public Camera dialogueCamera;
	
	//additional dialogue generated on quest status
	bool newHint = false;
	bool exclamationEnabled = false;
	bool countdown = false;
	/*
	each dialogue actor has multiple possible dialogue instances. This is because each instance
	is contingent on several variables
		backround information (do you have a quest for them)
		status at the dialogueTrigger (is a quest handed over or are we generating a hint)
		foreground information (scene progression)
	 */
	protected AudioClip[] exclamationSound;

	public GameObject exclamation;
	public Material 	objectiveMaterial;
	public Material		hintMaterial;
	protected Texture2D[][][] dialogueMatrix;	
	
	private bool bSpokenTo;
	protected int eventCounter;
	protected bool eventsComplete;
	
	protected int sequence;	//progression through the game/dialogue matrix
	protected int scene;   
	private int line;
	
	public float advanceSceneTimerReset = 15.0f;
	private float advanceSceneTimer;
	
	private bool newObjective = true;
	
	private bool triggerReleased = true;
	private bool bLeftPage;

	public WorldManager world;
	private Transform	player;
	private Camera mainCamera;
	private PageFlip pageFlip;
	private Transform playerModel;
	
	protected bool spokenTo {get{return bSpokenTo;}}

	protected virtual void Awake () {
		// Actors below y = 0 belong to the left page and follow that page's state instead of the
		// right one.
		if(transform.position.y < 0){
			bLeftPage = true;
		}
	
		if(!dialogueCamera){
			dialogueCamera = GetComponentInChildren<Camera>();
		}
		if(!dialogueTrigger){
			dialogueTrigger = GetComponentInChildren<TriggerVolume>();
		}
		
		Messenger.AddListener("advanceDialogue", new Callback(advanceDialogue));
	}
	
	protected virtual void Start () {
		if(!world){
			world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		}
		player = world.player;
		playerModel = world.playerModel;
		pageFlip = world.pageFlip;
		mainCamera = world.mainCamera;
		
		setQuestGiverDialogue();
	}
	
	/// <summary>
	/// While this actor's page is not down, the dialogue camera is reparented here and no events or
	/// hint countdown run.
	/// </summary>
	protected virtual void Update () {		//for Location, QuestID, Quest removal, etc
		if(Input.GetButtonUp("Use")){triggerReleased = true;}
		
		newDialogueHandler();		
		
		if(!flipCheck()){
			dialogueCamera.transform.parent = transform;
			return;
		
		} else {
			interactionRadius();
			dialogueEvents();
			// After a talk ends, advanceSceneTimerReset seconds pass before scene advances and a
			// new hint marker appears.
			if(countdown){
				if(advanceSceneTimer <= 0){
					newHint = true;
					countdown = false;
					scene++;
				} else {
					advanceSceneTimer -= Time.deltaTime;
				}
			}

		}
		
	}
	
	/// <summary>
	/// bSpokenTo is true for a single frame only, cleared after all Update calls so subclasses can
	/// react to it in their own Update.
	/// </summary>
	private void LateUpdate(){
		if(bSpokenTo){
			bSpokenTo = false;
		}
	}
	
	protected virtual void setQuestGiverDialogue(){
		//each dialogue actor can be set up for a quest given
	}
	
	//Where you add your quest events
	protected virtual void dialogueEvents(){
	}
	
	private void conversation(){
		// Each Use press while the button was released shows the next line; press and release are
		// both needed to avoid skipping lines.
		if(line < dialogueMatrix[sequence][scene].Length){
			if(playerFocalPoint != null){
				playerModel.LookAt(playerFocalPoint.position);
			}
			if(Input.GetButtonDown("Use") && triggerReleased){line++; triggerReleased = false;}
		
		} else {	
			bSpokenTo = true;
			line = 0;
			world.disableCinematicMode();
			// The countdown only starts if one is not already running, so repeated talks do not
			// restart it.
			if(scene < dialogueMatrix[sequence].Length && !countdown){		//if we're not at the last scene, make it possible to receive the hint
				advanceSceneTimer = advanceSceneTimerReset;
				countdown = true;
			}
			
		}
	}
	
	private void interactionRadius(){
		
	}
	
	public void enterConversation(){
		world.enableCinematicMode(mainCamera, false);
		mainCamera.transform.position = dialogueCamera.transform.position;
		mainCamera.transform.rotation = dialogueCamera.transform.rotation;
		player.position = playerPosition.position;
		
		newObjective = false;
		newHint = false;
		
	}
	
	/// <summary>
	/// A new sequence starts at its first scene and shows the objective marker again; any running
	/// hint countdown is dropped.
	/// </summary>
	void advanceDialogue () {
		sequence++;
		scene = 0;
		newObjective = true;
		countdown = false;
	}
	
	void newDialogueHandler(){
		// The marker is hidden whenever the actor's own page is not down.
		if((bLeftPage && !pageFlip.leftDown) ||
			(!bLeftPage && !pageFlip.rightDown)){
			disableNotification();
			return;
		}
		// Materials are picked when the marker first appears, so a hint arriving while an
		// objective marker shows keeps the objective material.
		if(newObjective || newHint){
			if(!exclamationEnabled){
				enableNotification();
			}
			exclamation.transform.LookAt(mainCamera.transform.position);
		}else if(exclamationEnabled){
			disableNotification();
		}
	}
	
	bool flipCheck(){
		if(bLeftPage){
			if(pageFlip.leftDown){
				return true;
			}
			return false;
		} else {
			if(pageFlip.rightDown){
				return true;
			}
			return false;
		}
	}
	
	void enableNotification(){
		foreach(MeshRenderer ren in exclamation.GetComponentsInChildren<MeshRenderer>()){
			ren.enabled = true;
			if(newHint){
				ren.material = hintMaterial;
			} else {
				ren.material = objectiveMaterial;
			}
		}
		exclamationEnabled = true;
	
	}
	
	void disableNotification(){
		foreach(MeshRenderer ren in exclamation.GetComponentsInChildren<MeshRenderer>()){
			ren.enabled = false;
		}
		exclamationEnabled = false;
	}
	
	void OnDestroy(){
		Messenger.RemoveListener("advanceDialogue", new Callback(advanceDialogue));
	}
}
