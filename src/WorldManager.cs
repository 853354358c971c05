/*
 * Runs one level. On Awake it subscribes its handlers to the global messages and shares or adopts
 * the main camera through GameManager. It also picks the page's open and close clips, disables the
 * page's own cameras, counts orbs and checks whether a key exists. The first level broadcasts the
 * transition messages itself in Start. Any later level starts transitionIn, which hides the player
 * and schedules TRANSITION_IN, the previous level's removal and TRANSITION_COMPLETE over the page
 * animation's length. TRANSITION_COMPLETE starts the level timer, while orb, key, flip and sun
 * messages update the counters and skylight that setScores reads. OnDestroy undoes every
 * subscription.
 */
using UnityEngine;
using System.Collections;

public class WorldManager : MonoBehaviour {

    public int sceneIndex;
    public Transform player;
    public Transform playerModel;
    public PlayerController playerController;
    public PlayerAnimation playerAnimation;
    public Camera mainCamera;
    public PlayerCamera playerCamera;
    public GameObject page;
    public PageFlip pageFlip;
    /// <summary>
    /// Seconds accumulated in Update only while mRunLevelTimer is set. setScores rounds the value,
    /// so 12.4 becomes 12 and 12.6 becomes 13.
    /// </summary>
    protected float mLevelTimer = 0f;
    bool mRunLevelTimer = false;
    protected int mTotalOrbCount;
    protected int mCurrentOrbCount = 0;
    public int flipScore;
    public int timeScore;
    /// <summary>
    /// Raised by pageFlipped and reported as the recorded flip count.
    /// </summary>
    protected int flipCounter = 0;
    bool firstLevel = false;
    AnimationClip mOpenAnim;
    AnimationClip mCloseAnim;
    bool bCinematicMode = false;
    bool mKeyFound = false;
    public bool sunUp = true;
    Skylight skylight;

    public float levelTimer {
        get { return mLevelTimer; }
    }

    public bool runLevelTimer {
        get { return mRunLevelTimer; }
        set { mRunLevelTimer = value; }
    }

    public int totalOrbCount {
        get { return mTotalOrbCount; }
    }

    public int currentOrbCount {
        get { return mCurrentOrbCount; }
    }

    public AnimationClip openAnim {
        get { return mOpenAnim; }
    }

    public AnimationClip closeAnim {
        get { return mCloseAnim; }
    }

    public bool cinematicMode {
        get { return bCinematicMode; }
    }

    public bool keyFound {
        get { return mKeyFound; }
    }

