/*
 * Drives a third-person orbit camera around the player. Each LateUpdate turns look and move input
 * into pan and tilt angles, places a goal point behind and above the player at desiredDistance,
 * shortens the distance when casts from the look-at point hit geometry, and eases the camera
 * toward the result. Solid objects on layer 8 between camera and player are faded and later
 * restored, and the player's own renderers go half transparent when the camera is pushed close.
 * Page-flip messages and the center-camera button switch pan and tilt into automatic steering
 * toward a goal angle until look input exceeds a reset threshold. LateUpdate does nothing until
 * setReferences has supplied a target, either from Start or from other code.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCamera : MonoBehaviour
{
    /// <summary>
    /// When false, LateUpdate returns at once and the camera stays where it is.
    /// </summary>
    public bool                         isActive = true;
    private WorldManager                world;
    private Transform                   target;
    private Transform                   playerModel;
    private PlayerController            playerController;
    private bool                        vInverted;
    private bool                        hInverted;
    /// <summary>
    /// When true, handlePlayerInput is skipped, so pan and tilt hold their values while position
    /// following and occlusion still run.
    /// </summary>
    public bool                         freezeRotation;
    /// <summary>
    /// When true, LateUpdate stops turning the player body toward the pan direction.
    /// </summary>
    public bool                         overrideLook;

    private float                       panAcc;                             // horizontal movement speed; used to smooth out transitions
    private float                       tiltAcc;                            // vertical movement speed; used to smooth out transitions

    public float                        pan;                                // horizontal angle
    public float                        tilt;                               // vertical angle
    /// <summary>
    /// Distance used for the final position each frame; it snaps in to correctedDistance when an
    /// occluder needs it shorter, otherwise it eases toward it.
    /// </summary>
    public float                        currentDistance;
    /// <summary>
    /// Distance for the first, unoccluded goal position that handleOcclusion casts from; starts at
    /// maxDistance and is clamped to the distance range by zoomHandler.
    /// </summary>
    private float                       desiredDistance;
    /// <summary>
    /// Output of handleOcclusion: nearest solid hit minus 0.5, clamped to minDistance..maxDistance,
    /// or maxDistance when nothing blocks.
    /// </summary>
    private float                       correctedDistance;
    private float                       mTargetHeight = 1.0f;               // height above the target for look at point
                 
    /// <summary>
    /// Goal position; handleOcclusion reads it for the near-plane corners and the center ray, so
    /// LateUpdate must set it before that call.
    /// </summary>
    private Vector3                     position;                           // actual camera position
    /// <summary>
    /// Look-at point mTargetHeight above the target pivot; every occlusion cast starts or ends
    /// here.
    /// </summary>
    private Vector3                     trueTargetPosition;
    private Shader                      diffuseShader;
    private Shader                      transparentShader;
    private List<Renderer>              playerRenderers = new List<Renderer>();
    /// <summary>
    /// Records whether the player renderers currently use the transparent shader, so shaders are
    /// swapped only on the frame the state changes.
    /// </summary>
    private bool                        playerTransparent;
    private AudioListener               audioListener;

    /// <summary>
    /// While set, panHandler steers pan toward autoPanAngle instead of reading look input; large
    /// horizontal look input clears it.
    /// </summary>
    private bool                        autoPan;
    private bool                        autoTilt;
    private float                       autoPanAngle;
    private float                       autoTiltAngle;
    private float                       autoPanDampening;
    private float                       autoTiltDampening;

    public float targetHeight { get { return mTargetHeight; } }

    // clamp values;
    private float                       maxDistance = 12.0f;
    private float                       minDistance = 0.4f;

    private float                       panSpeed = 180.0f;                  // horizontal speed multiplier
    private float                       tiltSpeed = 100.0f;                 // vertical speed multiplier

    private float                       minPanSpeed = 90.0f;
    private float                       minTiltSpeed = 50.0f;
     
    /// <summary>
    /// Degrees, applied through ClampAngle at the end of handlePlayerInput.
    /// </summary>
    private int                         tiltMinLimit = -15;                 // vertical min bound
    private int                         tiltMaxLimit = 80;                  // vertical max bound

    private int                         zoomRate = 40; 
    private float                       followDampening = 0.4f;
    private float                       zoomDampening = 5.0f;

    /// <summary>
    /// Look input whose vector length is at or below this counts as no input.
    /// </summary>
    private float                       lookVectorDeadZone = 0.25f;
    private Vector3                     lookVector = Vector3.zero;

    private float                       moveVectorDeadZone = 0.25f;
    private Vector3                     moveVector = Vector3.zero;

    private List<Transform>             obstructions = new List<Transform>();
    /// <summary>
    /// Start inverts both masks, so the casts hit every layer except the bits set in these initial
    /// values.
    /// </summary>
    private LayerMask                   extentsLayerMask = 1812;
    private LayerMask                   centerLayerMask = 1556;
    
    // interpolation variables used to smooth movements
    private int                         rotationSlerpRate = 500; // faster = snappy transition
    /// <summary>
    /// Same scheme for position: the factor reaches 1 at 150 fps or less.
    /// </summary>
    private int                         positionLerpRate = 150; // slightly slower = smoother transition
    /// <summary>
    /// At 60 fps the factor is 20 × 0.0167 ≈ 0.33, so the body covers about a third of the
    /// remaining turn per frame.
    /// </summary>
    private int                         playerSlerpRate = 20; // smoothing rate for shifting the player's direction when panning

    /// <summary>
    /// Horizontal look input above this cancels auto pan; centerCamera and the flip handlers
    /// overwrite it with 0.4 or 0.5.
    /// </summary>
    private float                       autoPanResetThreshold = 0.1f;
    private float                       autoTiltResetThreshold = 0.1f;

    private float                       flipPageAutoPanDampening = 0.5f;
    private float                       flipPageautoTiltDampening = 0.5f;

    /// <summary>
    /// Pan and tilt multipliers for the center-camera button, eight times the page-flip values.
    /// </summary>
    private float                       centerCamAutoPanDampening = 4f;
    private float                       centerCamAutoTiltDampening = 4f;

    /// <summary>
    /// Keeps the camera across scene loads; setReferences can later rebind it to a new world and
    /// player.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        audioListener = GetComponentInChildren<AudioListener>();
    }	

    // Use this for initialization
	void Start()
    {
        // The handlers only set auto-pan and auto-tilt state, which panHandler and tiltHandler act
        // on during later frames; OnDestroy removes these subscriptions.
        Messenger.AddListener(ListenerNames.PAGEFLIP_LEFT, leftPageFlipped);
        Messenger.AddListener(ListenerNames.PAGEFLIP_RIGHT, rightPageFlipped);

        // Seeds the angles from the starting orientation so the first frame's rotation matches it.
        Vector3 angles = transform.eulerAngles;
        pan = angles.y;
        tilt = angles.x;

        // Starts fully zoomed out; occlusion pulls it in on the first frame if needed.
        currentDistance = maxDistance;
        desiredDistance = maxDistance;
        correctedDistance = maxDistance;

        if (rigidbody) {rigidbody.freezeRotation = true;}

        // Without a GameController-tagged object, target stays null until setReferences is called
        // from elsewhere.
        if (GameObject.FindGameObjectWithTag("GameController")) {
            setReferences( GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>() );
        }

        diffuseShader = GameManager.commonAssets.diffuseShader;
        transparentShader = GameManager.commonAssets.transparentShader;

        extentsLayerMask = ~extentsLayerMask;
        centerLayerMask = ~centerLayerMask;

        // The sensitivity setters map 0..1 to min..3 × min; with these halves the default 180 and
        // 100 match a sensitivity of 0.5.
        minPanSpeed = panSpeed / 2f;
        minTiltSpeed = tiltSpeed / 2f;
    }
    
    /// <summary>
    /// The player must have a PlayerAnimation component in its children, since its transform is
    /// read without a null check; centerCamera later aims at that child's yaw.
    /// </summary>
    public void setReferences(WorldManager newWorld) {
        GameManager.mainCamera = camera;

        world = newWorld;
        target = newWorld.player;
        playerModel = target.GetComponentInChildren<PlayerAnimation>().transform;
        playerController = target.GetComponent<PlayerController>();

        // stops dust and magic effects from becoming transparent
        playerRenderers = new List<Renderer>(); //clear array
        foreach(Renderer r in target.GetComponentsInChildren<Renderer>()) {
            if (!r.name.ToLower().Contains("dust") && !r.name.ToLower().Contains("magic")) {
                playerRenderers.Add(r);
            }
        }
    }

    void Update() {
        if (!isActive) {
            return;
        }
    }

    /// <summary>
    /// Runs after every Update, so it sees this frame's target position. Order matters: input
    /// updates the angles, a first position at desiredDistance feeds handleOcclusion, and the final
    /// position is rebuilt with currentDistance.
    /// </summary>
    void LateUpdate() {
        if (!isActive || !target) {
            return;
        }

        if(world.cinematicMode) {
            return;
        }

        if (!freezeRotation) {
            handlePlayerInput();
        }

        // calculate new rotation and position
        Quaternion rotation = Quaternion.Euler(tilt, pan, 0);
        // Yaw-only rotation for the player body, so tilt never pitches the character.
        Quaternion playerRotation = Quaternion.Euler(0, pan, 0);

        // Orbit offset: back along the rotated forward by the distance, then up by mTargetHeight;
        // with tilt 0, pan 0, distance 12 and height 1 this gives target + (0, 1, -12).
        position = target.position - (rotation * Vector3.forward * desiredDistance + new Vector3(0, -mTargetHeight, 0));

        //this follows the player with a determined height, and then corrects the value below if need be
        trueTargetPosition = new Vector3(target.position.x, target.position.y + mTargetHeight, target.position.z);

        // calculate occlusion points
        bool occObj = handleOcclusion();

        // handle zooming and objects passing through camera
        currentDistance = ( occObj && correctedDistance <= currentDistance ? correctedDistance : Mathf.Lerp(currentDistance, correctedDistance, Time.deltaTime * zoomDampening));
        // currentDistance, set just above, snaps in when occluded; otherwise it closes
        // zoomDampening × deltaTime of the gap, about 8% per frame at 60 fps.
        position = target.position - (rotation * Vector3.forward * currentDistance + new Vector3(0, -mTargetHeight, 0));

        // actually update the camera
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, rotationSlerpRate * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, position, positionLerpRate * Time.deltaTime);
        if(!overrideLook && playerController.grounded) { // prevent the character from swinging side to side while sliding down a ramp
            target.rotation = Quaternion.Slerp(target.rotation, playerRotation, playerSlerpRate * Time.deltaTime);
        }
        // The listener takes the camera's rotation but sits 2 units above the player pivot, so
        // sound is placed at the player and oriented by the camera.
        audioListener.transform.rotation = transform.rotation;
        audioListener.transform.position = target.position + new Vector3(0, 2, 0); // stay on the player's head

        playerTransparencyCheck();
    }

    /// <summary>
    /// The look vector holds vertical input in x and horizontal in y; panHandler reads y and
    /// tiltHandler reads x. Centering is only checked while neither auto mode runs.
    /// </summary>
    private void handlePlayerInput() {
        if (GameManager.inputDevice == GameManager.KEYBOARD) {
            lookVector = new Vector3(Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0);
        } else {
            lookVector = new Vector3(Input.GetAxis("Joystick Y"), Input.GetAxis("Joystick X"), 0);
        }

        moveVector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

        panHandler();
        tiltHandler();
        if (!autoPan && !autoTilt) centerCamera();

        // limiters
        pan = ClampAngle(pan, -1 * 360, 720);

        // Pan above was wrapped by at most one turn and held to -360..720; tilt is held to -15..80
        // degrees by default.
        tilt = ClampAngle(tilt, tiltMinLimit, tiltMaxLimit);
    }

    /// <summary>
    /// Manual cases, in priority order: look input above the dead zone; no look but strafing while
    /// moving forward or back, which follows at reduced speed; otherwise panAcc decays. Keyboard
    /// sets panAcc to a plain ±1 sign, while a gamepad ramps it.
    /// </summary>
    private void panHandler() {
        float moveX = moveVector.x;

        if (!autoPan) {
            if (lookVector.magnitude > lookVectorDeadZone) {
                if (GameManager.inputDevice == GameManager.KEYBOARD) {
                    panAcc = Mathf.Sign (lookVector.y);
                } else {
                    // with modified ployADD controller with digital hack relies on acceleration movement
                    if (lookVector.y > 0f) {
                        // From rest, 20 frames of push reach full speed; reversing direction first
                        // drops panAcc to 0, because the clamp range excludes the old sign.
                        panAcc = Mathf.Clamp (panAcc + 0.05f, 0, 1);
                    } else {
                        panAcc = Mathf.Clamp (panAcc - 0.05f, -1, 0);
                    }
                }

                if (hInverted) {
                    pan -= Mathf.Abs(lookVector.y) * panAcc * panSpeed * Time.deltaTime;
                } else {
                    pan += Mathf.Abs(lookVector.y) * panAcc * panSpeed * Time.deltaTime;
                }
            } else if ((!Mathf.Approximately(moveX, 0)) && Mathf.Abs(moveVector.z) > moveVectorDeadZone) {
                // move camera in line with player movement
                if (moveX < 0) {
                    // Strafing is cut to a unit sign, so follow speed does not depend on stick
                    // deflection: 180 × 0.4 = 72 degrees per second by default.
                    moveX = -1;
                } else {
                    moveX = 1;
                }

                pan += moveX * panSpeed * followDampening * Time.deltaTime;
            } else if (panAcc != 0) {
                if (GameManager.inputDevice == GameManager.KEYBOARD) {
                    panAcc = 0;
                } else {
                    // with modified ployADD controller with digital hack relies on acceleration movement
                    if (panAcc > 0) {
                        // Decays by 0.075 per frame. The pan step below uses lookVector.y, which
                        // is inside the dead zone here, so it moves at most a quarter of full
                        // speed.
                        panAcc = Mathf.Clamp (panAcc - 0.075f, 0, 1);
                    } else {
                        panAcc = Mathf.Clamp (panAcc + 0.075f, -1, 0);
                    }

                    if (hInverted) {
                        pan -= Mathf.Abs(lookVector.y) * panAcc * panSpeed * Time.deltaTime;
                    } else {
                        pan += Mathf.Abs(lookVector.y) * panAcc * panSpeed * Time.deltaTime;
                    }
                }
            }
        } else {
            // Moves toward autoPanAngle at panSpeed × autoPanDampening degrees per second, and the
            // clamps stop it on the goal. Example: pan 350, goal 360, dampening 0.5, 60 fps gives
            // 351.5.
            if (pan < autoPanAngle) {
                pan = Mathf.Clamp(pan + panSpeed * autoPanDampening * Time.deltaTime, 0, autoPanAngle);
            } else if (pan > autoPanAngle) {
                pan = Mathf.Clamp(pan - panSpeed * autoPanDampening * Time.deltaTime, autoPanAngle, 360);
            }

            // Auto pan stays set after reaching its goal until horizontal look input passes the
            // threshold.
            if (Mathf.Abs(lookVector.y) > autoPanResetThreshold) {
                autoPan = false;
            }
        }
    }

    /// <summary>
    /// Unlike pan, tiltAcc ramps for every input device. The ramp runs before the dead-zone check,
    /// and tiltAcc returns to 0 whenever input is inside the dead zone.
    /// </summary>
    private void tiltHandler() {
        if (!autoTilt) {
            if (lookVector.x > 0) {
                tiltAcc = Mathf.Clamp(tiltAcc + 0.05f, 0, 1);
            } else {
                tiltAcc = Mathf.Clamp(tiltAcc - 0.05f, -1, 0);
            }

            if (lookVector.magnitude > lookVectorDeadZone) {
                if (!vInverted) {
                    // Without inversion, positive vertical input lowers tilt.
                    tilt -= Mathf.Abs(lookVector.x) * tiltAcc * tiltSpeed * Time.deltaTime;
                } else {
                    tilt += Mathf.Abs(lookVector.x) * tiltAcc * tiltSpeed * Time.deltaTime;
                }
            } else {
                tiltAcc = 0;
            }
        } else {
            // automatically tilt camera, for page-flipping for example. Zero degrees means horizon line.
            if (autoTiltAngle < 0) {
                // A negative goal means tilt keeps increasing with no stop here; the clamp in
                // handlePlayerInput still caps it at tiltMaxLimit.
                tilt += tiltSpeed * autoTiltDampening * Time.deltaTime;
            } else if (tilt < autoTiltAngle) {
                // Example: tilt 10, goal 22.5, dampening 4, 60 fps: a step of about 6.7 gives
                // 16.7, and the next frame clamps onto 22.5.
                tilt = Mathf.Clamp(tilt + tiltSpeed * autoTiltDampening * Time.deltaTime, 0, autoTiltAngle);
            } else if (tilt > autoTiltAngle) {
                tilt = Mathf.Clamp(tilt - tiltSpeed * autoTiltDampening * Time.deltaTime, autoTiltAngle, 360);
            }

            if (Mathf.Abs(lookVector.x) > autoTiltResetThreshold) {
                autoTilt = false;
            }
        }
    }

    /// <summary>
    /// Aims both auto modes at the player model's yaw and 22.5 degrees of tilt, with the faster
    /// center-camera dampening and a 0.4 reset threshold.
    /// </summary>
    private void centerCamera() {
        if (Input.GetButtonDown("CenterCamera")) {
            autoPan = true;
            autoTilt = true;

            // Moves a negative pan into 0..360 so it compares with eulerAngles.y, which Unity
            // reports in 0..360.
            if (pan < 0) {
                pan += 360;
            }

            autoPanAngle = ClampAngle(playerModel.eulerAngles.y, 0, 360);
            autoTiltAngle = 22.5f;

            autoPanResetThreshold = 0.4f;
            autoTiltResetThreshold = 0.4f;
            autoPanDampening = centerCamAutoPanDampening;
            autoTiltDampening = centerCamAutoTiltDampening;
        }
    }

    /// <summary>
    /// The step scales with desiredDistance itself, so zoom is faster when far out. Example:
    /// distance 10, scroll 0.1, 60 fps moves about 0.67 closer.
    /// </summary>
    private void zoomHandler() {
        desiredDistance -= Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * zoomRate * Mathf.Abs(desiredDistance);

        // limit zoom values
        desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);

        // change correctedDistancetance if otherwise
        correctedDistance = desiredDistance;
    }

    /// <summary>
    /// Linecasts from the look-at point to the four near-plane corners at the goal position and a
    /// center ray find the nearest solid hit. Center hits on layer 8 that have a renderer are faded
    /// instead of limiting distance. Triggers are ignored.
    /// </summary>
    private bool handleOcclusion() {
        bool obstruction = false;
        CameraHelper.ClipPlanePoints points = CameraHelper.clipPlaneAtNear(position);

        List<RaycastHit> hits = new List<RaycastHit>();
        Debug.DrawLine(trueTargetPosition, points.lowerLeft, Color.white);
        Debug.DrawLine(trueTargetPosition, points.upperLeft, Color.white);
        Debug.DrawLine(trueTargetPosition, points.lowerRight, Color.white);
        Debug.DrawLine(trueTargetPosition, points.upperRight, Color.white);

        RaycastHit tempHit;

        if(Physics.Linecast(trueTargetPosition, points.lowerLeft, out tempHit, extentsLayerMask)) {
            hits.Add(tempHit);
        }

        if(Physics.Linecast(trueTargetPosition, points.upperLeft, out tempHit, extentsLayerMask)) {
            hits.Add(tempHit);
        }

        if(Physics.Linecast(trueTargetPosition, points.lowerRight, out tempHit, extentsLayerMask)) {
            hits.Add(tempHit);
        }

        if(Physics.Linecast(trueTargetPosition, points.upperRight, out tempHit, extentsLayerMask)) {
            hits.Add(tempHit);
        }

        // The first solid hit sets closest; later hits only lower it.
        float closest = maxDistance;

        if(hits.Count > 0) {
            foreach(RaycastHit hit in hits) {
                float thisDistance = Vector3.Distance(hit.point, trueTargetPosition);

                if(!hit.collider.isTrigger) {
                    Debug.DrawLine(trueTargetPosition, hit.point, Color.red);
                    if(!obstruction) {
                        closest = thisDistance;
                        obstruction = true;
                    } else if(thisDistance < closest) {
                        closest = thisDistance;
                    }
                }
            }
        }

        // RaycastAll from the goal back to the look-at point collects every collider along the
        // line, not just the first.
        RaycastHit[] raycast = Physics.RaycastAll(position, (trueTargetPosition - position).normalized, Vector3.Distance(position, trueTargetPosition), centerLayerMask);
        Debug.DrawRay(position, (trueTargetPosition - position).normalized*Vector3.Distance(position, trueTargetPosition), Color.red);

        List<Transform> currentObstructions = new List<Transform>();

        if(raycast.Length > 0) {
            foreach(RaycastHit hit in raycast) {
                Debug.DrawLine(trueTargetPosition, hit.point, Color.green);
                if(!hit.collider.isTrigger) {
                    //obstruction fading
                    if(hit.transform.gameObject.layer == 8 && hit.transform.renderer != null) { // if the layer is Obstruction
                        // obstructions persists across frames until each object is fully restored;
                        // currentObstructions is rebuilt each call and marks what blocks now.
                        if(!obstructions.Contains(hit.transform)) {
                            obstructions.Add(hit.transform);
                        }
                        currentObstructions.Add(hit.transform);
                    } else {
                        float thisDistance = Vector3.Distance(hit.point, trueTargetPosition);

                        if(!obstruction) {
                            closest = thisDistance;
                            obstruction = true;
                        } else if(thisDistance < closest) {
                            closest = thisDistance;
                        }
                    }
                }
            }
        }

        // Blocking objects fade down at 4 alpha per second to 0.4 with the transparent shader; the
        // others fade back up, taking 0.15 s from 0.4 to 1. An object that starts a frame at alpha
        // 1 gets the diffuse shader back and leaves the list.
        if(obstructions.Count > 0) {
            List<int> removals = new List<int>();

            foreach(Transform trans in obstructions) {
                if(trans != null) {
                    Color col = trans.renderer.material.color;

                    if(currentObstructions.Contains(trans)) {
                        if(!Mathf.Approximately(col.a, 0.4f)) {
                            if(trans.renderer.material.shader != transparentShader) {
                                trans.renderer.material.shader = transparentShader;
                            }
                            float alph = Mathf.Clamp(col.a - Time.deltaTime * 4f, 0.4f, 1f);
                            Color newCol = new Color(col.r, col.g, col.b, alph);
                            trans.transform.renderer.material.color = newCol;
                        }
                    } else {
                        float alph = Mathf.Clamp(col.a + Time.deltaTime * 4f, 0.4f, 1f);
                        Color newCol = new Color(col.r, col.g, col.b, alph);
                        trans.renderer.material.color = newCol;
                        if(Mathf.Approximately(col.a, 1.0f)) {
                            trans.renderer.material.shader = diffuseShader;
                            // Indices are gathered and removed after the loop, because a List
                            // cannot be modified during its own foreach.
                            removals.Add(obstructions.IndexOf(trans));
                        }
                    }
                }
            }

            if(removals.Count > 0) {
                // Removing from the highest index down keeps the lower stored indices valid.
                removals.Reverse();
                foreach(int rem in removals) {
                    if(rem < obstructions.Count) {
                        obstructions.RemoveAt(rem);
                    }
                }
            }
        }

        // The 0.5 margin keeps the camera in front of the hit surface. A hit 3 units away gives
        // 2.5; a hit 0.6 away gives 0.1, which is raised to minDistance 0.4.
        if(obstruction) {
            correctedDistance = Mathf.Clamp(closest - 0.5f, minDistance, maxDistance);
        } else {
            correctedDistance = maxDistance;
        }
        return obstruction;
    }

    /// <summary>
    /// The threshold is minDistance + 0.1, 0.5 by default. Renderers destroyed since setReferences
    /// are skipped.
    /// </summary>
    private void playerTransparencyCheck() {
        if(currentDistance < minDistance + 0.1f) {
            if(!playerTransparent) {
                foreach(Renderer r in playerRenderers) {
                    if (r != null){
                        r.material.shader = transparentShader;
                        r.material.color = new Color(1, 1, 1, 0.5f);
                    }
                }
                playerTransparent = true;
            }
        } else {
            if(playerTransparent) {
                foreach(Renderer r in playerRenderers) {
                    if (r != null){
                        r.material.shader = diffuseShader;
                        r.material.color = new Color(1, 1, 1, 1);
                    }
                }
                playerTransparent = false;
            }
        }
    }

    /// <summary>
    /// Wraps by one turn at most, then clamps: 400 in 0..360 becomes 40, but 800 becomes 440 and
    /// then 360.
    /// </summary>
    private static float ClampAngle (float angle, float min, float max) {
        if(angle < -360) {
            angle += 360;
        }

        if(angle > 360) {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Pan in 180..360 turns to the nearer of 180 or 360, so 300 goes to 360 and 200 goes to 180.
    /// Pan at or below 180 cancels auto pan and only tilts.
    /// </summary>
    private void leftPageFlipped() {
        autoPan = true;
        autoTilt = true;

        if (pan < 0) { pan += 360; }
        pan = ClampAngle(pan, 0, 360);

        if (pan > 270) {
            autoPanAngle = 360;
        } else if (pan > 180) {
            autoPanAngle = 180;
        } else {
            autoPan = false;
        }

        autoTiltAngle = 22.5f;
        autoPanResetThreshold = 0.4f;
        autoTiltResetThreshold = 0.4f;
        autoPanDampening = flipPageAutoPanDampening;
        autoTiltDampening = flipPageautoTiltDampening;
    }

    /// <summary>
    /// Mirror of the left flip on the 0..180 half: below 90 goes to 0, 90 to 180 goes to 180, 180
    /// and above only tilts. The 0.5 threshold makes it harder to cancel than the left flip.
    /// </summary>
    private void rightPageFlipped() {
        autoPan = true;
        autoTilt = true;

        if (pan < 0) { pan += 360; }

        if (pan < 90) {
            autoPanAngle = 0;
        } else if (pan < 180) {
            autoPanAngle = 180;
        } else {
            autoPan = false;
        }

        autoTiltAngle = 22.5f;
        autoPanResetThreshold = 0.5f;
        autoTiltResetThreshold = 0.5f;
        autoPanDampening = flipPageAutoPanDampening;
        autoTiltDampening = flipPageautoTiltDampening;
    }

    /// <summary>
    /// Only stores the flag; tiltHandler reads it each frame.
    /// </summary>
    public void setVerticalLook(bool look) {
        vInverted = look;
    }

    public void setHorizontalLook(bool look) {
        hInverted = look;
    }

    /// <summary>
    /// Maps 0..1 to a tilt speed of 50..150 with the Start defaults; values outside 0..1 are
    /// clamped.
    /// </summary>
    public void setVerticalSensitivity (float f) {
        float temp = Mathf.Clamp (f, 0, 1);
        tiltSpeed = temp * minTiltSpeed * 2 + minTiltSpeed;
    }

    /// <summary>
    /// Same mapping for pan: 0 gives 90, 0.5 gives the default 180, and 1 gives 270 degrees per
    /// second.
    /// </summary>
    public void setHorizontalSensitivity (float f) {
        float temp = Mathf.Clamp (f, 0, 1);
        panSpeed = temp * minPanSpeed * 2 + minPanSpeed;
    }

    /// <summary>
    /// Unsubscribes the handlers added in Start, so page-flip messages stop reaching this camera
    /// once it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.PAGEFLIP_LEFT, leftPageFlipped);
        Messenger.RemoveListener(ListenerNames.PAGEFLIP_RIGHT, rightPageFlipped);
    }
}
