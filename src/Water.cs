/*
 * A water volume that catches the player when they fall in. The collision plays a splash, hides
 * the player, locks input and chooses a reset point. A chain of coroutines then moves the camera,
 * teleports the player and flickers them back into view. Reset points on the north/south sides (z)
 * and east/west sides (x) slide along their edge to follow the grounded player unless they are
 * marked static. This sliding waits for TRANSITION_COMPLETE, which records their default
 * positions. An active WaterResetTrigger overrides the choice of reset point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Water : MonoBehaviour
{
    /// <summary>
    /// Replaced in Start with the shared splashSounds array, so any value set in the Inspector is
    /// not used.
    /// </summary>
    public AudioClip[] waterSound;
    public Transform northResetPoint;
    public bool northReset_static = false;
    public Transform southResetPoint;
    public bool southReset_static = false;
    public Transform eastResetPoint;
    public bool eastReset_static = false;
    public Transform westResetPoint;
    public bool westReset_static = false;

    /// <summary>
    /// Set only in transitionComplete; until then Update returns before moving any reset point.
    /// </summary>
    private bool defaultResetPointsSet = false;

    //Ignored if size is Zero
    public WaterResetTrigger[] specialResetTriggers;
    /// <summary>
    /// The first WaterResetTrigger that Update found activated; its resetPoint is used when
    /// useSpecialResetPoint is true.
    /// </summary>
    private WaterResetTrigger resetTrigger;
    
    /// <summary>
    /// zResetPoints holds north then south, and xResetPoints holds east then west, each only when
    /// assigned. resetPoints is z followed by x.
    /// </summary>
    private List<Transform> xResetPoints = new List<Transform>();
    private List<Transform> zResetPoints = new List<Transform>();
    private List<Transform> resetPoints = new List<Transform>();
    private List<bool> staticPoints = new List<bool>();
    /// <summary>
    /// Filled in the same order as xResetPoints and zResetPoints, so index i in each default list
    /// belongs to point i in the matching list.
    /// </summary>
    private List<Vector3> xResetDefaultPosition = new List<Vector3>();
    private List<Vector3> zResetDefaultPosition = new List<Vector3>();

    /// <summary>
    /// Recomputed every Update; false while this water's page stands upright, and the collision
    /// handlers ignore the player then.
    /// </summary>
    private bool isActive = true;
    /// <summary>
    /// Defaults to true; transitionComplete sets it to false when the water's local x is negative.
    /// </summary>
    private bool leftPage = true;

    private bool useSpecialResetPoint = false;

    private Vector3 playerReset;
    /// <summary>
    /// Guards against handling one fall twice, since both OnCollisionEnter and OnCollisionStay can
    /// fire. delayReset clears it.
    /// </summary>
    private bool playerFallenIn = false;

    private GameObject splashParticle;
    private WorldManager world;
    private Transform player;
    private PlayerController playerController;
    private PlayerCamera playerCamera;
    private PageFlip pageFlip;
    private Camera mainCamera;
    private List<Renderer> playerRenderers = new List<Renderer>();

    private Color playerColor;

    /// <summary>
    /// Updated only after the player has stayed grounded for lastPositionTimer seconds, so a short
    /// touch of the ground does not move the remembered spot. For example, landing for 0.1 s and
    /// jumping again leaves it unchanged and restarts the 0.2 s timer.
    /// </summary>
    private Vector3 lastPlayerPosition = Vector3.zero;
    private float lastPositionTimer = 0.2f;
    private float lastPositionTimerReset;

    private Shader diffuseShader;
    private Shader transparentShader;

    /// <summary>
    /// Captured in transitionComplete; the splash is rotated by how far the water has turned since
    /// then.
    /// </summary>
    private Vector3 startRotation;

    void Awake()
    {
        Messenger.AddListener (ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        lastPositionTimerReset = lastPositionTimer;

        // Unassigned points are skipped, so each list holds only the points that are set.
        if (northResetPoint != null) {
            zResetPoints.Add (northResetPoint);
        }

        if (southResetPoint != null) {
            zResetPoints.Add (southResetPoint);
        }

        if (eastResetPoint != null) {
            xResetPoints.Add (eastResetPoint);
        }

        if (westResetPoint != null) {
            xResetPoints.Add (westResetPoint);
        }

        // Always four entries in north, south, east, west order, even for unassigned points, so
        // Update reads each point's flag by which point it is.
        staticPoints.Add (northReset_static);
        staticPoints.Add (southReset_static);
        staticPoints.Add (eastReset_static);
        staticPoints.Add (westReset_static);

        resetPoints.AddRange (zResetPoints);
        resetPoints.AddRange (xResetPoints);

        // Reset points become invisible triggers on layer 2, the Ignore Raycast layer, so they
        // neither block the player nor show.
        for (int i = 0; i < xResetPoints.Count; ++i) {
            xResetPoints [i].collider.isTrigger = true;
            xResetPoints [i].gameObject.layer = 2;
            xResetPoints [i].renderer.enabled = false;
        }

        for (int i = 0; i < zResetPoints.Count; ++i) {
            zResetPoints [i].collider.isTrigger = true;
            zResetPoints [i].gameObject.layer = 2;
            zResetPoints [i].renderer.enabled = false;
        }

        // The water itself stays a solid collider so that OnCollisionEnter and OnCollisionStay
        // fire; layer 4 is Unity's built-in Water layer.
        this.collider.isTrigger = false;
        this.gameObject.layer = 4;
    }

	// Use this for initialization
	void Start ()
    {
        world = GameObject.FindGameObjectWithTag ("GameController").GetComponent<WorldManager> ();

        player = world.player;
        playerCamera = world.playerCamera;
        playerController = world.playerController;
        pageFlip = world.pageFlip;

        mainCamera = GameManager.mainCamera;

        splashParticle = GameManager.commonAssets.splashParticle;

        diffuseShader = GameManager.commonAssets.diffuseShader;
        transparentShader = GameManager.commonAssets.transparentShader;

        Renderer[] playerRs = player.GetComponentsInChildren<Renderer> ();

        foreach (Renderer r in playerRs) {
            // Renderers whose names contain "dust" or "magic" are left out, so the fade and
            // flicker affect only the character's body.
            if(!r.name.ToLower().Contains("dust") && !r.name.ToLower().Contains("magic"))
                playerRenderers.Add (r);
        }

        // Opaque white, the colour restored at the end of the flicker.
        playerColor = Vector4.one;
        
        waterSound = GameManager.audioAssets.splashSounds;
    }
	

	// Update is called once per frame
	void Update () 
    {
        if(leftPage && pageFlip.leftUpright)
        {
            isActive = false;
        }
        else if(!leftPage && pageFlip.rightUpright)
        {
            isActive = false;
        }
        else
        {
            isActive = true;
        }
        
        bool resetTriggerCheck = false;

        // The first activated trigger wins; the rest are not checked in that frame.
        if(specialResetTriggers.Length > 0)
        {
            foreach(WaterResetTrigger wrt in specialResetTriggers)
            {
                if(wrt.activated)
                {
                    resetTriggerCheck = true;

                    useSpecialResetPoint = true;
                    resetTrigger = wrt;

                    break;
                }
            }
        }

        // The special point stays selected while the player is airborne, so a jump from the
        // trigger area into the water still resets there. It is dropped once the player is
        // grounded with no trigger active.
        if(useSpecialResetPoint && !resetTriggerCheck && playerController.grounded)
        {
            useSpecialResetPoint = false;
        }

        if (!defaultResetPointsSet)
            return;

        if (playerController.grounded) {
            if (zResetPoints.Count > 0) {
                for (int i = 0; i < zResetPoints.Count; ++i) {
                    // staticPoints is indexed 0 for north, 1 for south, 2 for east and 3 for west,
                    // matching the order of the Add calls in Awake.
                    if (!staticPoints [zResetPoints [i] == northResetPoint ? 0 : 1]) {
                        Vector3 defaultPos = zResetDefaultPosition [i];

                        if (player != null) {
                            // A north/south point keeps its default y and z and follows the
                            // player's x. For example, a default of (0, 1, 10) with the player at
                            // x = 3 gives (3, 1, 10).
                            zResetPoints [i].position = new Vector3 (player.position.x, defaultPos.y, defaultPos.z);
                        }
                    }
                }
            }

            if (xResetPoints.Count > 0) {
                for (int i = 0; i < xResetPoints.Count; ++i) {
                    if (!staticPoints [xResetPoints [i] == eastResetPoint ? 2 : 3]) {
                        Vector3 defaultPos = xResetDefaultPosition [i];
                        
                        if (player != null) {
                            // An east/west point keeps its default x and y and follows the
                            // player's z.
                            xResetPoints [i].position = new Vector3 (defaultPos.x, defaultPos.y, player.position.z);
                        }
                    }
                }
            }

            if (lastPositionTimer < 0f) {
                lastPlayerPosition = playerController.lastGroundedPosition;
            }
            else {
                lastPositionTimer -= Time.deltaTime;
            }
        }
        else {
            // Leaving the ground restarts the full delay before lastPlayerPosition can update
            // again.
            lastPositionTimer = lastPositionTimerReset;
        }
	}

    void OnCollisionEnter(Collision other)
    {
        if (!isActive || playerFallenIn)
            return;

        // The player is already known to be on an active page here, so this starts the fall
        // sequence exactly once.
        if (other.transform == player && !playerFallenIn) {
            playerFallenIn = true;

            // The splash is placed at the first contact point and parented to the water so it
            // moves with the page.
            GameObject splash = (GameObject)Instantiate (splashParticle, other.contacts[0].point, Quaternion.Euler (this.transform.eulerAngles - startRotation));

            splash.transform.parent = this.transform;

            splash.AddComponent<AudioSource> ();
            // Random.Range(0, Length) picks an index from 0 to Length-1, so the splash array must
            // not be empty.
            splash.audio.PlayOneShot (waterSound[Random.Range(0, waterSound.Length)]);

            world.disablePlayerInput (true, true, true);

            // Making the player's collider a trigger stops further physical contact while they are
            // hidden; delayReset turns it back off.
            player.collider.isTrigger = true;

            foreach (Renderer r in playerRenderers) {
                // Switching to the transparent shader with an all-zero colour hides the player;
                // the flicker coroutines later change only the alpha, relying on this shader.
                r.material.shader = transparentShader;
                r.material.color = Vector4.zero;
            }

            StartCoroutine (determineResetPoint (0.25f));
        }
    }

    /// <summary>
    /// Covers a player who was already touching the water while it was inactive: OnCollisionEnter
    /// does not fire again once the page settles, but OnCollisionStay does.
    /// </summary>
    void OnCollisionStay(Collision other)
    {
        if (!isActive || playerFallenIn)
            return;

        if (other.transform == player && !playerFallenIn) {
            playerFallenIn = true;
            
            GameObject splash = (GameObject)Instantiate (splashParticle, other.contacts[0].point, Quaternion.Euler (this.transform.eulerAngles - startRotation));
            
            splash.transform.parent = this.transform;
            
            splash.AddComponent<AudioSource> ();
            splash.audio.PlayOneShot (waterSound[Random.Range(0, waterSound.Length)]);
            
            world.disablePlayerInput (true, true, true);
            
            player.collider.isTrigger = true;
            
            foreach (Renderer r in playerRenderers) {
                r.material.shader = transparentShader;
                r.material.color = Vector4.zero;
            }
            
            StartCoroutine (determineResetPoint (0.25f));
        }
    }

    void transitionComplete()
    {
        // Unsubscribes so the defaults are recorded only once.
        Messenger.RemoveListener (ListenerNames.TRANSITION_COMPLETE, transitionComplete);

        startRotation = this.transform.eulerAngles;

        if (transform.localPosition.x < 0f) {
            leftPage = false;
        }

        // Default positions are recorded after the transition, once the points are in their final
        // world positions.
        foreach (Transform t in xResetPoints) {
            xResetDefaultPosition.Add (t.position);
        }

        foreach (Transform t in zResetPoints) {
            zResetDefaultPosition.Add (t.position);
        }

        defaultResetPointsSet = true;
    }

    IEnumerator determineResetPoint(float time)
    {
        // True when either page is not lying down. In that case resetPages starts the camera move
        // after flipping the pages back, and this coroutine does not start it.
        bool pageCheck = pageFlipCheck ();

        if(pageCheck)
        {
            StartCoroutine(resetPages(time));
        }

        if(useSpecialResetPoint)
        {
            // The trigger's point is the player's position clamped into the trigger box, updated
            // every frame by WaterResetTrigger.
            playerReset = resetTrigger.resetPoint;
        }
        else
        {
            // At least one reset point must be assigned. With only x points, a single one is used.
            // With two, the side is chosen by where the player last stood: for example, a water x
            // of 5 and a last x of 2 choose east.
            if (zResetPoints.Count == 0) {
                if (xResetPoints.Count == 1) {
                    playerReset = xResetPoints [0].position;
                }
                else {
                    if (lastPlayerPosition.x < transform.position.x) {
                        playerReset = eastResetPoint.position;
                    }
                    else {
                        playerReset = westResetPoint.position;
                    }
                }
            }
            else if (xResetPoints.Count == 0) {
                if (zResetPoints.Count == 1) {
                    playerReset = zResetPoints [0].position;
                }
                else {
                    // With only z points, a last z below the water's z chooses north, otherwise
                    // south.
                    if (lastPlayerPosition.z < transform.position.z) {
                        playerReset = northResetPoint.position;
                    }
                    else {
                        playerReset = southResetPoint.position;
                    }
                }
            }
            else {
                // With points on both axes, the one nearest lastPlayerPosition across all of
                // resetPoints is chosen; on a tie, the earlier point in z-then-x order wins.
                int index = 0;
                float distance = Vector3.Distance (lastPlayerPosition, resetPoints [0].position);

                for (int i = 1; i < resetPoints.Count; ++i) {
                    float nearDistance = Vector3.Distance (lastPlayerPosition, resetPoints [i].position);

                    if (nearDistance < distance) {
                        distance = nearDistance;
                        index = i;
                    }
                }

                playerReset = resetPoints [index].position;
            }
        }
        
        // playerReset is fixed before this wait, from where the player last stood before falling.
        yield return new WaitForSeconds (time);

        if (!pageCheck) {
            StartCoroutine(moveCamera(1f, false));
        }
    }

    IEnumerator resetPages(float time)
    {
        // Clears the flipped flag of the right page when it is not down, otherwise that of the
        // left page, and sets a negative flipSpeed.
        if (!pageFlip.rightDown) {
            pageFlip.rightFlipped = false;
        }
        else {
            pageFlip.leftFlipped = false;
        }
        
        pageFlip.flipSpeed = -2f;

        yield return new WaitForSeconds(time);

        StartCoroutine(moveCamera(1f, false));
    }

    IEnumerator moveCamera(float time, bool moveSet)
    {
        // Pitch 22.5° down while keeping the camera's current yaw.
        Vector3 idealRoation = new Vector3(22.5f, mainCamera.transform.eulerAngles.y, 0f);

        // With moveSet true the tween is skipped, but the wait and delayReset still run.
        if (!moveSet) {
            // Places the camera behind playerReset at the current follow distance along a 22.5°
            // downward tilt, raised by the target height as PlayerCamera does.
            Vector3 moveVector = playerReset - Quaternion.Euler (idealRoation) * Vector3.forward * playerCamera.currentDistance + new Vector3 (0, playerCamera.targetHeight, 0);

            iTween.MoveTo (mainCamera.gameObject, moveVector, time);
            iTween.RotateTo (mainCamera.gameObject, idealRoation, time);
        }

        yield return new WaitForSeconds (time);

        // The half-second pause after the tween comes before the player is moved.
        StartCoroutine (delayReset (0.5f));
    }

    IEnumerator delayReset(float time)
    {
        yield return new WaitForSeconds (time);

        playerFallenIn = false;

        player.collider.isTrigger = false;
        // Velocity is cleared so that momentum from the fall does not carry over after the
        // teleport.
        player.rigidbody.velocity = Vector3.zero;

        player.transform.position = playerReset;

        // PlayerCamera's pan, tilt and distance are synced to where the tween left the camera, so
        // the camera starts following from there rather than snapping back.
        playerCamera.pan = mainCamera.transform.eulerAngles.y;
        playerCamera.tilt = mainCamera.transform.eulerAngles.x;
        playerCamera.currentDistance = Vector3.Distance(mainCamera.transform.position, player.position);

        world.enablePlayerInput ();

        // With 15 and 0.075 the steps go transparent, opaque, invisible and repeat down to 1,
        // taking about 1.1 s. The call with 0 then restores the diffuse shader and playerColor.
        StartCoroutine(flickerTransparent(15, 0.075f));
    }

    /// <summary>
    /// flickerTransparent, flickerOpaque and flickerInvisible call each other in a cycle, each
    /// lowering the count by one; whichever one receives 0 ends the effect.
    /// </summary>
    IEnumerator flickerTransparent(int recursions, float duration)
    {
        if(recursions <= 0)
        {
            foreach(Renderer r in playerRenderers)
            {
                r.material.shader = diffuseShader;
                r.material.color = playerColor;
            }

            yield return new WaitForSeconds(0f);
        }
        else
        {
            foreach(Renderer r in playerRenderers)
            {
                // The alpha of 0.2 shows because the transparent shader set on the fall is still
                // in use.
                r.material.color = new Color(1f, 1f, 1f, 0.2f);
            }

            yield return new WaitForSeconds(duration);

            StartCoroutine(flickerOpaque(recursions - 1, duration));
        }
    }

    IEnumerator flickerOpaque(int recursions, float duration)
    {
        if(recursions <= 0)
        {
            foreach(Renderer r in playerRenderers)
            {
                r.material.shader = diffuseShader;
                r.material.color = playerColor;
            }

            yield return new WaitForSeconds(0f);
        }
        else
        {
            foreach(Renderer r in playerRenderers)
            {
                r.material.color = new Color(1f, 1f, 1f, 1f);
            }
            
            yield return new WaitForSeconds(duration);
            
            StartCoroutine(flickerInvisible(recursions - 1, duration));
        }
    }

    IEnumerator flickerInvisible(int recursions, float duration)
    {
        if(recursions <= 0)
        {
            foreach(Renderer r in playerRenderers)
            {
                r.material.shader = diffuseShader;
                r.material.color = playerColor;
            }

            yield return new WaitForSeconds(0f);
        }
        else
        {
            foreach(Renderer r in playerRenderers)
            {
                r.material.color = new Color(1f, 1f, 1f, 0f);
            }
            
            yield return new WaitForSeconds(duration);
            
            StartCoroutine(flickerTransparent(recursions - 1, duration));
        }
    }

    public void playerEnteredSpecialTrigger()
    {
        // Called by a child WaterTrigger when the grounded player enters it.
        useSpecialResetPoint = true;
    }

    public void playerLeftSpecialTrigger()
    {
        useSpecialResetPoint = false;
    }

    bool pageUprightCheck()
    {
        if (leftPage && pageFlip.leftUpright)
        {
            return true;
        }
        else if (!leftPage && pageFlip.rightUpright)
        {
            return true;
        }

        return false;
    }

    bool pageFlipCheck()
    {
        // True unless both pages are lying down.
        if(!pageFlip.leftDown || !pageFlip.rightDown)
        {
            return true;
        }

        return false;
    }

    void OnDestroy()
    {
        // Also removes the listener in case TRANSITION_COMPLETE never arrived, and stops any fall
        // sequence that is still running.
        Messenger.RemoveListener (ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        
        StopAllCoroutines ();
    }
}
