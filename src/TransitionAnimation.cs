using UnityEngine;

/// <summary>
/// Keeps the final NPC with its page: once the page has come in (TRANSITION_COMPLETE), the NPC
/// moves by as much as the page moves. FinalDoor's leave choice removes it, and the NPC stays put.
/// </summary>
public class TransitionAnimation : MonoBehaviour
{
    private Transform page;
    private Vector3 lastPagePosition;

    void Awake()
    {
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
    }

    void transitionComplete()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
        page = GameManager.currentPage.transform;
        lastPagePosition = page.position;
    }

    void LateUpdate()
    {
        if (page == null)
            return;

        transform.position += page.position - lastPagePosition;
        lastPagePosition = page.position;
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
    }
}
