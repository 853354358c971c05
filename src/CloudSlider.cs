/*
 * Keeps a mushroom and its jump pad in step with an InteractiveObject cloud. Once the cloud is
 * played and its animation has stopped, the pad's bounce is overridden, the mushroom gets sunset
 * and a camera move plays once; if the cloud reverts to unplayed, all of this is undone. A
 * PAGEFLIP_LEFT message resets a played cloud, and TRANSITION_COMPLETE captures the camera target
 * pose. While the cloud's trigger is activated, the player is parented to the cloud's moving
 * object.
 */
using UnityEngine;
using System.Collections;

public class CloudSlider : MonoBehaviour 
{
    public MushroomJumpPad jumpPad;
    public Mushroom mushroom;
    
    private bool _overMushroom;
    
    public bool overMushroom
    {
        get { return _overMushroom; }
    }
    
    public Transform camMoveTransform;
    
    
    private Vector3 camPos;
    private Vector3 camRot;
    
    private bool cinematicPlayed;
    
    private InteractiveObject cloud;

    private Transform player;
    
	void Start () 
    {
        cloud = GetComponent<InteractiveObject>();
	    player = GameManager.currentWorld.player;
        Messenger.AddListener(ListenerNames.PAGEFLIP_LEFT, setReset);    //flipping to farm resets the cloud
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, setVectors); //set up the position and rot vectors after an extra frame (when the transform positions are set)
	}
	
	void Update () 
    {
	    // The played state takes effect only after the cloud's animation has stopped.
	    // _overMushroom makes this branch and the next one each run once per change.
	    if(cloud.played && !cloud.interactionObject.animation.isPlaying && !_overMushroom)
        {
            _overMushroom = true;
            jumpPad.overrideBounce(true);
            mushroom.sunset();
            // Limits the camera move to one play until the cloud is unplayed or reset.
            if (!cinematicPlayed)
            {
                playCinematic();
                cinematicPlayed = true;
            }
        }
        else if(!cloud.played && _overMushroom)
        {
            _overMushroom = false;
            jumpPad.overrideBounce(false);
            mushroom.sunrise();
            cinematicPlayed = false;
        }   
        
        // A cloud without a trigger never carries the player.
        if (cloud.trigger == null)
            return;
        
        if(cloud.trigger.activated)
        {
            player.parent = cloud.interactionObject.transform;
        }
	}
	
	void setReset()
    {
        if (!cloud.played)
            return;

        // A cloud whose trigger is activated is left as it is, since Update has the player
        // parented to it then.
        if (cloud.trigger != null && cloud.trigger.activated)
            return;

        cloud.reset();
        if (_overMushroom)
        {
            _overMushroom = false;
            jumpPad.overrideBounce(false);
            mushroom.sunrise();
            cinematicPlayed = false;
        }
    }
    
    /// <summary>
    /// Locks player input and the pause menu, then tweens the main camera linearly to camPos and
    /// camRot over 0.5 s. Only the position tween names endCinematic, which re-enables both two
    /// seconds after it finishes.
    /// </summary>
    void playCinematic()
    {
        GameManager.currentWorld.disablePlayerInput(true, true, true);
        GameManager.commonAssets.pauseMenu.enabled = false;

        Hashtable iTweenHash = new Hashtable();
        iTweenHash.Add("position", camPos);
        iTweenHash.Add("time", .5f);
        iTweenHash.Add("easetype", iTween.EaseType.linear);
        iTweenHash.Add("oncompletetarget", gameObject);
        iTweenHash.Add("oncomplete", "endCinematic");

        Hashtable iTweenHash2 = new Hashtable();
        iTweenHash2.Add("rotation", camRot);
        iTweenHash2.Add("time", .5f);
        iTweenHash2.Add("easetype", iTween.EaseType.linear);

        iTween.MoveTo(GameManager.mainCamera.gameObject, iTweenHash);
        iTween.RotateTo(GameManager.mainCamera.gameObject, iTweenHash2);
    }
    
    void setVectors() //needed to call 1 frame later when top screen is positioned correctly to get the vectors right
    {
        camPos = camMoveTransform.position;
        camRot = camMoveTransform.eulerAngles;

        

        // With the marker object gone, camPos and camRot can only come from the first
        // TRANSITION_COMPLETE.
        Destroy(camMoveTransform.gameObject);
    }

    void endCinematic()
    {
        StartCoroutine(delayInput());
    }

    IEnumerator delayInput()
    {
        yield return new WaitForSeconds(2f);
        GameManager.currentWorld.enablePlayerInput();
        GameManager.commonAssets.pauseMenu.enabled = true;
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.PAGEFLIP_LEFT, setReset);    //flipping to farm resets the cloud
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, setVectors);
    }
}
