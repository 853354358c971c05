/*
 * Runs a bird-clearing cinematic through the handlers marked as animation triggers:
 * startCinematic, destroyBirds once per bird, then endCinematic, which grows the beanstalk and
 * removes this object.
 */
using UnityEngine;

public class DestroyCrowScene : MonoBehaviour {
	public GameObject crazyBirds;
	public GameObject[] birds;
	int birdCounter = 0;
	
	public GameObject deathParticle;
	public Camera birdCam;
	
	public World_01 world;
	FarmBeanstalk beanstalk;
	
	// Use this for initialization
	void Start () {
		// Uses the World_01 on the main camera when none was assigned in the editor.
		if(!world) {
			world = Camera.main.GetComponent<World_01>();
		}
		
		beanstalk = world.beanstalk;
		
		animation.playAutomatically = false;
	}
	
	/*Animation Triggers*/
	void startCinematic() {
		Destroy(crazyBirds);
		
		world.enableCinematicMode(birdCam, false);
		world.unhide(GetComponentsInChildren<Renderer>(), false);
		
		Messenger.Broadcast("crowsFlyAway");
	}
	
	void destroyBirds() {
		// Each call takes the next bird in array order, so at most birds.Length calls are valid.
		Instantiate(deathParticle, birds[birdCounter].transform.position, Quaternion.identity);
		Destroy(birds[birdCounter]);
		
		birdCounter++;
	}

	void endCinematic() {
		world.disableCinematicMode();
		beanstalk.Grow();
		
		Destroy(gameObject);
	}
}
