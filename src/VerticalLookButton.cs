/*
 * A menu checkbox that turns vertical look on or off on the player camera each time it is chosen,
 * showing the state by offsetting the checkbox texture.
 */
using UnityEngine;

public class VerticalLookButton : MenuButton {
	
	public Renderer checkbox;
	
	Vector2 uncheckedOffset = Vector2.zero;
	Vector2 checkedOffset = new Vector2(0f, 0.5f);
	bool check;
	PlayerCamera playerCamera;
	
	protected override void Start() {
		base.Start();
		playerCamera = GameManager.mainCamera.GetComponent<PlayerCamera>();
	}

	protected override void chosenHandler() {
		if(check) // Is true
		{
			checkbox.material.mainTextureOffset = uncheckedOffset;
		}
		else
		{
			checkbox.material.mainTextureOffset = checkedOffset;
		}
		// The flag flips before the call, so the camera gets the new state; the first choice turns
		// vertical look on.
		check = !check;
		playerCamera.setVerticalLook(check);
	}
}
