/*
 * Fades this object's Light between a warm day color and a dark blue night color with a named
 * iTween color tween, and keeps track of the current state.
 */
using UnityEngine;
using System.Collections;

public class Skylight : MonoBehaviour {
		
	public const string DAY   = "day";
	public const string NIGHT = "night";

	private Light skyLight;
	private string mCurrentColorState = DAY;
	private float shiftTime = 2f;

	/// <summary>
	/// Colors are stored as Vector4 and convert back to Color when assigned.
	/// </summary>
	private Vector4 DAY_COLOR   = new Color(1.0f, 0.8f, 0.5f, 1.0f);
	private Vector4 NIGHT_COLOR = new Color(0.07f, 0.011f, 0.215f, 1.0f);

	public string currentColorState {
		get {
			return mCurrentColorState;
		}
	}
	void Awake () {
		skyLight = GetComponent<Light>();


	}

	public void switchColorState (string newColorState) {
		// The same state or an unknown name returns before anything changes. Otherwise, any
		// running "colorTween" is stopped and a new two-second tween starts.
		if(newColorState == mCurrentColorState){
			return;
		}

		Color targetColor = Vector4.zero;

		if (newColorState == DAY) {
			targetColor = DAY_COLOR;
		} else if (newColorState == NIGHT) {
			targetColor = NIGHT_COLOR;
		}
		else {
			return;
		}

		mCurrentColorState = newColorState;

		if(GetComponent<iTween>()){
			iTween.StopByName("colorTween");
		}
		Hashtable colorArgs = new Hashtable();
		colorArgs.Add("color", targetColor);
		colorArgs.Add("time", shiftTime);
		colorArgs.Add("name", "colorTween");
		iTween.ColorTo(gameObject, colorArgs);
	}

	/// <summary>
	/// Sets the day color at once with no tween, stopping a color tween still running.
	/// </summary>
	public void hardSwitchColorState(){
		iTween.StopByName("colorTween");
		mCurrentColorState = DAY;
		skyLight.color = DAY_COLOR;
	}
}
