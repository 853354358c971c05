/*
 * Gives a mushroom's child object a trigger box that follows the bounce path each time the parent
 * Mushroom reports a bounce, and broadcasts "HitWall" when it touches a solid collider not tagged
 * Player. Update finds the Mushroom lazily and starts the path once per bounce. The contact
 * handlers report only while that path is active.
 */
using UnityEngine;
using System.Collections;

public class BounceCollisionTestBox : MonoBehaviour {
	private Mushroom mushroom;
	private bool onPath = false;
	
	
	// Use this for initialization
	void Start(){
		gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		gameObject.layer = (int)PhysicsLayers.TransparentFX;
		
		gameObject.AddComponent<Rigidbody>();
		// A kinematic Rigidbody with gravity off lets the trigger get contact events without being
		// pushed or falling.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOut);
	}
	
	void Update(){
		if(mushroom == null){
			if(transform.parent != null){
				mushroom = transform.parent.GetComponent<Mushroom>();
			} else {
				return;
			}
		}
		
		// onPath turns a bounced flag that stays set into a single path start per bounce, and it
		// clears when bounced goes false.
		if(mushroom.bounced) {
			if(!onPath) {
				bouncePath();
				onPath = true;
			}
		} else {
			if(onPath) {
				onPath = false;
			}
		}
	}
	
	private void bouncePath () {
		// Snaps to 10% along the path, then tweens through path points 1 and 2 in 90% of
		// bounceTime, so the path needs at least three points.
		transform.position = iTween.PointOnPath(mushroom.path, 0.1f);
		
		Vector3[] p = new Vector3[]{ mushroom.path[1], mushroom.path[2] };
		Hashtable args = new Hashtable();
		args.Add("path", p);
		args.Add("time", mushroom.bounceTime * 0.9f);
		args.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, args);
	}
	
	void OnCollisionStay (Collision other){
		if(!onPath) return;
		if(other.transform.tag != "Player" && !other.collider.isTrigger) {
			Messenger.Broadcast("HitWall");
		}
	}
	
	void OnTriggerStay (Collider other){
		if(!onPath) return;
		if(other.transform.tag != "Player" && !other.isTrigger) {
			Messenger.Broadcast("HitWall");
		}
	}
	
	void OnCollisionEnter (Collision other){
		if(!onPath) return;
		if(other.transform.tag != "Player" && !other.collider.isTrigger) {
			Messenger.Broadcast("HitWall");
		}
	}
	
	void OnTriggerEnter (Collider other){
		if(!onPath) return;
		if(other.transform.tag != "Player" && !other.isTrigger) {
			Messenger.Broadcast("HitWall");
		}
	}
	
	private void transitionOut () {
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Destroy(this);
	}
}
