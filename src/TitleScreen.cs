/*
 * Runs the title sequence. Start hides the menu, briefly plays the menu and legal clips in
 * reverse, and flies the camera from cameraPos_1 to cameraPos_2 over 10 s. 0.1 s after arrival,
 * Update opens the menu and moves the camera along cameraPos_2, 2b and 3 over 3 s. Meanwhile two
 * black faders fade out; once the front one is gone, the legal scroll rolls out, stays 5 s, rolls
 * back and slides to scrollDestination over 6 s. The object is destroyed after both the menu
 * opening and the scroll removal, whichever comes last.
 */
using UnityEngine;
using System.Collections;

public class TitleScreen : MonoBehaviour 
{		
	public GameObject 		legalScreen;
	public Camera mainCamera;
	
	public Transform 		cameraPos_1;
	public Transform 		cameraPos_2;
	public Transform 		cameraPos_2b;
	public Transform 		cameraPos_3;
	private Vector3[] 		path;
	
	public Camera 			scrollCamera;
	public Transform 		scrollDestination;
	
	public Renderer 		fader_fore;
	public Renderer		 	fader_back;
	public Transform 		backFaderPivot;
	
	public Renderer 		pressStart;
	
	public MainMenu 		mainMenuScript;
	public Menu 			openMainMenuScript;
	public Renderer 		bookCover;
	
	private bool 			bookOpenable;
	
	private AudioSource 	cinematicSource;
	private AudioClip 		pageScrollSound;
	private Vector3 		startPos = Vector3.zero;
	private Vector3 		startRot = Vector3.zero;
	
	protected void Awake()
	{
		// Both menus stay closed until bookOpenable is raised after the camera fly-in.
		mainMenuScript.allowOpen = false;
		openMainMenuScript.allowOpen = false;
		
		mainMenuScript.overrideCameraStartPosition = true;
		openMainMenuScript.overrideCameraStartPosition = true;
		
		path = new Vector3[] { cameraPos_2.position, cameraPos_2b.position, cameraPos_3.position };
		
		startPos = cameraPos_1.position;
		startRot = cameraPos_1.eulerAngles;
		
		// Both faders start as opaque black.
		fader_back.material.color = new Color( 0f, 0f, 0f, 1f );
		fader_fore.material.color = new Color( 0f, 0f, 0f, 1f );
	}
	
	protected void Start()
	{
		mainCamera = GameManager.mainCamera;
		
		scrollCamera.enabled = true;
		fader_back.enabled = true;
		fader_fore.enabled = true;
		
		StartCoroutine( mainMenuStart() );
		
		StartCoroutine( frontFaderDelay() );
		StartCoroutine( backFaderDelay() );
		
		cinematicSource = GameManager.commonAssets.cinematicSource;
		pageScrollSound = GameManager.audioAssets.textScroll;
	}
	
	protected void Update()
	{
		// This runs once: it clears the flag, so the menu transition is never started twice. The
		// object goes now, or with the scroll camera if the scroll is still sliding away.
		if( bookOpenable )
		{
			mainMenuScript.allowOpen = true;
			openMainMenuScript.allowOpen = true;
			
			mainMenuScript.transition();
			openMainMenuScript.transition();
			
			foreach( Renderer r in mainMenuScript.GetComponentsInChildren<Renderer>() )
			{
				r.enabled = true;
			}
			
			Hashtable camPan = new Hashtable() { { "path", path }, { "time", 3 }, { "easetype", iTween.EaseType.linear } };
			Hashtable camRot = new Hashtable() { { "rotation", cameraPos_3.eulerAngles }, { "time", 3 }, { "easetype", iTween.EaseType.linear } };
			
			iTween.MoveTo( mainCamera.gameObject, camPan );
			iTween.RotateTo( mainCamera.gameObject, camRot );
			
			bookOpenable = false;
			
			if( !scrollCamera ) Destroy( gameObject );
		}
	}
	
	IEnumerator mainMenuStart()
	{
		foreach( Renderer menuRenderer in mainMenuScript.GetComponentsInChildren<Renderer>() )
		{
			menuRenderer.enabled = false;
		}
		
		bookCover.enabled = true;
		
		mainMenuScript.animation.clip = mainMenuScript.openAnimation;
		mainMenuScript.animation[mainMenuScript.openAnimation.name].normalizedTime = 1f;
		mainMenuScript.animation[mainMenuScript.openAnimation.name].speed = -1f;
		mainMenuScript.animation.Play();
		
		legalScreen.animation[legalScreen.animation.clip.name].normalizedTime = 1f;
		legalScreen.animation[legalScreen.animation.clip.name].speed = -1f;
		legalScreen.animation.Play();
		
		// Waits just past one frame's duration, so each reversed clip runs for about a frame
		// before being stopped.
		yield return new WaitForSeconds( Time.deltaTime * 1.00001f );
		
		mainMenuScript.animation.Stop();
		legalScreen.animation.Stop();
		
		// The camera is detached and placed at cameraPos_1; the back fader pivot becomes its
		// child, so the fader moves with the camera.
		mainCamera.transform.parent = null;
		mainCamera.transform.position = startPos;
		mainCamera.transform.eulerAngles = startRot;
		backFaderPivot.parent = mainCamera.transform;
		
		// iTween calls cameraMoveComplete on this object when the 10 s ease-in-out move ends.
		Hashtable cameraMoveHash = new Hashtable() 
		{ 
			{ "position", cameraPos_2.position },
			{ "time", 10 },
			{ "oncompletetarget", gameObject },
			{ "oncomplete", "cameraMoveComplete" },
			{ "easetype", iTween.EaseType.easeInOutQuad }
		};
		
		iTween.MoveTo( mainCamera.gameObject, cameraMoveHash );
	}
	
