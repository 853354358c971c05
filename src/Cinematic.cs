/*
 * Plays a one-shot animated cutscene. Start hides every child camera and renderer. BeginCinematic
 * shows the renderers, switches the world into cinematic mode through startCamera and plays the
 * Animation. LateUpdate then waits for the animation to stop, leaves cinematic mode and destroys
 * the object. BeginCinematic needs Start to have run first, because world is assigned there.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class Cinematic : MonoBehaviour {

    public Camera startCamera;
    protected WorldManager world;

    private bool _cinematicStarted = false;
    
    protected virtual void Start()
    {
		world = GameManager.currentWorld;

		animation.playAutomatically = false;

        foreach (Camera cam in GetComponentsInChildren<Camera>())
            cam.enabled = false;

        foreach (Renderer r in GetComponentsInChildren<Renderer>())
            r.enabled = false;
    }

    void LateUpdate()
    {
        // Before BeginCinematic, animation.isPlaying is false, so without this flag the object
        // would end cinematic mode and destroy itself on its first frame.
        if (!_cinematicStarted)
            return;

        if (!animation.isPlaying)
        {
            world.disableCinematicMode();
            Destroy(this.gameObject);
        }
    }

    public virtual void BeginCinematic()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
            r.enabled = true;

        world.enableCinematicMode(startCamera, false);

        animation.Play();
        _cinematicStarted = true;
    }
	
}
