/*
 * Runs the final door as a choice scene on top of OutDoor. On the first trigger it freezes the
 * player at the start point, snaps the main camera to the decision camera's pose, reverses the
 * NPC's animation, hides its text and, half a second later, plays the decision camera's animation.
 * beginRendererFade then fades in three decision renderers one after another and opens selection.
 * Update records stay or leave from the input, restores the camera and only then runs OutDoor's
 * door handling. transitionOut closes the door and starts the cinematic for the recorded choice.
 */
using UnityEngine;
using System.Collections;

public class FinalDoor : OutDoor
{
    
    public DialogueNPC npc;
    public Transform npcTransform;
    public FinalNpc finalNPC;
    
    public Transform decisionCamera;
    
    private Vector3 decCamStartPos;
    private Quaternion decCamStartRot;
    
    const int stay = 0;
    const int leave = 1;
    
    private int decision = -1;
    
    public Cinematic stayCinematic;
    public Cinematic leaveCinematic;
    
    public Renderer[] decisionRenderers;
    private int currentRendererIndex;
    
    
    private bool playerInTrigger;
    private bool waitForSelection;
    
    
    private bool cinematicsAlreadyStarted;
    
    protected override void doorTriggerHandler()
    {
       // playerInTrigger is never cleared, so this setup runs only on the first trigger.
       if (playerInTrigger)
          return;
       
       decCamStartPos = decisionCamera.transform.position;    //save these positions to jump back to when decision is made
       decCamStartRot = decisionCamera.transform.rotation;
       
       playerInTrigger = true;
       
       
       
       world.enableCinematicMode(GameManager.mainCamera, true);       //perform check out to go to the farm    -copied from transitionEdge transitionOut()
        world.playerModel.LookAt(transform);
        // Keeps only the yaw so the model stays upright while facing the door.
        world.playerModel.eulerAngles = new Vector3(0, world.playerModel.eulerAngles.y, 0);
        world.player.rigidbody.velocity = Vector3.zero;
        world.player.transform.position = playerStartPosition.position;
        
        GameManager.mainCamera.transform.position = decisionCamera.position;
        GameManager.mainCamera.transform.rotation = decisionCamera.rotation;
        
       
       
       npc.narrationComplete = true;        //stop dialogue
       Destroy(npc);
       // normalizedTime 1 with speed -1 plays the NPC's default clip backwards from its end.
       npcTransform.animation[npcTransform.animation.clip.name].normalizedTime = 1;
       npcTransform.animation[npcTransform.animation.clip.name].speed = -1f;
       npcTransform.animation.Play();
       
       foreach(Renderer r in npc.textBoxRenderers)
          r.enabled = false;

        StartCoroutine(delayPan());
    }

    IEnumerator delayPan()
    {
       // Hands the view to the decision camera before its animation starts.
       world.enableCinematicMode(decisionCamera.camera, false);
        yield return new WaitForSeconds(.5f);
        
        decisionCamera.animation.Play();
    }
    
    protected override void Update()
    {
        base.Update();
        
        if(waitForSelection)
        {
            if (Input.GetButtonDown("Select") || Input.GetKeyDown(KeyCode.A))     //the actions are reversed
            {
                Destroy(npc);
               
                GameManager.mainCamera.transform.position = decCamStartPos;
                GameManager.mainCamera.transform.rotation = decCamStartRot;
                
                waitForSelection = false;
                foreach (Renderer r in decisionRenderers)
                    r.enabled = false;
                    
                decision = stay;
                
                if (doorLight != null)
                    iTween.ColorTo(doorLight.gameObject, Color.red, 2f);
                    
                
                // OutDoor's own door handling, which the override skips on entry, runs only once a
                // choice is made.
                base.doorTriggerHandler();
                
                
            }
            else if (Input.GetButtonDown("Back") || Input.GetKeyDown(KeyCode.B))
            {
                // Only the leave choice removes the NPC's TransitionAnimation.
                Destroy(npcTransform.GetComponent<TransitionAnimation>());
                Destroy(npc);
                
                GameManager.mainCamera.transform.position = decCamStartPos;
                GameManager.mainCamera.transform.rotation = decCamStartRot;
                
                waitForSelection = false;
                
                foreach (Renderer r in decisionRenderers)
                    r.enabled = false;
                
                decision = leave;
                
                if (doorLight != null)
                    iTween.ColorTo(doorLight.gameObject, Color.cyan, 2f);
                    
                
                base.doorTriggerHandler();
                
                
            }
        }
    }
    
    
    public void beginRendererFade()
    {
        StartCoroutine(fadeInRenderers(0));
    }
    
    /// <summary>
    /// Sets the current renderer's alpha, waits about a frame and raises alpha by three times
    /// deltaTime, clamped to 1. At 0.02 s frames that is 0.06 a step, 17 steps per renderer.
    /// Selection opens once index 2 reaches 1, so exactly the first three decisionRenderers are
    /// used.
    /// </summary>
    IEnumerator fadeInRenderers(float alpha)
    {
        
        
        // The Vector4 converts to a white Color with the given alpha.
        decisionRenderers[currentRendererIndex].material.color = new Vector4(1, 1, 1, alpha);
        
        yield return new WaitForSeconds(Time.deltaTime);

        if (alpha < 1f)
        {
            alpha = Mathf.Clamp(alpha + Time.deltaTime * 3, 0f, 1f);

            StartCoroutine(fadeInRenderers(alpha));
        }
        else
        {
            if (currentRendererIndex < 2)
            {
                currentRendererIndex++;
                StartCoroutine(fadeInRenderers(0));
            }
            else
                waitForSelection = true;
            
        }
    }

    protected override  void transitionOutHandler()  //called from the camera anim
    {
        transitionOut();
        transitionLevelOut = true;
    }
    
    protected override void transitionOut()
    {
        // Plays the door-open clip backwards from its end at half speed, so closing takes twice
        // the clip's length.
        doorPivot.animation[doorOpenAnim.name].normalizedTime = 1f;
        doorPivot.animation[doorOpenAnim.name].speed = -0.5f;
        doorPivot.animation.Play();
        if(doorLight != null)
        StartCoroutine(lightSubtract(0,0));
        //turn off the door particle if it exists
        if(doorParticle != null)
            doorParticle.emit = false;
        
        if(!cinematicsAlreadyStarted)
        {
            Debug.Log("THIS IS GETTING CALLED");
            
            // Runs at most once because of the flag above. Any decision other than stay, including
            // the initial -1 when no choice was made, plays the leave cinematic.
            if(decision == stay)
                stayCinematic.BeginCinematic();
            else
                leaveCinematic.BeginCinematic();
                        
            cinematicsAlreadyStarted = true;
        }
        
        
	}
    
}
