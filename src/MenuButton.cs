/*
 * A menu entry run as an up/over/down state machine from flags its Menu sets. Each frame it moves
 * up→over when selected, over→up when deselected, over→down on a select press and down→up on
 * release, and the release calls chosenHandler, which subclasses override. switchState shows or
 * hides the bracket renderers and plays the hover or choose sound through an AudioSource added in
 * Start.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour{
	public Renderer[] brackets;
	public const int UP_STATE = 0;
	public const int OVER_STATE = 1;
	public const int DOWN_STATE = 2;
	public bool selected;
	public bool down;
	private bool mouseControl;
	protected Menu menu;
	protected bool canChoose = true;
	protected bool chosen;
	private int mCurrentState;

	public int currentState{
		get{return mCurrentState;}
	}

	private AudioClip menuOverSound, menuSelectSound;

	void Awake(){
		// With no brackets assigned, the button's own renderer is toggled as its highlight.
		if(brackets.Length < 1)
			brackets = new Renderer[]{renderer};
	}

	protected virtual void Start () {    
		gameObject.AddComponent<AudioSource>();
	    audio.rolloffMode = AudioRolloffMode.Linear;
	    audio.playOnAwake = false;
	    menuOverSound = GameManager.audioAssets.menuOver;
	    menuSelectSound = GameManager.audioAssets.menuSelect;
		switchState(UP_STATE);
	}
	
	public void setMenu(Menu currentMenu){
		menu = currentMenu;
	}
	
	void Update () {
		controlCheck();
		if(mCurrentState == UP_STATE){
			if(selected){
				switchState(OVER_STATE);
			}
		}
		else if(mCurrentState == OVER_STATE){
			if(!selected){
				switchState(UP_STATE);
			}
			else if(chosenCheck() && canChoose){
				switchState(DOWN_STATE);
			}
			// Called every frame in the over state, including the frame the button goes down.
			selectedHandler();
		}
		else if(mCurrentState == DOWN_STATE){
			// Menu reads down to freeze selection while the button is held.
			if(!down){
				down = true;
			}
			triggerReleaseCheck();
		}
	}

	public void switchState(int newState){
		mCurrentState = newState;
		
		if(newState == OVER_STATE){
			foreach(Renderer renderer in brackets)
				renderer.enabled = true;
		}
		else if(newState == UP_STATE){
			foreach(Renderer renderer in brackets)
				renderer.enabled = false;
		}
		
		// chosen is set only just before a release switches to UP, so the select sound plays once
		// per choice; the hover sound is skipped while any clip is still playing.
		if(chosen){
			if(newState == UP_STATE){
				audio.clip = menuSelectSound;
				audio.Play();
				chosen = false;
			}
		}
		else if(newState == OVER_STATE && !audio.isPlaying) {
			audio.clip = menuOverSound;
			audio.Play();
		}
	}

	/// <summary>
	/// Only the frame the button is pressed counts: Fire1 under mouse control, otherwise Select.
	/// </summary>
	private bool chosenCheck(){
		if(mouseControl){
			if(Input.GetButtonDown("Fire1")){
				return true;
			}
			else{
				return false;
			}
		}
		else{
			if(Input.GetButtonDown("Select")){
				return true;
			}
			else{
				return false;
			}
		}
	}
	
	private void triggerReleaseCheck(){
		if(mouseControl && Input.GetButtonUp("Fire1")){
			chosen = true;
			switchState(UP_STATE);
			down = false;
			chosenHandler();
		}
		else if(Input.GetButtonUp("Select")){
			chosen = true;
			switchState(UP_STATE);
			down = false;
			chosenHandler();
		}
	}

	
	/// <summary>
	/// Any axis movement above 0.1 hands control back from mouse to controller.
	/// </summary>
	private void controlCheck(){	
		if(mouseControl){
			if(Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f || Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f){
				mouseControl = false;
			}
		}
	}

	protected virtual void chosenHandler(){}
	protected virtual void selectedHandler(){}
}
