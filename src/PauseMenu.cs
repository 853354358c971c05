/*
 * Runs the in-game pause menu. A Start press broadcasts Pause, which slows time to 5e-5, blocks
 * player input and brings in the pause page; Back or a button choice plays the bounce animation
 * backwards and then resumes play, restarts the level or returns to the main menu. The pause list
 * and the control list swap through switchMenu, which reverses the old page's animation and then
 * plays the new one. Update works as a small state machine: while a transition flag is set it only
 * watches animation progress, and otherwise it reads input and moves the selection with
 * wrap-around.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMenu : MonoBehaviour {
	
	/// <summary>
	/// Page keys stored in currentMenu; an empty string there means no page has been shown since
	/// the last pause.
	/// </summary>
	public const string PAUSE_MENU = "pause";
	public const string CONTROL_LIST = "controls";

	public Transform pauseTransform;
	public Transform controlListTransform;
	
	/// <summary>
	/// Set by the restart and main-menu buttons before they call backToGame; read and cleared once
	/// the closing animation ends, with restart checked first.
	/// </summary>
	public bool restart;
	public bool mainMenu;
	
	private bool mPaused = false;
	
	/// <summary>
	/// switchMenu can set both out and in; Update finishes the out transition before it looks at
	/// the in one.
	/// </summary>
	private bool menuTransitioningIn;
	private bool menuTransitioningOut;
	private bool menuTransitionBackToGame;
	/// <summary>
	/// Animation speeds are divided by Time.timeScale, so clips keep the same real-time pace while
	/// the game is slowed.
	/// </summary>
	private float animRate = 2f;
	/// <summary>
	/// Cleared by each navigation step and set again once vertical input is released or falls below
	/// 0.9, so a held stick moves one button per push.
	/// </summary>
	private bool triggerReleased = true;
	private string currentMenu = string.Empty;
	private AnimationClip pauseBounceAnim;
	private AnimationClip controlBounceAnim;
	private Animation currentAnimationSource;
	private Animation prevAnimationSource;
	
	/// <summary>
	/// Buttons of the page now showing, in navigation order; switchMenu replaces the list each
	/// time.
	/// </summary>
	private List<MenuButton> currentMenuButtons = new List<MenuButton>();
	private List<Renderer> currentMenuRenderers = new List<Renderer>();
	private List<Renderer> prevMenuRenderers = new List<Renderer>();
	
	public MenuButton[] pauseMenuButtons;
	public MenuButton[] controlListButtons;
	
	private MenuButton currentButtonSelection;
	
	public bool paused
	{
		get{
			return mPaused;
		}
		set{
			mPaused = value;
		}
	}
	
	void Start() {
		// Every menu renderer and button starts hidden and disabled; only switchMenu and the out
		// transition turn them back on.
		Renderer[] allMenuRenderers = GetComponentsInChildren<Renderer> ();
		foreach(Renderer rend in allMenuRenderers) {
			rend.enabled = false;
		}
		foreach(MenuButton button in pauseMenuButtons) {
			button.enabled = false;
		}
		foreach(MenuButton button in controlListButtons) {
			button.enabled = false;
		}
		Messenger.AddListener ("Pause", enterPauseMenu);
		Messenger.AddListener ("Unpause", backToGame);
		pauseBounceAnim = pauseTransform.animation.clip;
		controlBounceAnim = pauseTransform.animation.clip;
		// Puts each page at the horizontal centre and 95% of screen height, just past the parent
		// camera's near clip plane; Update repeats this every frame.
		pauseTransform.position = transform.parent.camera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*.95f, transform.parent.camera.nearClipPlane+0.003f));
		controlListTransform.position = transform.parent.camera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*.95f, transform.parent.camera.nearClipPlane+0.003f));
		Screen.lockCursor = true;

		// Seeded with the pause page so Update's animation checks have a source before the first
		// pause.
		currentAnimationSource = pauseTransform.animation;
		prevAnimationSource = pauseTransform.animation;
		currentMenuRenderers.AddRange(pauseTransform.GetComponentsInChildren<Renderer>());
	}
	
	void	Update() {
		pauseTransform.position = transform.parent.camera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*.95f, transform.parent.camera.nearClipPlane+0.003f));
		controlListTransform.position = transform.parent.camera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*.95f, transform.parent.camera.nearClipPlane+0.003f));
		if (menuTransitionBackToGame) {
			// With negative speed the normalized time falls from 1 towards 0, and below 0.025 the
			// page counts as closed.
			if (currentAnimationSource[currentAnimationSource.clip.name].normalizedTime < 0.025f) {
				menuTransitionBackToGame = false;
				foreach (Renderer rend in currentMenuRenderers) {
					rend.enabled = false;
				}
				Time.timeScale = 1f;
				mPaused = false;
				currentAnimationSource.Stop();
				// Only one follow-up runs: restart, else main menu, else the player simply gets
				// input back.
				if(restart)
				{
					GameManager.firstLevelLoaded = false;
					GameManager.mainCamera.transform.position = GameManager.transitionCameraDefaultPosition;
					GameManager.mainCamera.transform.eulerAngles = GameManager.transitionCameraDefaultRotation;
					Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
					if(GameManager.mainCamera.transform.parent != GameManager.commonAssets.transform)
					{
						GameManager.mainCamera.transform.parent = GameManager.commonAssets.transform;
					}
					GameManager.hardLoadNewLevel(GameManager.currentScene);
					restart = false;
				}
				else if (mainMenu)
				{
					Destroy (GameManager.currentWorld.player.gameObject);
					GameManager.mainCamera.transform.position = GameManager.transitionCameraDefaultPosition;
					GameManager.mainCamera.transform.eulerAngles = GameManager.transitionCameraDefaultRotation;
					Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
					if(GameManager.mainCamera.transform.parent != GameManager.commonAssets.transform)
					{
						GameManager.mainCamera.transform.parent = GameManager.commonAssets.transform;
					}
					mainMenu = false;
					GameManager.levelToMenuTransition(GameManager.menuList.mainMenuWithoutBook, true);		
				}
				else
				{
					GameManager.currentWorld.enablePlayerInput();
				}
			}
			// Returning here keeps navigation input from being read during a transition.
			return;
		} else if (menuTransitioningOut) {
			// The old page has played back to near 0; only now is it hidden and the new page shown
			// and started.
			if (prevAnimationSource[prevAnimationSource.clip.name].normalizedTime < 0.025f) {
				menuTransitioningOut = false;
				prevAnimationSource.Stop();
				currentAnimationSource.Play();
				foreach(Renderer rend in prevMenuRenderers) {
					rend.enabled = false;
				}
				foreach(Renderer rend in currentMenuRenderers) {
					rend.enabled = true;
				}
				foreach (MenuButton button in currentMenuButtons) {
					button.enabled = true;
					foreach(Renderer rend in button.brackets) {
						rend.enabled = false;
					}
				}
			}
			return;
		} else if (menuTransitioningIn) {
			// The forward clip is near its end, so the first button of the page gets the
			// selection.
			if (currentAnimationSource[currentAnimationSource.clip.name].normalizedTime > 0.975f) {
				menuTransitioningIn = false;
				switchSelection(currentMenuButtons[0]);
				currentAnimationSource.Stop();
			}
			return;
		}
		
		if (!mPaused) {
			if(Input.GetButtonDown("Start")) {
				Messenger.Broadcast("Pause");
			}
		} else {
			if(Input.GetButtonDown("Back")) {
				// Back closes the menu from the pause page and goes from the control list back to
				// the pause page.
				if(currentMenu == PAUSE_MENU)
				{
					Messenger.Broadcast("Unpause");
				}
				else if(currentMenu == CONTROL_LIST)
				{
					switchMenu(PAUSE_MENU);
				}
			} //back button
			// Navigation is ignored while either page animation plays, while the page has no
			// buttons and while the selected button reports down.
			if(currentAnimationSource.isPlaying || prevAnimationSource.isPlaying)
			{return;}
			if(currentMenuButtons.Count == 0) { return;}
			if(currentButtonSelection != null && currentButtonSelection.down)
			{return;}
			// Example: a stick still held at -1 after a step keeps returning here until it eases
			// below 0.9 or the button is released.
			if(!triggerReleased) {
				if(Input.GetButtonUp ("Vertical")) { triggerReleased = true;}
				else if(Mathf.Abs (Input.GetAxis("Vertical")) < 0.9f) { triggerReleased = true;}
				else return;
			}
			// GetButtonDown catches a fresh press, and the axis check catches analog sticks pushed
			// past 0.9.
			if (Input.GetButtonDown("Vertical")) {
				controllerSelectionCheck();
			} else if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.9f) {
				controllerSelectionCheck();
			}
		}
	}
	
	void enterPauseMenu() {
		// Time is slowed almost to a stop rather than to zero, which keeps the divisions by
		// Time.timeScale finite.
		Time.timeScale = 5e-5f;
		triggerReleased = true;
		// Resets every child button, including any left selected by the previous pause.
		foreach (MenuButton but in GetComponentsInChildren<MenuButton>()) {
			but.selected = false;
			but.enabled = false;
		}
		// Empty marks the next page as the first, so switchMenu shows it at once with no out
		// transition.
		currentMenu = string.Empty;
		prevAnimationSource = pauseTransform.animation;
		mPaused = true;
		switchMenu(PAUSE_MENU);
		
		// The null check allows pausing when no world is loaded.
		if(GameManager.currentWorld != null) {
			GameManager.currentWorld.disablePlayerInput(true,true,true);
		}
	}
	
	/// <summary>
	/// Called by the Unpause message and by buttons; it only starts the reverse animation, and
	/// Update carries out the follow-up once the clip is back near 0.
	/// </summary>
	public void backToGame() {
		foreach (MenuButton button in currentMenuButtons) {
			button.enabled = false;
		}
		if (currentButtonSelection != null) { currentButtonSelection.selected = false;}
		currentButtonSelection = null;
		// Example: at timeScale 5e-5 and animRate 2 the speed is -1/5e-5*2 = -40000, which is -2
		// in real time, so the clip runs from 1 back to 0 in about half a second.
		pauseTransform.animation[pauseBounceAnim.name].speed = -1/Time.timeScale*animRate;
		pauseTransform.animation[pauseBounceAnim.name].normalizedTime = 1;
		pauseTransform.animation.Play ();
		menuTransitionBackToGame = true;
	}

	/// <summary>
	/// If a page is showing, its buttons are turned off and its clip is set to play backwards while
	/// menuTransitioningOut waits; the new page's lists, source and forward speed are prepared now
	/// but, except for the first page, played only after Update ends the out transition.
	/// </summary>
	public void switchMenu(string newMenu) {
		bool initial = false;
		if (currentMenu != string.Empty) {
			foreach (MenuButton button in currentMenuButtons) {
				button.enabled = false;
			}
			prevAnimationSource = currentAnimationSource;
			prevMenuRenderers = new List<Renderer>();
			// prevMenuRenderers now holds the outgoing page's list, and currentMenuRenderers gets
			// a new list below, so the two stay separate.
			prevMenuRenderers = currentMenuRenderers;
			if (currentMenu == PAUSE_MENU) {
				pauseTransform.animation[pauseBounceAnim.name].speed = -1/Time.timeScale*animRate;
				pauseTransform.animation[pauseBounceAnim.name].normalizedTime = 1;
			}
			else if(currentMenu == CONTROL_LIST) {
				controlListTransform.animation[controlBounceAnim.name].speed = -1/Time.timeScale*animRate;
				controlListTransform.animation[controlBounceAnim.name].normalizedTime = 1;
			}
			prevAnimationSource.Play ();
			menuTransitioningOut = true;
		} else { 
			initial = true; 
		}
		currentMenu = newMenu;
		currentMenuRenderers = new List<Renderer>();
		currentMenuButtons = new List<MenuButton>();
		// A name that matches no page leaves both lists empty and keeps the previous animation
		// source.
		if(currentMenu == PAUSE_MENU) {
			currentMenuRenderers.AddRange(pauseTransform.GetComponentsInChildren<Renderer>());
			currentMenuButtons.AddRange(pauseMenuButtons);
			currentAnimationSource = pauseTransform.animation;
			pauseTransform.animation[pauseBounceAnim.name].speed = 1/Time.timeScale*animRate;
			pauseTransform.animation[pauseBounceAnim.name].normalizedTime = 0;
		} else if(currentMenu == CONTROL_LIST) {
			currentMenuRenderers.AddRange(controlListTransform.GetComponentsInChildren<Renderer>());
			currentMenuButtons.AddRange(controlListButtons);
			currentAnimationSource = controlListTransform.animation;
			controlListTransform.animation[controlBounceAnim.name].speed = 1/Time.timeScale*animRate;
			controlListTransform.animation[controlBounceAnim.name].normalizedTime = 0;
		}
		menuTransitioningIn = true;
		// First page after a pause: there is nothing to animate out, so it is shown and played at
		// once.
		if (initial) {
			foreach (Renderer rend in currentMenuRenderers) {
				rend.enabled = true;
			}
			foreach (MenuButton button in currentMenuButtons) {
				button.enabled = true;
				foreach(Renderer rend in button.brackets) {
					rend.enabled = false;
				}
			}
			currentAnimationSource.Play ();
		}
	}
	
	/// <summary>
	/// Up moves to the previous button and down to the next, wrapping at both ends; with nothing
	/// selected, up picks the last button and down the first.
	/// </summary>
	void controllerSelectionCheck() {
			//release all triggerInput
			triggerReleased = false;
			float verticalInput = Input.GetAxis("Vertical");
			if(currentButtonSelection != null) {	
				// an existing control
				// Check for vertical joystick movement
				if(verticalInput>0) {
					// Example: with three buttons and the first selected, up wraps to index 2;
					// from index 1 it goes to 0.
					int buttonListPosition = currentMenuButtons.IndexOf(currentButtonSelection);
					if(buttonListPosition == 0)
					{switchSelection(currentMenuButtons[currentMenuButtons.Count-1]);}
					else
					{switchSelection(currentMenuButtons[Mathf.Clamp(buttonListPosition-1,0,currentMenuButtons.Count)]);}
				}
				else if(verticalInput<0) {
					int buttonListPosition = currentMenuButtons.IndexOf(currentButtonSelection);
					if(buttonListPosition == currentMenuButtons.Count-1)
					{switchSelection(currentMenuButtons[0]);}
					else
					{switchSelection(currentMenuButtons[Mathf.Clamp(buttonListPosition+1,0,currentMenuButtons.Count)]);}
				}
			}
			else if(verticalInput>0) {
				switchSelection(currentMenuButtons[currentMenuButtons.Count-1]);
			}
			else if(verticalInput<0) {
				switchSelection(currentMenuButtons[0]);
			}
	}
	
	/// <summary>
	/// The old button is deselected first, so choosing the same button again leaves it selected.
	/// </summary>
	public void switchSelection(MenuButton newSelection) {
		if(currentButtonSelection!=null) {
			currentButtonSelection.selected = false;
		}
		currentButtonSelection = newSelection;
		newSelection.selected = true;
	}
	
	/// <summary>
	/// Unregisters the pause listeners so later broadcasts do not reach a destroyed menu.
	/// </summary>
	void OnDestroy() {
		Messenger.RemoveListener ("Pause", enterPauseMenu);
		Messenger.RemoveListener ("Unpause", backToGame);
	}
}
