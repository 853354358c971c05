/*
 * Marks a child trigger of a Mushroom as one of its entrances: when an object tagged Player enters
 * and the mushroom has no active entry, this trigger becomes the active one and selects its exit.
 */
using UnityEngine;

public class MushroomEntryTrigger : MonoBehaviour 
{	
	private Mushroom mushroom;

	void Awake()
	{
		collider.isTrigger = true;
		gameObject.layer = 2;
		mushroom = (Mushroom)transform.parent.GetComponent(typeof(Mushroom));
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
	}

	void transitionComplete()
	{
		// The mushroom reference is found in Awake, so it is kept after this reparenting to the
		// current page.
		transform.parent = GameManager.currentPage.transform;
	}

	void OnTriggerEnter(Collider other)
	{
		if (mushroom.activated)
		{
			return;
		}

		if (other.transform.tag == "Player")
		{
			mushroom.setActiveTrigger(this);
		}
	}

	void OnDestroy()
	{
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
	}
}
