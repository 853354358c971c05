/*
 * Lets the player climb a trigger-volume ladder. If the inherited activated flag is set and the
 * player is below the volume's center, pressing Use snaps them onto the ladder. climb then moves
 * them with the input axes until they press Use again, leave the volume, or pass the top and are
 * placed beside it. Climbing turns off player movement, gravity and page flipping, and
 * restorePlayerInput turns them back on.
 */
using UnityEngine;

public class LadderVolume : TriggerVolume 
{
	public bool isActive = true;
	public bool xAxis;
	public bool activeWhenFlat = true;
	public float climbSpeed = 10.0f;
	public float descendSpeed = 20.0f;
	public int direction = 1;
	private float top;
	private float bottom;
	private bool climbing;
	private bool triggerReleased = true;
	private Transform player;
	private Transform playerModel;
	private PlayerController playerController;

	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake so it overrides whatever value the base class assigned.
		maxTriggerCount = 0;
	}

	protected override void Start()
	{
		base.Start();

		if (!world)
		{
			world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		}

		player = world.player;
		playerModel = world.playerModel;
		playerController = world.playerController;
		// top is the collider's upper edge; bottom is its lower edge raised by half the player's
		// height, the lowest the player's center may go. With the ladder at y 5, height 10 and a
		// player of height 2, top is 10 and bottom is 1.
		top = transform.position.y + (collider.bounds.size.y * 0.5f);
		bottom = transform.position.y - (collider.bounds.size.y * 0.5f) + (player.collider.bounds.size.y * 0.5f);
	}

	void FixedUpdate()
	{
		// The flag is re-armed only when Use is released, so the same press that starts a climb
		// cannot also end it on the next step.
		if (Input.GetButtonUp("Use"))
		{
			triggerReleased = true;
		}

		if (!isActive || !checkActive())
		{
			return;
		}

		if (climbing)
		{
			climb();
		}
		else if (activated)
		{
			interactionCheck();
		}		
	}

	/// <summary>
	/// The result is true when this side's page is down and activeWhenFlat is true, or when the
	/// page is not down and activeWhenFlat is false.
	/// </summary>
	private bool checkActive()
	{
		if (leftPage)
		{
			if (activeWhenFlat)
			{
				if (pageFlip.leftDown)
				{
					return true;	
				}
				return false;
			}
			else
			{
				if (pageFlip.leftDown)
				{
					return false;
				}
				return true;
			}
		}
		else
		{
			if (activeWhenFlat)
			{
				if (pageFlip.rightDown)
				{
					return true;
				}
				return false;
			}
			else
			{
				if (pageFlip.rightDown)
				{
					return false;
				}
				return true;
			}
		}
	}

	private void interactionCheck()
	{
		if (player.position.y < transform.position.y && Input.GetButtonDown("Use") && triggerReleased)
		{
			triggerReleased = false;
			if (!climbing)
			{
				disablePlayerInput();
				// Snaps to the ladder's x and z.
				player.position = new Vector3(transform.position.x, player.position.y, transform.position.z);	
			}
		}
	}

	private void climb()
	{
		if (Input.GetButtonDown("Use") && triggerReleased)
		{
			restorePlayerInput();
			return;
		}

		// Up takes priority over down, and down over sideways; with no input the non-kinematic
		// body's velocity is zeroed, so the player holds still while gravity is off.
		if (Input.GetAxis("Vertical") > 0)
		{
			if (player.position.y < top)
			{
				player.Translate(Vector3.up * climbSpeed * Time.deltaTime, Space.World);
			}
			else
			{
				climbUp();
			}
		}
		else if (Input.GetAxis("Vertical") < 0)
		{
			if (player.position.y > bottom)
			{
				player.Translate(-Vector3.up * climbSpeed * Time.deltaTime, Space.World);
			}
		}
		else if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0)
		{
			player.Translate(Vector3.right * Input.GetAxis("Horizontal") * climbSpeed * Time.deltaTime, Space.World);
		}
		else if (!player.rigidbody.isKinematic)
		{
			player.rigidbody.velocity = Vector3.zero;
		}

		// Leaving the volume ends the climb and gives control back.
		if (!activated)
		{
			climbing = false;
			restorePlayerInput();
		}
	}

	private void climbUp()
	{
		// Y sets the player's center half a player height above the ladder top. The side offset is
		// half the ladder's width plus half the player's, times direction, which puts the player
		// just off the ladder on the side picked by direction's sign.
		float Y = transform.position.y + (0.50f * collider.bounds.size.y) + (0.50f * player.collider.bounds.size.y);

		if (xAxis)
		{
			float X = transform.position.x + (0.50f * collider.bounds.size.x * direction) + (0.50f * player.collider.bounds.size.x  * direction);
			player.position = new Vector3(X, Y, transform.position.z);
		}
		else
		{
			float Z = transform.position.z + (0.50f * collider.bounds.size.z * direction) + (0.50f * player.collider.bounds.size.z * direction);
			player.position = new Vector3(transform.position.x, Y, Z);
		}

		restorePlayerInput();
	}

	private void playerLook()
	{
		if (xAxis)
		{
			playerModel.LookAt(new Vector3(transform.position.x - direction, player.position.y, transform.position.z));
		}
		else
		{
			playerModel.LookAt(new Vector3(transform.position.x, player.localPosition.y, transform.position.z - direction));
		}
	}

	private void disablePlayerInput()
	{
		climbing = true;
		playerController.canMove = false;
		playerController.gravityEnabled = false;
		pageFlip.isActive = false;
	}

	private void restorePlayerInput()
	{
		climbing = false;
		player.rigidbody.isKinematic = false;
		playerController.canMove = true;
		playerController.gravityEnabled = true;
		pageFlip.isActive = true;
	}
}
