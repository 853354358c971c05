/*
 * Overlay that, when enabled, places itself at the top centre of the main camera view, pauses the
 * object tagged "Menu" and plays its bounce clip before enabling its buttons and selecting the
 * first. Vertical input moves the selection with wrap-around, once per push: after a move, input
 * is ignored until the axis drops below 0.9 or the button is released. Back plays the bounce clip
 * backward, hides all renderers, unpauses the menu on its button 1 and disables this component.
 */
using UnityEngine;
using System.Collections;

public class OptionsMenu : MonoBehaviour {
	public MenuButton[] buttons;
	
	private bool isActive;
	private int index;
	private Menu menu;
	private MenuButton currentButtonSelection;
	private AnimationClip bounce;
	private bool triggerReleased = true;

	void OnEnable(){
		// Placed 0.003 beyond the near clip plane so it draws in front of the scene.
		transform.position = GameManager.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.95f, GameManager.mainCamera.nearClipPlane + 0.003f));
		// Cached on first enable because Appear and Disappear reassign animation.clip.
		if(bounce == null)bounce = animation.clip;
		menu = GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>();
		menu.Pause();
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
			renderer.enabled = true;
		// Brackets stay hidden until a button is selected.
		foreach(MenuButton button in buttons){
			foreach(Renderer renderer in button.brackets)
				renderer.enabled = false;
		}
		StartCoroutine(Appear());
	}

	void Update(){
		if(!isActive)
			return;
		
		if(Input.GetButtonDown("Back")){
			StartCoroutine(Disappear());
			return;
		}
		
		if(!triggerReleased){
			if(Input.GetButtonUp("Vertical"))
				triggerReleased = true;
			else if(Mathf.Abs(Input.GetAxis("Vertical")) < 0.9f)
				triggerReleased = true;
			else return;
		}
		
		if(Input.GetButtonDown("Vertical"))
			controllerSelectionCheck();
		else if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.9f)
			controllerSelectionCheck();
	}

	private void controllerSelectionCheck(){
		triggerReleased = false;
		float dir = Input.GetAxis("Vertical");
		if(currentButtonSelection != null){
			// index is tracked separately from currentButtonSelection; a positive push moves to
			// the previous button, wrapping from 0 to the last.
			if(dir > 0.0f){
				if(index == 0){
					switchSelection(buttons[buttons.Length - 1]);
					index = buttons.Length-1;
				}
				else{
					switchSelection(buttons[Mathf.Clamp(index - 1, 0, buttons.Length)]);
					index -= 1;
				}
			}
			else if(dir < 0.0f){
				if(index == buttons.Length-1){
					switchSelection(buttons[0]);
					index = 0;
				}
				else{
					switchSelection(buttons[Mathf.Clamp(index + 1, 0, buttons.Length)]);
					index += 1;
				}
			}
		}
		else if(dir > 0.0f){
			switchSelection(buttons[buttons.Length - 1]);
		}
		else if(dir < 0.0f){
			switchSelection(buttons[0]);
		}
	}

	/// <summary>
	/// Unlike Menu.switchSelection there is no null handling and no delay timer; rate limiting
	/// comes from triggerReleased.
	/// </summary>
	public void switchSelection(MenuButton newSelection){
		if(currentButtonSelection != null){
			currentButtonSelection.selected = false;
		}

		currentButtonSelection = newSelection;
		newSelection.selected = true;
	}

	
	private IEnumerator Appear(){
		animation[bounce.name].normalizedTime = 0.0f;
        animation[bounce.name].speed = 1.0f;
        animation.clip = bounce;
        animation.Play();
		// Input stays off until the clip's full length has passed.
		yield return new WaitForSeconds(animation[bounce.name].length);
		foreach(MenuButton button in buttons)
			button.enabled = true;
		switchSelection(buttons[0]);
		index = 0;
		triggerReleased = true;
		animation.Stop();
		isActive = true;
	}

	public IEnumerator Disappear(){
		isActive = false;
		foreach(MenuButton button in buttons){
			button.enabled = false;
			foreach(Renderer bracket in button.brackets)
				bracket.enabled = false;
		}
		animation[bounce.name].normalizedTime = 1.0f;
        animation[bounce.name].speed = -1.0f;
        animation.clip = bounce;
        animation.Play();
		yield return new WaitForSeconds(animation[bounce.name].length);
		animation.Stop();
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
			renderer.enabled = false;
		// The paused menu must have at least two buttons for index 1.
		menu.Unpause(1);
		enabled = false;
	}
}
