/*
 * Animates an NPC's mouth by stepping a texture through frames of a strip, picking a random frame
 * every animRate seconds while the sibling DialogueNPC's audio plays and showing frame maxFrame
 * when it is silent. It copies its parent's material colour, so it fades along with its parent.
 */
using UnityEngine;

public class NPC_Mouth : MonoBehaviour {
	
	public float animRate = 0.3f;
	private float animRateReset;
	private int maxFrame = 6;
	
	private DialogueNPC dialogueScript;
	
	private bool pullOut;
	
	private float yOffset;
	private float currentOffset;
	private int currentFrame;
	// Use this for initialization
	void Start () {
		// Size of one frame step in the strip: frame 6 gives an offset of about 0.857.
		yOffset = 0.14285715f;		
		animRateReset = animRate;
		
		// The DialogueNPC is looked up under the grandparent; without one, Update removes this
		// component.
		dialogueScript = transform.parent.parent.GetComponentInChildren<DialogueNPC>();
		
		renderer.material.shader = Shader.Find( "Transparent/Diffuse" );
		
		// Layer 2 is Unity's Ignore Raycast layer.
		gameObject.layer = 2;
	}
	
	// Update is called once per frame
	void Update () {
		
		if( dialogueScript == null ) {
			Destroy( this );
			return;
		}
		
		if( renderer.enabled == false )
			renderer.enabled = true;
		
		if( animRate > 0f ) {
			animRate -= Time.deltaTime;
			return;
		} else {
			if( !dialogueScript.audio.isPlaying) {
				currentFrame = maxFrame;
				renderer.material.mainTextureOffset = new Vector2(0, yOffset * currentFrame);
				return;
			}
			
			// The int overload excludes maxFrame, so while talking only frames 0 to 5 appear;
			// frame 6 is shown only when silent.
			currentFrame = Random.Range(0, maxFrame);			
			renderer.material.mainTextureOffset = new Vector2(0, yOffset * currentFrame);
			animRate = animRateReset;
			renderer.material.color = transform.parent.renderer.material.color;
		}
	}
}
