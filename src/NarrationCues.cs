/*
 * Plays two one-off narration clips on this object's AudioSource from the page-flip state.
 * uprightDialogue plays when the left page stands upright. flipDialogue plays when it is flipped,
 * which also marks the DialogueNPC's narration complete and stops its audio.
 */
using UnityEngine;

public class NarrationCues : MonoBehaviour
{

    public AudioClip flipDialogue;
    public AudioClip uprightDialogue;

    private DialogueNPC NPC;
    private PageFlip pageFlip;

    private bool flipDialoguePlayed;
    private bool uprightDialoguePlayed;

    void Start()
    {
        pageFlip = GameManager.currentWorld.pageFlip;
        NPC = GetComponent<DialogueNPC>();
    }

    void Update()
    {
        // Once the upright clip has played, nothing else runs, so the flip clip can only start
        // before it.
        if (uprightDialoguePlayed)
            return;

        if (pageFlip.leftUpright)
        {
            audio.clip = uprightDialogue;
            audio.Play();
            uprightDialoguePlayed = true;
        }

        if (flipDialoguePlayed)
            return;

        if (pageFlip.leftFlipped)
        {
            NPC.narrationComplete = true;
            NPC.audio.Stop();

            audio.clip = flipDialogue;
            audio.Play();
            flipDialoguePlayed = true;
        }
    }
}
