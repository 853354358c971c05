/*
 * Makes a light's range wander within rangeExtent of its starting range, picking a new target
 * every flickerTimer seconds and easing toward it each frame.
 */
using UnityEngine;
public class LightFlicker : MonoBehaviour
{
	public float flickerTimer = 0.2f;
	float flickerTimerReset;
	
	float startRange;
	float desiredRange;
	
	public float rangeExtent = 5;
	float minRange;
	float maxRange;
	float lowMidRange;
	float highMidRange;
	
	public float maximumFlicker = 2;
	float flicker;
	
	void Awake (){
		flickerTimerReset = flickerTimer;
		flickerTimer = 0;
		startRange = light.range;
		desiredRange = startRange;
		minRange = startRange-rangeExtent;
		maxRange = startRange+rangeExtent;
		lowMidRange = startRange-(.5f*rangeExtent);
		highMidRange = startRange+(.5f*rangeExtent);
	}
	void Update (){
		if(flickerTimer < 0){
			if(desiredRange < lowMidRange){
				// Draws are biased back toward the centre: below the low mid-range, with
				// maximumFlicker 2, the range -20..40 scaled by 0.1 gives -2..4.
				flicker = Random.Range (-maximumFlicker*10, maximumFlicker *20);
			}else if (desiredRange > highMidRange){
				flicker = Random.Range (-maximumFlicker*20, maximumFlicker * 10);
			}else{
				flicker = Random.Range (-maximumFlicker*10, maximumFlicker * 10);
			}
			flicker *= .1f;
			desiredRange = Mathf.Clamp(light.range+flicker, minRange, maxRange);
			flickerTimer = flickerTimerReset;
		}else{
			flickerTimer -= Time.deltaTime;
		}
		// Mathf.SmoothStep clamps t to 0..1; with the default 0.2 the factor is 0.2² * (3 - 0.4) =
		// 0.104, so the range moves about 10% toward the target each frame.
		light.range = Mathf.SmoothStep(light.range, desiredRange, flickerTimerReset);
	}
	
}
