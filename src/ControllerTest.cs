/*
 * Every fifth frame, moves GameManager between KEYBOARD and CONTROLLER: an axis pushed past 0.5
 * with none of its keys held, or a joystick axis, means CONTROLLER; that axis with a key held, or
 * mouse movement past 0.5, means KEYBOARD.
 */
using UnityEngine;

public class ControllerTest : MonoBehaviour {

	void Update(){
		// Only frames whose count is a multiple of five are checked, such as 10 and 15, so input
		// lasting under five frames can be missed.
		if(Time.frameCount % 5 != 0) return;
		if(GameManager.inputDevice == GameManager.KEYBOARD){
			if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.5f){
				
				if(!Input.GetKey(KeyCode.W) &&
					!Input.GetKey(KeyCode.S) &&
					!Input.GetKey(KeyCode.UpArrow) &&
					!Input.GetKey(KeyCode.DownArrow)){
					
					GameManager.switchInputDevice(GameManager.CONTROLLER);
				}
			} else if(Mathf.Abs(Input.GetAxis("Horizontal")) > 0.5f){
				if(!Input.GetKey(KeyCode.D) &&
					!Input.GetKey(KeyCode.A) &&
					!Input.GetKey(KeyCode.RightArrow) &&
					!Input.GetKey(KeyCode.LeftArrow)){
					GameManager.switchInputDevice(GameManager.CONTROLLER);
				}
			} else if(Mathf.Abs(Input.GetAxis("Joystick X")) > 0.5f || 
					Mathf.Abs(Input.GetAxis("Joystick Y")) > 0.5f){
				GameManager.switchInputDevice(GameManager.CONTROLLER);		
			}
		} else if(GameManager.inputDevice == GameManager.CONTROLLER){
			if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.5f){
				
				if(Input.GetKey(KeyCode.W) ||
					Input.GetKey(KeyCode.S) ||
					Input.GetKey(KeyCode.UpArrow) ||
					Input.GetKey(KeyCode.DownArrow)){
					
					GameManager.switchInputDevice(GameManager.KEYBOARD);
				}
			} else if(Mathf.Abs(Input.GetAxis("Horizontal")) > 0.5f){
				if(Input.GetKey(KeyCode.D) ||
					Input.GetKey(KeyCode.A) ||
					Input.GetKey(KeyCode.RightArrow) ||
					Input.GetKey(KeyCode.LeftArrow)){
					GameManager.switchInputDevice(GameManager.KEYBOARD);
				}
			} else if(	Mathf.Abs(Input.GetAxis("Mouse X")) > 0.5f || 
						Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.5f){
				
				GameManager.switchInputDevice(GameManager.KEYBOARD);
			}
		}
	}
}
