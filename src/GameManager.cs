/*
 * Holds the game's global static state: input device, camera references, recorded and goal scores,
 * per-level ranks, and which world, page and level elements are current and which are last.
 * firstLevel seeds the current world without any transition, while switchLevels moves current into
 * last and then cueAnimations runs the page turn, in which the new page's clip starts at its end
 * with negative speed so it plays backward. reverseTransition, set by the menu and level
 * transition methods, swaps which clips play and mirrors the slide directions. Scenes are loaded
 * additively by the transition methods and fully by hardLoadNewLevel, and destroyLastLevel removes
 * the stored elements of the previous level.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour 
{
	public static bool firstLevelLoaded = false;
	public const string KEYBOARD = "keyboard";
	public const string CONTROLLER = "controller";
	public static string inputDevice = KEYBOARD;
	public static Camera transitionCamera;
	public static Vector3 transitionCameraDefaultPosition = Vector3.zero;
	public static Vector3 transitionCameraDefaultRotation = Vector3.zero;
	public static float transitionCameraSpeed = 5;
	public static AudioListener audioListener;
	public static int currentScene = 0;
	public static int score_recordedTime = 0;
	public static int score_recordedCoins = 0;
	public static int score_recordedFlips = 0;
	public static int score_goalTime = 0;
	public static int score_goalCoins = 0;
	public static int score_goalFlips = 0;
	/// <summary>
	/// Ten entries of rank 3; setInitialLevelRanks writes the same value back with a fixed bound of
	/// 10, so the array must keep at least ten entries.
	/// </summary>
	public static int[] levelRanks = {3, 3, 3, 3, 3, 3, 3, 3, 3, 3};

	public static WorldManager currentWorld;
	public static WorldManager lastWorld;
	public static GameObject currentPage;
	public static GameObject lastPage;
	public static Transform[] currentLevelElements;
	public static Transform[] lastLevelElements;
	public static CommonAssets commonAssets;
	public static AudioAssets audioAssets;
	public static MenuList menuList;
	public static Camera mainCamera;
	private static PlayerCamera playerCamera;
	public static bool reverseTransition = false;
	/// <summary>
	/// Scales both clip speed and tween time, in opposite senses: clips play at this speed, but
	/// page slides last clip length * rate * 0.9 and menu slides 8 * rate seconds, so rate 1 gives
	/// an 8 second menu slide and rate 2 gives 16.
	/// </summary>
	public  static float transitionAnimRate = 1.0f;
	
	/// <summary>
	/// When true, cueAnimations still assigns the clips and their start times but never calls Play,
	/// and the new page is snapped to the origin instead of sliding.
	/// </summary>
	public static bool skipAnimations = false;
	public static float sunTransitionTime = 0;

	public static void firstLevel(WorldManager startWorld){

		currentWorld = startWorld;
		currentPage  = startWorld.page;
		// Kept so a later switchLevels can move it into lastLevelElements for destroyLastLevel.
		currentLevelElements = startWorld.storeLevelElements();

		firstLevelLoaded = true;
	}
	
	public static void setInitialLevelRanks(){
		for(int i = 0; i < 10; i ++){
			levelRanks[i] = 3;
		}
	}
	
	public static void switchInputDevice(string newInputDevice){
		inputDevice = newInputDevice;
	}

	public static void switchLevels(WorldManager newWorld){
		// On the first switch there is no current world, so the last fields keep their old values
		// and cueAnimations skips the outgoing page if lastPage is null.
		if(currentWorld != null){
			lastWorld = currentWorld;
			lastPage  = currentPage;
			lastLevelElements = currentLevelElements;
		}
		currentWorld = newWorld;
		currentPage  = newWorld.page;
		currentLevelElements = newWorld.storeLevelElements();
		
		// Must run after the current and last fields are updated, since it reads both.
		cueAnimations();
	}
	private static void cueAnimations(){	
		if(!reverseTransition){
			if(lastPage != null){
				lastPage.animation.clip = lastWorld.closeAnim;
				lastPage.animation[lastWorld.closeAnim.name].normalizedTime = 0.0f;
				lastPage.animation[lastWorld.closeAnim.name].speed          = transitionAnimRate;
				// Destroys the WorldManager component, not the page object, so the old page keeps
				// animating and sliding.
				GameObject.Destroy(lastWorld);
				if(!skipAnimations){
					lastPage.animation.Play();
				}

				// The slide time comes from the incoming world's close clip: a 2 second clip at
				// rate 1 gives 2 * 1 * 0.9 = 1.8 seconds, so the slide ends slightly before the
				// turn.
				iTween.MoveTo(lastPage.gameObject, 
					          new Vector3( 0.3f, -0.3f, 0 ), 
				          	  currentPage.animation[currentWorld.closeAnim.name].length * transitionAnimRate * 0.90f);

			}
			if( !skipAnimations ){
				// The new page starts down and to the left and slides to the origin; the reverse
				// branch starts it at +0.3 x instead.
				currentPage.transform.position = new Vector3(-0.3f, -0.3f, 0 );
				iTween.MoveTo(currentPage.gameObject, Vector3.zero, 
				              currentPage.animation[currentWorld.closeAnim.name].length * transitionAnimRate * 0.90f);
			}else{
				currentPage.transform.position = Vector3.zero;
			}
			currentPage.animation.clip = currentWorld.openAnim;
			// normalizedTime 1 together with a negative speed plays the open clip from its end
			// back to its start.
			currentPage.animation[currentWorld.openAnim.name].normalizedTime = 1.0f;
			currentPage.animation[currentWorld.openAnim.name].speed = -transitionAnimRate;
		}else{
			if(lastPage != null){
				// Mirrors the forward turn: the old page plays its open clip forward, as
				// levelToMenuTransition does for a reverse exit.
				lastPage.animation.clip = lastWorld.openAnim;
				lastPage.animation[lastWorld.openAnim.name].normalizedTime = 0.0f;
				lastPage.animation[lastWorld.openAnim.name].speed = transitionAnimRate;
				GameObject.Destroy(lastWorld);
				if(!skipAnimations){
					lastPage.animation.Play();
				}

				// In reverse the old page slides off to the left instead of the right.
				iTween.MoveTo(lastPage.gameObject, 
					          new Vector3( -0.3f, -0.3f, 0 ), 
					          currentPage.animation[currentWorld.closeAnim.name].length * transitionAnimRate * 0.90f);

			}
			if( !skipAnimations ){
				currentPage.transform.position = new Vector3(0.3f, -0.3f, 0 );
				iTween.MoveTo(currentPage.gameObject, Vector3.zero, 
				              currentPage.animation[currentWorld.openAnim.name].length * transitionAnimRate * 0.90f);
			}else{
				currentPage.transform.position = Vector3.zero;
			}
			
			// In reverse the incoming page plays its close clip backward, mirroring the forward
			// case.
			currentPage.animation.clip = currentWorld.closeAnim;
			currentPage.animation[currentWorld.closeAnim.name].normalizedTime = 1.0f;
			currentPage.animation[currentWorld.closeAnim.name].speed = -transitionAnimRate;
		}
		// Both branches only set up the incoming clip, so Play happens here once for either
		// direction.
		if(!skipAnimations){
			currentPage.animation.Play();
		}
	}
	public static void transitionOut(int nextLevel){
		// Sends the camera back to its default pose over transitionCameraSpeed seconds; because
		// the scene is added, the current level stays loaded until something destroys it.
		iTween.MoveTo(mainCamera.gameObject, transitionCameraDefaultPosition, transitionCameraSpeed);
		iTween.RotateTo(mainCamera.gameObject, transitionCameraDefaultRotation, transitionCameraSpeed);
		currentScene = nextLevel;
		Application.LoadLevelAdditive(nextLevel);
	}

	public static void hardLoadNewLevel(int nextLevel){
		commonAssets.skylight.hardSwitchColorState();
		// The int overload also hard-switches the skylight colour state and stops tweens only when
		// some exist; the string overload does neither check.
		if(iTween.tweens.Count > 0){
			iTween.Stop();
		}
		// Static fields survive a scene load, so the world references are cleared before replacing
		// the scene.
		lastWorld = null;
		GameObject.Destroy(currentWorld);
		currentWorld = null;
		Application.LoadLevel(nextLevel);
	}
	public static void hardLoadNewLevel(string nextLevel){
		lastWorld = null;
		GameObject.Destroy(currentWorld);
		currentWorld = null;
		iTween.Stop();
		Application.LoadLevel(nextLevel);
	}
	
	public static void menuTransition(Transform currentMenu, GameObject nextMenuPage, bool playReverse){
		reverseTransition = playReverse;
		Vector3 menuPosition = currentMenu.position;

		// Stops every child animation so the outgoing menu is frozen while it slides away.
		Animation[] anims = currentMenu.GetComponentsInChildren<Animation>();
		foreach(Animation anim in anims){
			anim.Stop();
		}
	
		if(!reverseTransition){
			GameObject newMenu = (GameObject)GameObject.Instantiate(nextMenuPage, menuPosition + new Vector3(-0.3f, -0.3f, 0), Quaternion.identity);
			// The instance is found again by the "(Clone)" suffix Unity adds to instantiated
			// names.
			GameObject newMenuObject = GameObject.Find(nextMenuPage.name + "(Clone)");
			
			// The old menu slides right and down while the new one moves from its offset start
			// into the old menu's position; the reverse branch mirrors the x offsets.
			iTween.MoveTo(currentMenu.gameObject, menuPosition + new Vector3(0.3f, -0.2f, 0),   8.0f * transitionAnimRate);
			iTween.MoveTo(newMenuObject, menuPosition, 8.0f * transitionAnimRate);
		}else{
			GameObject.Instantiate(nextMenuPage, menuPosition + new Vector3(0.3f, -0.3f, 0), Quaternion.identity);
			GameObject newMenuObject = GameObject.Find(nextMenuPage.name + "(Clone)");
			
			iTween.MoveTo(currentMenu.gameObject, menuPosition + new Vector3(-0.3f, -0.2f, 0),   8.0f * transitionAnimRate);
			iTween.MoveTo(newMenuObject, menuPosition , 8.0f * transitionAnimRate);
		}
	}
	public static void menuToLevelTransition( int nextLevelScene,Transform currentMenu, bool playInReverse ){
		reverseTransition = playInReverse;
		if( lastWorld != null ){
			lastWorld = null;
		}
		currentScene = nextLevelScene;
		// The main camera is snapped to the menu camera pose before the level scene is added.
		mainCamera.transform.position = commonAssets.menuCamera.transform.position;
		mainCamera.transform.rotation = commonAssets.menuCamera.transform.rotation;
		if(!reverseTransition){
			iTween.MoveTo(currentMenu.gameObject, currentMenu.position + new Vector3(0.3f, -0.2f, 0),   8.0f * transitionAnimRate);
		}else{
			iTween.MoveTo(currentMenu.gameObject, currentMenu.position + new Vector3(-0.3f, -0.2f, 0),  8.0f * transitionAnimRate);
		}
		Application.LoadLevelAdditive(nextLevelScene);
	}
	public static void levelToMenuTransition(GameObject newMenuPage, bool playInReverse){
		reverseTransition = playInReverse;
		iTween.MoveTo(mainCamera.gameObject, transitionCameraDefaultPosition, transitionCameraSpeed);
		iTween.RotateTo(mainCamera.gameObject, transitionCameraDefaultRotation, transitionCameraSpeed);
		// The new menu settles at this point, starting 0.3 to the left, or to the right in
		// reverse.
		Vector3 newMenuLocation = new Vector3(0, -1.75f, 0 );
		Hashtable pageAnimParams;
		GameObject newMenu;
		if(!reverseTransition){
			newMenu = (GameObject)GameObject.Instantiate(newMenuPage, newMenuLocation + new Vector3(-0.3f, -0.3f, 0), Quaternion.identity);
			GameObject newMenuObject = GameObject.Find(newMenuPage.name + "(Clone)");
			
			pageAnimParams = new Hashtable();
			pageAnimParams.Add("position", new Vector3( 0.3f, -0.1f, 0 ) );
			// The page slide is timed from the close clip in both branches, and on completion
			// sends "selfDestruct" to the current world's GameObject.
			pageAnimParams.Add("time", currentPage.animation[currentWorld.closeAnim.name].length * transitionAnimRate * 0.9f);
			pageAnimParams.Add("oncompletetarget", currentWorld.gameObject);
			pageAnimParams.Add("oncomplete", "selfDestruct");
			
			
			// A forward exit plays the close clip forward from its start, and the reverse branch
			// plays the open clip forward instead.
			currentPage.animation.clip = currentWorld.closeAnim;
			currentPage.animation[currentWorld.closeAnim.name].normalizedTime = 0 ;
			currentPage.animation[currentWorld.closeAnim.name].speed = transitionAnimRate;
			currentPage.animation.Play();
			iTween.MoveTo(currentPage.gameObject, pageAnimParams);
			iTween.MoveTo(newMenuObject, newMenuLocation, 8.0f * transitionAnimRate);
		}else{
			newMenu = (GameObject)GameObject.Instantiate(newMenuPage, newMenuLocation + new Vector3(0.3f, -0.3f, 0), Quaternion.identity);
			GameObject newMenuObject = GameObject.Find(newMenuPage.name + "(Clone)");
				
			pageAnimParams = new Hashtable();
			pageAnimParams.Add("position", new Vector3( -0.3f, -0.1f, 0 ) );
			pageAnimParams.Add("time", currentPage.animation[currentWorld.closeAnim.name].length * transitionAnimRate *0.9f );
			pageAnimParams.Add("oncompletetarget", currentWorld.gameObject);
			pageAnimParams.Add("oncomplete", "selfDestruct");
			
			currentPage.animation.clip = currentWorld.openAnim;
			currentPage.animation[currentWorld.openAnim.name].normalizedTime = 0 ;
			currentPage.animation[currentWorld.openAnim.name].speed = transitionAnimRate;
			currentPage.animation.Play();
			iTween.MoveTo(currentPage.gameObject, pageAnimParams);
			iTween.MoveTo(newMenuObject, newMenuLocation, 8.0f * transitionAnimRate);
		}
	}
	public static void destroyLastLevel(){
		// Null when no previous level was stored; entries that compare equal to null, such as
		// already destroyed objects, are skipped.
		if(lastLevelElements != null){
			foreach( Transform t in lastLevelElements ){
				if( t != null ){
					GameObject.Destroy( t.gameObject );
				}
			}
		}
	}
}
