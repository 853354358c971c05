using UnityEngine;

public class StealKeyScene : MonoBehaviour {

	//references setup in the editor
	public Transform playerPosition;
	public Transform bird;
	public Transform key;
	public GameObject scene03_BirdHoverWithKey;
	Camera stealKeyCamera;
	
	WorldManager world;
	Transform player;
	
	// Use this for initialization
	void Start () {
		world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		player = world.player;
		
		//destroy playerPosition's mesh renderer
		Destroy(playerPosition.renderer);
		
		//Grab the cam in the child object "cinematicCamera"
		stealKeyCamera = this.GetComponentInChildren<Camera>();
		
		//Hide the object on start
		world.hide(GetComponentsInChildren<Renderer>(), false);
		
		//Hide all game renderers of the hovering bird.
		//We can't disable the object due to having an animation playing on it.
		//Only worry about the renderers
		world.hide(scene03_BirdHoverWithKey.GetComponentsInChildren<Renderer>(), false);
	}
	
	//We know the player entered the trigger so we start the cinematic 
	//animation when the player enters the trigger and we have to set
	//the player's state/position to the animation.
	public void startCinematic() {
		//Unhide the object
		world.unhide(GetComponentsInChildren<Renderer>(), false);
		
		//Move the player to the cinematic position
		player.position = playerPosition.position;
		// Velocity is cleared so physics does not carry the player away from the cinematic
		// position.
		player.rotation = playerPosition.rotation;
		player.rigidbody.velocity = Vector3.zero;
		
		//Handle the WorldManager appropriately
		world.enableCinematicMode(stealKeyCamera, false);
		
		//Play the flying bird scene
		animation.Play();
	}
	
	void attachKeyToBird() {
		// Once parented, the key follows the bird's animated transform.
		key.parent = bird;
	}
	
	//AnimationClip is calling this
	void endOfCinematic() {
		// The animation is stopped before the cinematic ends so it does not keep running on the
		// hovering bird.
		animation.Stop();
		world.disableCinematicMode();
		
		//Unhide the object
		world.unhide(scene03_BirdHoverWithKey.GetComponentsInChildren<Renderer>(), false);
		
		// Removing the scene object means this cinematic cannot start again.
		Destroy(gameObject);
	}


}
