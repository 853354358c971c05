/*
 * Turns its object into an invisible trigger on the Ignore Raycast layer (layer 2) and renames it
 * to mark which hint it gives.
 */
using UnityEngine;

public class HintTriggerVolume : MonoBehaviour 
{
	public bool jump;
	public bool rightFlip;
	public bool leftFlip;
	public bool use = true;

	void Start()
	{
		collider.isTrigger = true;
		
		if (renderer)
		{
			renderer.enabled = false;
		}
		
		gameObject.layer = 2;

		// The flags are checked in the order use, jump, rightFlip; with none of them set the name
		// falls to LEFTFLIP.
		if (use)
		{
			transform.name = "hintTrigger_USE";
		}
		else if (jump)
		{
			transform.name = "hintTrigger_JUMP";
		}
		else if (rightFlip)
		{
			transform.name = "hintTrigger_RIGHTFLIP";
		}
		else
		{
			transform.name = "hintTrigger_LEFTFLIP";
		}
	}
}
