/*
 * Empty component: Start and Update have no bodies.
 */
using UnityEngine;

public class ScoreboardAudio : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
