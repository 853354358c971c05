/*
 * Keeps a leaf hidden, with its collider off, until bloom shows it and replays its stored bloom
 * clip from the start at the given speed. activateCollider then turns the collider on and removes
 * this component.
 */
using UnityEngine;

public class BeanLeaf : MonoBehaviour 
{
	private AnimationClip bloomAnim;
	private Collider leafCollider;
	private Renderer leafRenderer;

	protected void Awake()
	{
		animation.Stop();
		leafCollider = GetComponentInChildren<BoxCollider>();
		leafCollider.enabled = false;
		leafCollider.gameObject.layer = 2; // Ignore Raycast
		
		bloomAnim = animation.clip;
		
		leafRenderer = GetComponentInChildren<Renderer>();
		leafRenderer.enabled = false;
		leafRenderer.gameObject.layer = 8;  // Environment
	}
	
	public void bloom( float animSpeed )
	{
		leafRenderer.enabled = true;
	
		animation[bloomAnim.name].normalizedTime = 0f;
		animation[bloomAnim.name].speed = animSpeed;
		animation.clip = bloomAnim;
		animation.Play();
	}
	
	void activateCollider()
	{
		Debug.Log("activated");
		
		leafCollider.enabled = true;
		
		// Only this component is destroyed, so the leaf object and its now-enabled collider
		// remain.
		Destroy( this );
	}
	
}
