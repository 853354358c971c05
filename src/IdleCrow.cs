using UnityEngine;

/// <summary>
/// A crow idling on its perch until DasBirds sends it off at TRANSITION_COMPLETE.
/// </summary>
public class IdleCrow : MonoBehaviour
{
    private AnimationClip flyAnim;

    void Awake()
    {
        // The default clip is the idle one; the clip with "fly" in its name takes the crow away.
        foreach (AnimationState state in animation)
        {
            if (state.name.ToLower().Contains("fly"))
                flyAnim = state.clip;
        }
    }

    public void fly()
    {
        animation.Play(flyAnim.name);
    }
}
