/*
 * Resets a played bridge after the right page has been flipped and then laid down again.
 * rightFlipped arms the flag, and a later rightDown frame clears it and calls reset.
 */
using UnityEngine;

public class ResetBridge : MonoBehaviour 
{
	private InteractiveObject bridge;
	private PageFlip pageFlip;
	private bool reset;
	
	void Start ()
	{
        pageFlip = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>().pageFlip;
		bridge = GetComponent<InteractiveObject>();	
	}
	
	void Update () 
	{
		if(!bridge.played)
			return;
			
		if(pageFlip.rightFlipped)
		{
			reset = true;
		}
		else if (pageFlip.rightDown && reset)
		{
			reset = false;
			bridge.reset();
		}
	}
}
