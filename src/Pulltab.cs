/*
 * Steps a 14-frame vertical texture strip one frame forward or back while the InteractiveObject
 * plays forward or back, at most once every animRate seconds.
 */
using UnityEngine;

public class Pulltab : MonoBehaviour {
	public InteractiveObject interactiveObject;
	
	public float animRate = 0.1f;
	private float animRateReset;
	
	private bool pullOut = false;
	
	private float yOffset;
	private float currentOffset;
	private int maxFrame = 13;
	private int minFrame = 0;
	private int currentFrame;

	void Awake () {
		if(interactiveObject == null){
			interactiveObject = transform.parent.GetComponent<InteractiveObject>();
		}
	}
	
	void Start () {
		// Each frame is 1/14 of the texture height, so frames 0–13 map to offsets 0 through 13/14.
		yOffset = 0.071428575f; //1f/14f;
		
		animRateReset = animRate;
		
		Material mat = renderer.material;
		// This renderer gets its own material copy, so offset changes don't reach other objects
		// sharing the original.
		renderer.material = new Material(mat.shader);
		renderer.material.CopyPropertiesFromMaterial(mat);
	}
	
	void Update () {
		if(animRate > 0f) {
			animRate -= Time.deltaTime;
			return;
		}
				
		if(interactiveObject.playingForward){			
			if(currentFrame < maxFrame) {
				currentFrame += 1;
				renderer.material.mainTextureOffset = new Vector2(1f, yOffset * currentFrame);
			}
		} else if(interactiveObject.playingBack) {
			if(currentFrame > minFrame) {
				currentFrame -= 1;
				renderer.material.mainTextureOffset = new Vector2(1f, yOffset * currentFrame);
			}
		}
		animRate = animRateReset;
	}
}
