using UnityEngine;

/// <summary>
/// The last level's world. Its key sits in a cloud: CloudKey switches the world to FoundFinalKey
/// while the player stands on it.
/// </summary>
public class World_10 : WorldManager {

    const int LookingForKey = 0;
    public const int FoundFinalKey = 1;

    private int mState = LookingForKey;

    /// <summary>
    /// CloudKey asks on every physics step the player stays on the cloud, so only a change of
    /// state does anything; the key is found once.
    /// </summary>
    public void SwitchState(int newState) {
        if (newState == mState) {
            return;
        }
        mState = newState;
        if (mState == FoundFinalKey) {
            Messenger.Broadcast(ListenerNames.KEY_FOUND);
        }
    }
}
