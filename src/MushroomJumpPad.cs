/*
 * A trigger under a Mushroom that starts a bounce when an object tagged Player enters and no
 * bounce is already running. SunUp turns bouncing off, SunDown turns it back on, and
 * overrideBounce can set it directly.
 */
using UnityEngine;

public class MushroomJumpPad : MonoBehaviour 
{
	private Mushroom mushroom;
	private bool canBounce = true;

	void Awake()
	{
		collider.isTrigger = true;
		mushroom = (Mushroom)transform.parent.GetComponent(typeof(Mushroom));
		Messenger.AddListener("SunUp", sunrise);
		Messenger.AddListener("SunDown", sunset);
	}

	void OnTriggerEnter(Collider other)
	{
		if (!canBounce)
		{
			return;
		}

		if (other.transform.tag == "Player" && !mushroom.bounced)
		{
			mushroom.bounce();
		}
	}

	void sunrise()
	{
		if (canBounce)
		{
			canBounce = false;
		}
	}

	void sunset()
	{
		if (!canBounce)
		{
			canBounce = true;
		}
	}

	public void overrideBounce(bool overridden)
	{
		// Sets the flag directly; the next SunUp or SunDown message changes it again.
		canBounce = overridden;
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("SunUp", sunrise);
		Messenger.RemoveListener("SunDown", sunset);
	}
}
