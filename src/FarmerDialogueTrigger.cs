using UnityEngine;

// This script handles activating the farmer's dialogue when the player interacts with him

public class FarmerDialogueTrigger : TriggerVolume 
{
	private const int idle = 0;
	private const int talking = 1;
	
	
	public AudioClip[] dialogue;
	
	private int currentState = idle;
	
	public DialogueNPC npc;

	// Use this for initialization
	protected override void Start () 
    {
        base.Start();
		switchState(idle);
	}
	
	// Update is called once per frame
	protected override void Update () 
    {
        base.Update();
		// Use starts a random line. The state goes back to idle when that clip ends, and any
		// paused NPC narration resumes.
		if (currentState == idle) {
			if (activated && Input.GetButtonDown("Use")) {
				switchState(talking);
			}
		} else if (currentState == talking && !audio.isPlaying) {   //switch back to the idle state after the dialogue is played
			switchState(idle);
		}
	}
	
	private void switchState(int newState) {
		currentState = newState;
		if (newState == idle) {
			// The object name is changed to select which hint prompt is shown, so renaming these
			// strings changes the hint.
			name = "hintTrigger_USE";
            if (npc.paused)
                npc.unpause(); 
		} else if (newState == talking) {
			name = "hintTrigger_NULL";
            if (npc.audio.isPlaying)
                npc.pause();
            // Picks a random clip with an exclusive upper bound. An empty array would throw.
            audio.clip = dialogue[Random.Range(0, dialogue.Length)];
            audio.Play();
		}
	}
	
	
}
