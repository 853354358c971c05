/*
 * A slider for horizontal camera sensitivity: while the button is selected, left or right input
 * moves the value in 0.1 steps within 0 to 0.9, sends it to the player camera and scrolls the
 * slider texture to match, waiting a short delay between steps.
 */
using UnityEngine;

public class HorizontalSensitivityButton : MenuButton {
	
	public Renderer slider;
	
	float currentOffset;
	float maxOffset = 0.9f;
	float minOffset = 0f;
	float offsetStep = 0.1f;
	float slideTimerReset = 0.8f;
	float slideTimer = 0.8f;
	PlayerCamera playerCamera;
	
	protected override void Start() {
		base.Start();
		playerCamera = GameManager.mainCamera.GetComponent<PlayerCamera>();
		canChoose = false;
		currentOffset = 0.5f;
		slider.material.mainTextureOffset = new Vector2(0, currentOffset);
		slideTimerReset = slideTimer;
		// slideTimerReset keeps the starting 0.8, and the timer starts at zero so the first press
		// moves the slider at once.
		slideTimer = 0f;
	}
	
	protected override void selectedHandler ()
	{
		float horizontalInput = Input.GetAxis("Horizontal");
		if(slideTimer <= 0) {
			if(GameManager.inputDevice==GameManager.KEYBOARD) {
				// Keyboard input steps on any nonzero axis value, while the gamepad branch below
				// needs the stick past half.
				if(Mathf.Abs(horizontalInput) > 0.0000005f) {
					// Example: from 0.5, a press right gives 0.6; nine presses from 0 stop at 0.9.
					currentOffset = Mathf.Clamp (currentOffset + offsetStep * Mathf.Sign (horizontalInput), minOffset, maxOffset);
					playerCamera.setHorizontalSensitivity(currentOffset);
					slider.material.mainTextureOffset = new Vector2(0, currentOffset);
					slideTimer = slideTimerReset*Time.timeScale;
				}
			}
			else
			{
				if(Mathf.Abs (horizontalInput) > 0.5f) {
					currentOffset = Mathf.Clamp (currentOffset + offsetStep * Mathf.Sign (horizontalInput), minOffset, maxOffset);
					playerCamera.setHorizontalSensitivity(currentOffset);
					slider.material.mainTextureOffset = new Vector2(0, currentOffset);
					slideTimer = slideTimerReset*Time.timeScale;
				}
			}
		}
		if(Time.timeScale < 0.5f)
		{
			// Time.deltaTime is scaled, so dividing by timeScale gives real frame time; at the
			// pause scale of 5e-5 the timer is set to 4e-5, and at 60 fps each frame removes about
			// 6.7e-6, so the next step comes about six frames later.
			slideTimer -= Time.deltaTime/Time.timeScale/2500;
		}
		else
		{
			slideTimer -= Time.deltaTime*5;
		}
	}
}
