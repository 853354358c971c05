/*
 * Drives an animated menu whose buttons read the selected flag it sets. Awake hands the menu to
 * each button, caches its "open" and "close" clips and subscribes transition to TRANSITION_IN,
 * which Start broadcasts after moving the main camera to the menu camera's pose. The first
 * transition plays the open clip backward to bring the menu in, or the close clip backward when
 * GameManager.reverseTransition is set. Once that clip ends, Update marks the menu opened, selects
 * the start button and then steps the selection with the axes. A second transition plays the
 * outro, after which Update destroys the component and OnDestroy removes the menu's objects.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	public bool horizontalMenu;
	public int startButtonIndex;
	public bool isActive = true;
	public bool allowActivateButtons = true;
	public MenuButton[] menuButtons;

	protected bool mAllowOpen = true;
	private MenuButton currentButtonSelection;
	/// <summary>
	/// Seconds to wait after each selection change before the axis can move it again, so a held
	/// stick steps once per 0.25 s instead of once per frame.
	/// </summary>
	private float selectionDelayTimerReset = 0.25f;
	/// <summary>
	/// Set by the first transition call; Update needs it together with !opened to tell a finished
	/// intro from an intro that never started.
	/// </summary>
	private bool openAnimStarted;
	protected bool playAudio = true;
	protected bool mOverrideCameraStartPosition = false;
	protected AnimationClip openAnim, closeAnim;
	protected Camera menuCamera;
	protected bool opened, buttonsActive;
	private float selectionDelayTimer;
	
	public bool allowOpen {
		get { return mAllowOpen; }
		set { mAllowOpen = value; }
	}
	
	public bool overrideCameraStartPosition {
		get { return mOverrideCameraStartPosition; }
		set { mOverrideCameraStartPosition = value; }
	}


	public AnimationClip openAnimation{
		get{ return openAnim;}
	}



	public AnimationClip closeAnimation{
		get{ return closeAnim;}
	}



	public bool menuOpen{
		get{ return opened;}
	}

	protected virtual void Awake(){
		if(!GameManager.firstLevelLoaded)GameManager.firstLevelLoaded = true;
		if(menuButtons.Length > 0){
			foreach(MenuButton button in menuButtons){
				button.setMenu(this);
			}
		}
		// Clips are looked up by name, and transition indexes the animation states by these clips'
		// names.
		openAnim = animation.GetClip("open");
		closeAnim = animation.GetClip("close");
        
        // Only the first menu captures Camera.main; it disables its PlayerCamera and moves the
        // child audio listener onto the camera pose.
        if(!GameManager.mainCamera){
            GameManager.mainCamera = Camera.main;
            Camera.main.GetComponent<PlayerCamera>().enabled = false;
            GameManager.audioListener = Camera.main.GetComponentInChildren<AudioListener>();
            GameManager.audioListener.transform.position = GameManager.mainCamera.transform.position;
            GameManager.audioListener.transform.rotation = GameManager.mainCamera.transform.rotation;
        }
		// Registered in Awake so the broadcast at the end of Start already reaches this menu.
		Messenger.AddListener(ListenerNames.TRANSITION_IN, transition);
	}

	protected virtual void Start(){
	    Screen.lockCursor = true;
        if(GameManager.commonAssets.pauseMenu.enabled)GameManager.commonAssets.pauseMenu.enabled = false;
        
		menuCamera = GameManager.commonAssets.menuCamera;
        menuCamera.enabled = false;

		// A subclass sets mOverrideCameraStartPosition to keep the current camera pose instead.
		if(!mOverrideCameraStartPosition){
			GameManager.mainCamera.transform.position = menuCamera.transform.position;
	        GameManager.mainCamera.transform.rotation = menuCamera.transform.rotation;
		}

		if(playAudio){
	        gameObject.AddComponent<AudioSource>();
	        audio.rolloffMode = AudioRolloffMode.Linear;
		}
		if(GameManager.commonAssets.guiCamera){
			foreach(Renderer renderer in GameManager.commonAssets.guiCamera.GetComponentsInChildren<Renderer>()){
				renderer.enabled = false;
			}
		}
		Messenger.Broadcast(ListenerNames.TRANSITION_IN);
	}

	/// <summary>
	/// Starting at normalizedTime 1 with speed -1 plays a clip from its end back to its start.
	/// While not yet opened this runs the intro; once opened it plays the other clip forward as the
	/// outro. It does nothing while allowOpen is false.
	/// </summary>
	public virtual void transition(){
		if(!mAllowOpen)
			return;

		if(!opened){
			if(!GameManager.reverseTransition){
				animation[openAnim.name].normalizedTime = 1.0f;
		        animation[openAnim.name].speed = -1.0f;
		        animation.clip = openAnim;
		        animation.Play();
			}
			else{
				animation[closeAnim.name].normalizedTime = 1.0f;
		        animation[closeAnim.name].speed = -1.0f;
		        animation.clip = closeAnim;
		        animation.Play();
			}
			openAnimStarted = true;
		}
		else if(!GameManager.reverseTransition){
			animation[closeAnim.name].normalizedTime = 0f;
	        animation[closeAnim.name].speed = 1.0f;
	        animation.clip = closeAnim;
	        animation.Play();
		}
		else{
			animation[openAnim.name].normalizedTime = 0f;
	        animation[openAnim.name].speed = 1.0f;
	        animation.clip = openAnim;
	        animation.Play();
		}
	}

	protected virtual void Update(){
		if(!isActive)
			return;

		if(opened && animation.clip != null){
			if(!animation.isPlaying){
				Destroy(this);
	        }
			else if(buttonsActive){
				buttonsActive = false;
			}

			if(currentButtonSelection != null){
				currentButtonSelection.selected = false;
			}
		}
		if(!opened && !animation.isPlaying && openAnimStarted){
			opened = true;
			animation.clip = null;
		}

		// Runs once, because allowActivateButtons is cleared here; startButtonIndex must be a
		// valid index.
		if(allowActivateButtons && opened){
			allowActivateButtons = false;
			buttonsActive = true;
			if(menuButtons.Length > 0)switchSelection(menuButtons[startButtonIndex]);
		}
		if(!buttonsActive || menuButtons.Length == 0)
			return;

		// While the current button is held down, the selection stays frozen.
		if(currentButtonSelection != null && currentButtonSelection.down)
			return;
		if(selectionDelayTimer > 0.0f){
			selectionDelayTimer -= Time.deltaTime;
			return;
		}

		if(horizontalMenu && Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f){
			controllerSelectionCheck("Horizontal");
		}
		else if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f){
			controllerSelectionCheck("Vertical");
		}
	}

	/// <summary>
	/// Selects the button whose own transform was hit by the ray from menuCamera through the mouse;
	/// a hit on a child collider selects nothing.
	/// </summary>
	private void mouseRayCheck(){
		Ray ray = menuCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo)){
			foreach(MenuButton button in menuButtons){
				if(hitInfo.transform == button.transform){
					switchSelection(button);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// switchSelection(null) only clears the highlight; currentButtonSelection still refers to the
	/// old button.
	/// </summary>
	public void Pause() {
	    isActive = false;
	    switchSelection(null);
	}
	
	/// <summary>
	/// i must index menuButtons.
	/// </summary>
	public void Unpause(int i) {
	    isActive = true;
	    switchSelection(menuButtons[i]);
	}

	/// <summary>
	/// A positive axis moves to the previous index and a negative one to the next, wrapping at both
	/// ends: with 3 buttons at index 0, pushing positive selects index 2. With no current
	/// selection, a positive push picks the last button, otherwise the first.
	/// </summary>
	private void controllerSelectionCheck(string axis){
		if(currentButtonSelection != null){
			if(Input.GetAxis(axis) > 0.1f){
				int index = System.Array.IndexOf(menuButtons, currentButtonSelection);
				if(index == 0){
					switchSelection(menuButtons[menuButtons.Length-1]);
				}
				else{
					switchSelection(menuButtons[index-1]);
				}
			}
			else if(Input.GetAxis(axis) < -0.1f){
				int index = System.Array.IndexOf(menuButtons, currentButtonSelection);
				if(index == menuButtons.Length-1){
					switchSelection(menuButtons[0]);
				}
				else{
					switchSelection(menuButtons[index+1]);
				}
			}
		}
		else if(Input.GetAxis(axis) > 0.1f){
			switchSelection(menuButtons[menuButtons.Length-1]);
		}
		else if(Input.GetAxis(axis) < 0.1f){
			switchSelection(menuButtons[0]);
		}
	}

	/// <summary>
	/// The old highlight is cleared before the null check, so passing null simply deselects; every
	/// real change restarts the delay timer.
	/// </summary>
	public void switchSelection(MenuButton newSelection){
		if(currentButtonSelection != null){
			currentButtonSelection.selected = false;
		}

		if(newSelection == null)
			return;

		currentButtonSelection = newSelection;
		newSelection.selected = true;
		selectionDelayTimer = selectionDelayTimerReset;
	}

	/// <summary>
	/// Removing the listener keeps later broadcasts from reaching a destroyed menu; a parent object
	/// is destroyed so the whole menu hierarchy goes with it.
	/// </summary>
	protected virtual void OnDestroy(){
		Messenger.RemoveListener(ListenerNames.TRANSITION_IN, transition);
		if(transform.parent != null)
			Destroy(transform.parent.gameObject);
		else
			Destroy(gameObject);
	}
}
