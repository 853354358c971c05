/*
 * Keeps one persistent object holding inspector-assigned prefabs, cameras, audio sources, menus,
 * materials and hint textures for other scripts. In Awake the first instance registers itself as
 * GameManager.commonAssets, survives scene loads, adds BlockingVolumes to blockingVolumes, and
 * stores the transition camera's starting pose in GameManager before destroying that camera
 * object; any later instance destroys itself.
 */
using UnityEngine;

public class CommonAssets : MonoBehaviour {

	//Level Volumes
	public GameObject blockingVolumes;	//Container for BlockingVolumes Script

	//Camera Prefabs
	public Camera transitionCamera;

	//GUI Prefabs
	public Transform 	guiCamera;
	public Camera 		menuCamera;
	public Compass 		compass;
	public Skylight		skylight;
	
	//Audio Prefabs
	public MusicFade musicFader;
	public AmbienceFade ambienceFader;
	
	public AudioSource counterSource;
	public AudioSource ranksSource;
	public AudioSource cinematicSource;
    public AudioSource cinematicSourceB;
	//MenuManager Prefab Instances
    public PauseMenu	pauseMenu;
	public OptionsMenu	optionsMenu;
	
	//Particle Prefabs
	public GameObject collectionParticle;
	public GameObject collectionParticleSound;
	public GameObject instantiationParticle;
	public GameObject selectionParticle;
	public GameObject splashParticle;
	public GameObject landParticle;
	public GameObject poofParticle;
	public GameObject leftPageDownParticle;
	public GameObject rightPageDownParticle;
	
	//Mushroom Prefabs
	public GameObject  exclamationPrefab;

	//Materials & Shaders
    public Shader diffuseShader;
	public Shader transparentShader;
	
	public GameObject blockingVolumeShield;
	public Material mushroomMaterial_Gold;
	public Material mushroomMaterial_Purple;
	
	public Texture jumpHint_A;
	public Texture useHint_X;
	public Texture useHint_F;
	
	public Texture rightPageHint_RightTrigger;
	public Texture leftPageHint_LeftTrigger;
	public Texture rightPageHint_E;
	public Texture leftPageHing_Q;
	
	public Texture controlStickTexture;
	public Texture mouseTexture;
	
	//HUD/Object Prefabs
	public GameObject bookCover;
	public GameObject hint;
	public GameObject hintContainer;
	public GameObject moveIcon;
	public GameObject victoryKey;

	//Objects
	public Transform playerStart;
	
	void Awake(){
		// The first instance to wake wins; a copy that wakes while GameManager.commonAssets is
		// already set takes the else branch.
		if (GameManager.commonAssets == null) {
			Messenger.AddListener("PlayerEntered", new Callback(messengerReceiver));	
			Messenger.AddListener(ListenerNames.TRANSITION_OUT, new Callback(messengerReceiver));

			GameManager.commonAssets = this;
			
			// Requires a child AudioListener; GetComponentInChildren returns null without one and
			// this line would throw.
			GetComponentInChildren<AudioListener>().enabled = true;
			
			blockingVolumes.AddComponent<BlockingVolumes>();
			
			DontDestroyOnLoad(gameObject);
			
			GameManager.transitionCamera = transitionCamera;
			// The pose is read before the Destroy below, which removes the camera object at the
			// end of the frame.
			GameManager.transitionCameraDefaultPosition = transitionCamera.transform.position;
			GameManager.transitionCameraDefaultRotation = transitionCamera.transform.eulerAngles;
            // Replaces any inspector value with the shader named "Diffuse", or null if none is
            // found.
            diffuseShader = Shader.Find("Diffuse");
			Destroy(transitionCamera.gameObject);
		} else {
			//Handle duplicates
			Destroy(gameObject);
			return;
		}
	}
	
	void OnDestroy(){
		Messenger.RemoveListener("PlayerEntered", new Callback(messengerReceiver));
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, new Callback(messengerReceiver));
	}
	
	private void messengerReceiver(){
					
	}
}
