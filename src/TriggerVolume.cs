/*
 * Marks the volume as activated while the player stays inside it, up to maxTriggerCount
 * activations, but only while the pages are not flipping. Each Update asks pageCheck whether a
 * flip is under way. If one is, the volume rejoins its original parent and drops its activation;
 * otherwise it is detached to the scene root. TRANSITION_COMPLETE recomputes the page side, and
 * CINEMATIC_STARTING forces the reparent.
 */
using UnityEngine;

public class TriggerVolume : MonoBehaviour {

    public int maxTriggerCount;
    public bool activeWhenUpright;
    protected bool mActivated;
    protected bool mJustLeft;
    protected int triggerCount = 0;
    protected bool leftPage = false;
    protected bool bFlipping = false;
    Transform parent;
    protected WorldManager world;
    protected PageFlip pageFlip;
    public bool overrideParentage = false;

    public bool activated {
        get { return mActivated; }
        set { mActivated = value; }
    }

    public bool justLeft {
        get { return mJustLeft; }
    }

    public bool flipping {
        get { return bFlipping; }
    }

    protected virtual void Awake() {    //Initialization Function
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, determinePage);
        gameObject.layer = 2;
        collider.isTrigger = true;
        // A negative limit becomes 0, which OnTriggerStay treats as no limit; for example, -3
        // allows unlimited activations.
        if (maxTriggerCount < 0) {
            maxTriggerCount = 0;
        }
        parent = transform.parent;
        // The side is first taken from local x and later redone from world x in determinePage.
        // Both only ever set leftPage to true.
        if (transform.localPosition.x > 0) {
            leftPage = true;
        }
        Messenger.AddListener(ListenerNames.CINEMATIC_STARTING, reparent);
    }

    protected virtual void Start() {
        if (!world) {
            world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
        }
        pageFlip = world.pageFlip;
    }

    protected virtual void Update() {
        // With overrideParentage set, bFlipping keeps its last value and the parent is never
        // changed here.
        if (overrideParentage) return;
        bFlipping = pageCheck();
        if (bFlipping) {
            reparent();

        }
        else {
            deparent();
        }
    }

    void LateUpdate() {
        // justLeft is true from OnTriggerExit until this LateUpdate, so other scripts can read it
        // during that frame's Update.
        if (mJustLeft) {
            mJustLeft = false;
        }
    }

    void reparent() {
        transform.parent = parent;
        mActivated = false;
    }

    void deparent() {
        transform.parent = null;
    }

    void OnTriggerStay(Collider other) {
        if (bFlipping) return;
        // mActivated stays true until exit or a reparent, so one stay counts once. With
        // maxTriggerCount 2, the first two entries activate and the third does nothing.
        if (other.tag == "Player" && !mActivated) {
            if (maxTriggerCount == 0 || triggerCount < maxTriggerCount) {
                mActivated = true;
                triggerCount++;
            }
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            mActivated = false;
            mJustLeft = true;
        }
    }

    void determinePage() {
        if (transform.position.x > 0) {
            leftPage = true;
        }
    }

    //Checks flip status to determine if trigger can be activated or not
    protected bool pageCheck() {
        // Both pages down means no flip, so this returns false. Otherwise a side counts as
        // flipping when it is neither down nor upright.
        if (pageFlip.rightDown && pageFlip.leftDown) return false;
        if (activeWhenUpright) {
            if (leftPage) {
                return leftPageCheck();
            }
            else {
                return rightPageCheck();
            }
        }
        else {
            if (leftPageCheck()) return true;
            if (rightPageCheck()) return true;
            return false;
        }
    }

    bool leftPageCheck() {
        if (pageFlip.leftDown) {
            return false;
        }
        else if (pageFlip.leftUpright) {
            return false;
        }
        return true;
    }

    bool rightPageCheck() {
        if (pageFlip.rightDown) {
            return false;
        }
        else if (pageFlip.rightUpright) {
            return false;
        }
        return true;
    }

    void OnDestroy() {
        Destroy(gameObject);
        Messenger.RemoveListener(ListenerNames.CINEMATIC_STARTING, reparent);
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, determinePage);
    }
}
