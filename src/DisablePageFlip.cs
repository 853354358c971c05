using UnityEngine;

public class DisablePageFlip : MonoBehaviour
{

    void Start()
    {
        GameManager.currentWorld.pageFlip.acceptInput = false;
    }

    void Update()
    {
        // Checks every tenth frame, so something that turns input back on can keep it for up to
        // nine frames.
        if (Time.frameCount % 10 != 0)  //only perform this once every 10 frames to not affect performance when it isn't needed
            return;

        if (GameManager.currentWorld.pageFlip.acceptInput == true)
            GameManager.currentWorld.pageFlip.acceptInput = false;
    }
}
