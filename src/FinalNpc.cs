using UnityEngine;

/// <summary>
/// The NPC at the final door. FinalDoor folds it away (its clip backwards) when the player
/// arrives; the decision camera's animation opens it again, and once it stands open the door
/// fades in the stay/leave choice.
/// </summary>
public class FinalNpc : MonoBehaviour
{
    public FinalDoor finalDoor;

    private bool opening;

    public void open()
    {
        animation[animation.clip.name].normalizedTime = 0f;
        animation[animation.clip.name].speed = 1f;
        animation.Play();
        opening = true;
    }

    void Update()
    {
        if (opening && !animation.isPlaying)
        {
            opening = false;
            finalDoor.beginRendererFade();
        }
    }
}