    protected virtual void Awake() {
        // Only a world created before the first level is loaded registers itself here. Later
        // levels pass themselves to GameManager.switchLevels in transitionIn instead.
        if (!GameManager.firstLevelLoaded) GameManager.currentWorld = this;
        GameManager.currentScene = sceneIndex;
        Messenger.AddListener(ListenerNames.CINEMATIC_STARTING, cinematicGroundFunction);
        Messenger.AddListener(ListenerNames.CINEMATIC_ENDING, cinematicGroundFunction);
        Messenger.AddListener(ListenerNames.TRANSITION_IN, transitionInHandler);
        Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOutHandler);
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        Messenger.AddListener("StartNarration", startNarrationHandler);
        Messenger.AddListener("OrbCollected", orbCollected);
        Messenger.AddListener(ListenerNames.KEY_FOUND, keyCollected);
        Messenger.AddListener("SunUp", sunRise);
        Messenger.AddListener("SunDown", sunSet);
        // The first level's camera becomes the shared one. Later levels replace their own
        // reference with the shared camera and rebind its PlayerCamera to this world.
        if (GameManager.mainCamera == null) {
            GameManager.mainCamera = mainCamera;
            GameManager.audioListener = mainCamera.GetComponentInChildren<AudioListener>();
        }
        else {
            mainCamera = GameManager.mainCamera;
            playerCamera = mainCamera.GetComponent<PlayerCamera>();
            playerCamera.setReferences(this);
        }
        // Matching is a case-insensitive substring test. If several states match, the last one
        // iterated wins, and a name containing both words sets both clips.
        foreach (AnimationState state in page.animation) {
            if (state.name.ToLower().Contains("open")) {
                mOpenAnim = state.clip;
            }
            if (state.name.ToLower().Contains("close")) {
                mCloseAnim = state.clip;
            }
        }
        disableCameras();
        // Counted once here, so collectibles added to the page later are not in the goal total.
        mTotalOrbCount = page.GetComponentsInChildren<Collectible>().Length;
        // No active object tagged Key means the level has none, so the key counts as already
        // found.
        if (!GameObject.FindGameObjectWithTag("Key")) {
            mKeyFound = true;
        }
        if (!GameManager.firstLevelLoaded) {
            firstLevel = true;
        }
        else {
            transitionIn();
        }
    }

    void Start() {
        if (firstLevel) {
            GameManager.firstLevel(this);
            // These broadcasts run synchronously in this frame. Because this instance listens to
            // TRANSITION_COMPLETE, transitionComplete runs here and starts the timer.
            Messenger.Broadcast(ListenerNames.TRANSITION_IN);
            Messenger.Broadcast(ListenerNames.TRANSITION_COMPLETE);
            Messenger.Broadcast("StartNarration");
        }
        skylight = GameManager.commonAssets.skylight;
        if (sunUp) {
            skylight.switchColorState(Skylight.DAY);
        }
        else {
            skylight.switchColorState(Skylight.NIGHT);
        }
    }

    void Update() {
        if (mRunLevelTimer) {
            mLevelTimer += Time.deltaTime;
        }
    }

    void orbCollected() {
        mCurrentOrbCount++;
    }

    void keyCollected() {
        mKeyFound = true;
    }

    protected virtual void sunRise() {
        sunUp = true;
        // Messages can arrive between Awake and Start, before skylight is set. In that case only
        // sunUp changes, and Start applies it.
        if (skylight != null) {
            skylight.switchColorState(Skylight.DAY);
        }
        
    }

    void sunSet() {
        sunUp = false;
        if (skylight != null) {
            skylight.switchColorState(Skylight.NIGHT);
        }
    }

    public Transform[] storeLevelElements() {
        return page.GetComponentsInChildren<Transform>();
    }

    void disableCameras() {
        Camera[] cams = page.GetComponentsInChildren<Camera>();
        foreach (Camera cam in cams) {
            cam.enabled = false;
        }
    }

    public void enablePlayerInput() {
        if (player != null)
            playerController.canMove = true;
        if (mainCamera != null)
            playerCamera.isActive = true;
        if (page != null) {
            pageFlip.acceptInput = true;
        }
    }

    public void disablePlayerInput(bool disablePlayerController, bool disablePlayerCamera, bool disablePageFlip) {
        if (disablePlayerController) {
            playerController.canMove = false;
        }
        if (disablePlayerCamera) {
            playerCamera.isActive = false;
        }
        if (disablePageFlip) {
            pageFlip.acceptInput = false;
        }
    }

    public IEnumerator resetPages(bool enableInputAtReset) {
        pageFlip.flipSpeed = -1000;
        pageFlip.acceptInput = false;
        if (pageFlip.rightFlipped) {
            pageFlip.rightFlipped = false;
            // Jumps each flipped side's animation to 1% of its length.
            pageFlip.animation[pageFlip.rightFlipAnim.name].normalizedTime = 0.01f;
        }
        if (pageFlip.leftFlipped) {
            pageFlip.leftFlipped = false;
            pageFlip.animation[pageFlip.leftFlipAnim.name].normalizedTime = 0.01f;
        }
        // Waits roughly one frame's length before optionally restoring input. Cinematic mode
        // passes false, so input stays off.
        yield return new WaitForSeconds(Time.deltaTime);
        if (enableInputAtReset) {
            enablePlayerInput();
        }
    }

    void resetPagesGradual() {
        // Clears one side per call, right first: with both flipped, only the right is cleared and
        // the left stays flipped.
        if (pageFlip.rightFlipped) {
            pageFlip.rightFlipped = false;
        }
        else if (pageFlip.leftFlipped) {
            pageFlip.leftFlipped = false;
        }
    }

    public void enableCinematicMode(Camera cam, bool resetPagesImmediate) {
        // Broadcast before anything else changes, so listeners such as TriggerVolume reparent and
        // deactivate while player input is still on.
        Messenger.Broadcast(ListenerNames.CINEMATIC_STARTING);
        GameManager.commonAssets.pauseMenu.enabled = false;
        bCinematicMode = true;
        if (resetPagesImmediate) {
            StartCoroutine(resetPages(false));
        }
        else {
            resetPagesGradual();
        }
        disablePlayerInput(true, true, true);
        if (player != null)
            player.parent = null;
        // If cam is the main camera itself, it stays where it is; otherwise the main camera is
        // parented to cam and snapped to its pose.
        if (cam != mainCamera) {
            mainCamera.transform.parent = cam.transform;
            mainCamera.transform.rotation = cam.transform.rotation;
            mainCamera.transform.position = cam.transform.position;
        }
        // Hides every renderer under the main camera, children included, for the cinematic.
        Renderer[] meshes = mainCamera.GetComponentsInChildren<Renderer>();
        foreach (Renderer mesh in meshes) {
            mesh.enabled = false;
        }
    }

    public void disableCinematicMode() {
        bCinematicMode = false;
        GameManager.commonAssets.pauseMenu.enabled = true;
        enablePlayerInput();
        // Moves the camera back under the common assets object, away from cam or any camera chosen
        // by switchCameras.
        mainCamera.transform.parent = GameManager.commonAssets.transform;
        mainCamera.GetComponent<PlayerGUI>().bounceIn();
        // Broadcast last, after input is back on.
        Messenger.Broadcast(ListenerNames.CINEMATIC_ENDING);
    }

    protected void cinematicGroundFunction() {

    }

    public void switchCameras(Camera next) {
        mainCamera.transform.parent = next.transform;
        mainCamera.transform.rotation = next.transform.rotation;
        mainCamera.transform.position = next.transform.position;
    }

    public void hide(Renderer[] renderers, bool color) {
        foreach (Renderer renderer in renderers) {
            if (color) {
                // Writing renderer.material gives this renderer its own material instance; only
                // alpha changes and the colour stays the same.
                renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 0);
            }
            else {
                renderer.enabled = false;
            }
        }
    }

    public void unhide(Renderer[] renderers, bool color) {
        foreach (Renderer renderer in renderers) {
            if (color) {
                renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1);
            }
            else {
                renderer.enabled = true;
            }
        }
    }

    public IEnumerator fadeIn(GameObject obj, Renderer[] renderers, float time) {
        foreach (Renderer renderer in renderers) {
            // Each pass adds time times deltaTime to alpha. With time 2 and 0.02 s frames that is
            // 0.04, so about 25 passes take alpha from 0 to 1.
            float alpha = Mathf.Clamp(renderer.material.color.a + (time * Time.deltaTime), 0, 1);
            Color transparency = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha);
            renderer.material.color = transparency;
        }
        yield return new WaitForSeconds(Time.deltaTime);
        // Only the first renderer is checked, so renderers must be non-empty. The clamp makes
        // alpha reach exactly 1, which ends the chain of new coroutines with a fadeIn message
        // carrying obj.
        if (!Mathf.Approximately(renderers[0].material.color.a, 1)) {
            StartCoroutine(fadeIn(obj, renderers, time));
        }
        else {
            Messenger<GameObject>.Broadcast("fadeIn", obj);
        }
    }

    void transitionIn() {
        player.position = GameManager.commonAssets.playerStart.position;
        GameManager.switchLevels(this);
        disablePlayerInput(true, true, true);
        // Shaders are swapped to the shared transparent shader before hide zeroes the alpha.
        foreach (Renderer mesh in player.GetComponentsInChildren<Renderer>()) {
            mesh.material.shader = GameManager.commonAssets.transparentShader;
        }
        hide(player.GetComponentsInChildren<Renderer>(), true);
        // Splits the page clip's scaled length 90/10: a 2 s clip at rate 1 gives 1.8 s here and
        // 0.2 s in endOfAnimationDelay before TRANSITION_COMPLETE.
        StartCoroutine(completeTransition(page.animation.clip.length * GameManager.transitionAnimRate * 0.9f));
    }

    void transitionInHandler() {

    }

    protected virtual void transitionOutHandler() {

    }

    //Use this to delay when the next transition starts (i.e matching transition from out to in)
    IEnumerator completeTransition(float time) {
        // TRANSITION_IN goes out as soon as the coroutine starts, in the same frame as
        // transitionIn.
        Messenger.Broadcast(ListenerNames.TRANSITION_IN);
        if (!GameManager.skipAnimations) {
            yield return new WaitForSeconds(time);
            // The previous level is destroyed only when animations play; this step is skipped when
            // skipAnimations is set.
            GameManager.destroyLastLevel();
        }
        else {
            // WaitForSeconds(0) still yields, so the next step comes a frame later rather than
            // immediately.
            yield return new WaitForSeconds(0);
        }
        StartCoroutine(endOfAnimationDelay(page.animation.clip.length * GameManager.transitionAnimRate * 0.1f));
    }

    IEnumerator endOfAnimationDelay(float time) {
        if (!GameManager.skipAnimations) {
            yield return new WaitForSeconds(time);
        }
        else {
            yield return new WaitForSeconds(0);
        }
        Messenger.Broadcast(ListenerNames.TRANSITION_COMPLETE);
    }

    void transitionComplete() {
        // Unsubscribing inside the broadcast does not stop the current call. Later
        // TRANSITION_COMPLETE messages no longer restart the timer or clear skipAnimations.
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        if (GameManager.skipAnimations) {
            GameManager.skipAnimations = false;
        }
        mRunLevelTimer = true;
    }

    void transitionOut() {
        Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
    }

    public void pageFlipped() {
        flipCounter++;
    }

    public void selfDestruct() {
        GameManager.currentWorld = null;
        // Destroyed elements compare equal to null in Unity, so they are skipped.
        foreach (Transform element in GameManager.currentLevelElements) {
            if (element != null) {
                Destroy(element.gameObject);
            }
        }
        // Destroying this component runs OnDestroy, which removes the listeners, stops coroutines
        // and destroys the whole game object.
        Destroy(this);
    }

    public void setScores() {
        GameManager.score_goalTime = timeScore;
        GameManager.score_goalFlips = flipScore;
        GameManager.score_goalCoins = mTotalOrbCount;
        GameManager.score_recordedTime = Mathf.RoundToInt(mLevelTimer);
        GameManager.score_recordedCoins = mCurrentOrbCount;
        GameManager.score_recordedFlips = flipCounter;
    }

    void startNarrationHandler() {

    }

    protected virtual void OnDestroy() {
        Messenger.RemoveListener(ListenerNames.CINEMATIC_STARTING, cinematicGroundFunction);
        Messenger.RemoveListener(ListenerNames.CINEMATIC_ENDING, cinematicGroundFunction);
        Messenger.RemoveListener(ListenerNames.TRANSITION_IN, transitionInHandler);
        Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOutHandler);
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        Messenger.RemoveListener("StartNarration", startNarrationHandler);
        Messenger.RemoveListener("OrbCollected", orbCollected);
        Messenger.RemoveListener(ListenerNames.KEY_FOUND, keyCollected);
        Messenger.RemoveListener("SunUp", sunRise);
        Messenger.RemoveListener("SunDown", sunSet);
        // Stops pending transition coroutines so that their delayed broadcasts cannot fire after
        // this world is gone.
        StopAllCoroutines();
        Destroy(gameObject);
    }
}
