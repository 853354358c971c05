using UnityEngine;

public class CloudsKeyScene : MonoBehaviour {
	//references setup in the editor
	public TriggerVolume keyTrigger;
	
	public AudioSource doorAudio;
	public GameObject key;
	public GameObject keyParticle;
	public GameObject doorScene;
	GameObject door;
	
	public GameObject idleBirds;
	
	public ParticleEmitter doorParticle;
	public Light doorLight;
	
	public Camera cam1;
	public Camera cam2;
	public WorldManager world;
	
	public float maxBrightness = 8f;
	
	private bool triggered;
	private bool lightUp;

	// Use this for initialization
	void Start () {
		world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		animation.playAutomatically = false;
		
		door = doorScene.GetComponentInChildren<Animation>().gameObject;
		door.animation.playAutomatically = false;
		
		doorParticle.emit = false;
	}
	
	// Update is called once per frame
	void Update () {
		// The flag short-circuits this check, so the destroyed trigger is never read again and the
		// cinematic starts only once.
		if (!triggered && keyTrigger.activated) {
			triggered = true;
			animation.Play();
			Destroy(keyTrigger);
		}
		
		if (lightUp) {
			float val;
			// Both grow by 10 per second; at 60 fps that is about 0.17 per frame, so intensity
			// reaches its cap of maxBrightness (8 by default) in about 0.8 s.
			doorLight.intensity = val = doorLight.intensity + 10 * Time.deltaTime;
			doorLight.intensity = Mathf.Clamp(val, 0.0f, maxBrightness);
			
			doorLight.range = val = doorLight.range + 10 * Time.deltaTime;
			doorLight.range = Mathf.Clamp(val, 0.0f, 20f);
			
			// The clamp sets exactly maxBrightness, so this ends the fade, and range stops growing
			// too, at about maxBrightness if it started near zero.
			if (Mathf.Approximately(doorLight.intensity, maxBrightness)) {
				lightUp = false;
			}
		}
	}
	
	/*Animation Triggers*/
	void startOfCinematic() {
		world.enableCinematicMode(cam1, false);
	}
	
	void destroyKey() {
		Instantiate(keyParticle, key.transform.position, Quaternion.identity);
		
		Destroy(key);
	}
	
	void switchCameras() {
		world.switchCameras(cam2);
		door.animation.Play();
		doorParticle.emit = true;
		lightUp = true;
	}
	
	void endOfCinematic() {
		world.disableCinematicMode();

		// Destroying this object also ends the light fade in Update.
		Destroy(gameObject);
	}
	
	/*Audio Setup*/
	//Called in the animation clip
	void audioHandler() {
		//...setup the doorAudio to emit the opening sound...
		doorAudio.rolloffMode = AudioRolloffMode.Linear;
		doorAudio.playOnAwake = false;
		doorAudio.Play();
	}
}
