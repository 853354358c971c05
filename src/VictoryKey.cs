using UnityEngine;

/// <summary>
/// Collected-key effect attached to the player; blinkOut and playVictorySound have no callers here
/// and look like animation event targets.
/// </summary>
public class VictoryKey : MonoBehaviour {
	
	Transform player;
	Transform child;
	bool blinkOverridden;
	
	void Start() {
		player = GameManager.currentWorld.player;
		transform.parent = player;
		transform.position = player.position;
		transform.rotation = player.rotation;
		// The first child is the animated key model; the particle spawns where it ends up.
		child = transform.GetChild(0);
		// Plays the clip at quarter speed.
		animation[animation.clip.name].speed = 0.25f;
		gameObject.AddComponent<AudioSource>();
		animation.Play();
	}
	
	public void OverrideBlink() {
		blinkOverridden = true;
	}
	
	void blinkOut() {
		if(blinkOverridden)
		{
			return;
		}
		Instantiate(GameManager.commonAssets.collectionParticle, child.position, Quaternion.identity);
		Destroy (gameObject);
	}
	
	void playVictorySound() {
	}
}