	void cameraMoveComplete()
	{
		// Once the fly-in ends, the camera is parented to the common assets object.
		mainCamera.transform.parent = GameManager.commonAssets.transform;
		
		StartCoroutine( titleScreenDelay() );
	}
	
	IEnumerator titleScreenDelay()
	{
		yield return new WaitForSeconds( 0.1f );
		
		bookOpenable = true;
	}
	
	IEnumerator frontFaderDelay()
	{
		yield return new WaitForSeconds( 0.5f );
		StartCoroutine( fadeFrontFader() );
	}
	
	IEnumerator backFaderDelay()
	{
		yield return new WaitForSeconds( 2f );
		StartCoroutine( fadeBackFader() );
	}
	
	IEnumerator fadeFrontFader()
	{
		// Each step lowers alpha by 2 per second of frame time, waits a frame, and starts a fresh
		// coroutine. At 60 fps that is about 0.033 per step, so the fader clears in about 30
		// steps, roughly 0.5 s.
		float alpha = Mathf.Clamp( fader_fore.material.color.a - Time.deltaTime * 2f, 0f, 1f );
		fader_fore.material.color = new Color( fader_fore.material.color.r, fader_fore.material.color.g, fader_fore.material.color.b, alpha );
		
		yield return new WaitForSeconds( Time.deltaTime );
		
		if( alpha > 0f )
		{
			StartCoroutine( fadeFrontFader() );
		}
		else
		{
			Destroy( fader_fore.gameObject );
			// The legal scroll rolls out only after the front fader is destroyed, about 1 s after
			// Start (0.5 s delay plus 0.5 s fade).
			rollOutLegalScreen();
		}
	}
	
	IEnumerator fadeBackFader()
	{
		// Same stepping at 1/4.5 per second, so from alpha 1 the back fader takes about 4.5 s and
		// is gone roughly 6.5 s after Start.
		float alpha = Mathf.Clamp( fader_back.material.color.a - Time.deltaTime / 4.5f, 0f, 1f );
		fader_back.material.color = new Color( fader_back.material.color.r, fader_back.material.color.g, fader_back.material.color.b, alpha );
		
		yield return new WaitForSeconds( Time.deltaTime );
		
		if( alpha > 0f )
		{
			StartCoroutine( fadeBackFader() );
		}
		else
		{
			Destroy( fader_back.gameObject );
		}
	}
	
	void rollOutLegalScreen()
	{
		legalScreen.animation[legalScreen.animation.clip.name].normalizedTime = 1f;
		legalScreen.animation[legalScreen.animation.clip.name].speed = -1f;
		legalScreen.animation.Play();
		
		StartCoroutine( legalScreenTimer() );
		
		cinematicSource.clip = pageScrollSound;
		cinematicSource.Play();
	}
	
	IEnumerator legalScreenTimer()
	{
		// After 5 s the clip plays forward from the start, the scroll sound replays, and the
		// scroll is moved away.
		yield return new WaitForSeconds( 5f );
		
		legalScreen.animation[legalScreen.animation.clip.name].normalizedTime = 0f;
		legalScreen.animation[legalScreen.animation.clip.name].speed = 1f;
		legalScreen.animation.Play();
		
		cinematicSource.clip = pageScrollSound;
		cinematicSource.Play();
		
		Hashtable moveScrollCamHash = new Hashtable() 
		{ 
			{ "position", scrollDestination.position },
			{ "time", 6 },
			{ "oncompletetarget", gameObject },
			{ "oncomplete", "destroyScroll" },
			{ "easetype", iTween.EaseType.easeInOutQuad }
		};
		
		// The tween moves legalScreen itself and calls destroyScroll when it ends.
		iTween.MoveTo( legalScreen, moveScrollCamHash );
	}
		
	void destroyScroll()
	{
		Destroy( scrollCamera.gameObject );
		// If the menu has already opened, this is the last step and the object goes; otherwise
		// Update destroys it after opening the menu, since scrollCamera is then gone.
		if( mainMenuScript.allowOpen ) Destroy( gameObject );
	}
}
