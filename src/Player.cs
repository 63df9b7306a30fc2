using UnityEngine;

public class Player : MonoBehaviour {
	// Movement
	public Rigidbody body;
	public float moveSpeed = 5;
	public float dashSpeed = 20;
	public float maxDashTime = 0.5f;
	public float curDashTime = 0.5f;

	// Simple aiming stuff
	public Transform debugWeaponThing;
	public Vector3 lastMousePos;
	bool usedMouseLast = false;
	Plane aimPlane;

	// What this player shoots out when they die
	public GameObject explosionPrefab;

	// Use this for initialization
	void Awake () {
		// Aim rays hit a horizontal plane through the body; its distance is updated each step to
		// track height.
		aimPlane = new Plane(Vector3.up, body.position);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// First handle the player movement
		aimPlane.distance = -body.position.y;

		// Get movement input
		var moveVector = Vector3.zero;
		moveVector.x = Input.GetAxis ("Horizontal");
		moveVector.z = Input.GetAxis ("Vertical");

		// Idle if input magnitude is under threshold
		if (moveVector.magnitude < 0.01f) 
		{
			moveVector = Vector3.zero;
		} 
		else // Normalize for proper movement
		{
			moveVector.Normalize();
		}

		// Dash stuff
		if (Input.GetAxis ("Dash") > 0 && curDashTime > 0) 
		{
			moveVector *= dashSpeed;
			// Dash time drains while held and refills at the same rate when released, capped
			// between 0 and the maximum.
			curDashTime = Mathf.Max (0, curDashTime - Time.fixedDeltaTime);
		} 
		else 
		{
			moveVector *= moveSpeed;
			curDashTime = Mathf.Min(maxDashTime, curDashTime + Time.fixedDeltaTime);
		}

		// Add correct velocity from input
		var targetVelocity = moveVector - body.velocity;
		// Vertical speed is left alone so gravity and falling keep working.
		targetVelocity.y = 0;

		// Apply velocity with acceleration instead of set velocity for smooth movement
		body.AddForce(targetVelocity, ForceMode.VelocityChange);

		// Aim
		var aimVector = Vector3.zero;
		aimVector.x = Input.GetAxis("Aim Horizontal");
		aimVector.z = Input.GetAxis("Aim Vertical");

		// Detect mouse input
		if (lastMousePos != Input.mousePosition)
		{
			lastMousePos = Input.mousePosition;
			// Any mouse movement switches aim to the mouse until a stick is used again.
			usedMouseLast = true;
		}

		// Use mouse input if there is no analog input
		if (aimVector.magnitude < 0.001f) 
		{
			if (usedMouseLast)
			{
				var mouseRay = Camera.main.ScreenPointToRay(lastMousePos);
				float dist = 0;
				if (aimPlane.Raycast(mouseRay, out dist))
				{
					var aimPointWorld = mouseRay.GetPoint(dist);
					var aimPointRelative = aimPointWorld - body.position;
					// The height difference is dropped so aiming stays flat on the ground.
					aimPointRelative.y = 0;
				
					aimVector = aimPointRelative;
				}
			}
		}
		else
		{
			usedMouseLast = false;
		}
		
		// Constrain to get aim vector within character radius
		if (aimVector.magnitude > 1)
		{
			// Longer aims are clipped to length 1, so the indicator never sits more than one unit
			// from the body.
			aimVector.Normalize();
		}

		// Placing the weapon indicator
		debugWeaponThing.position = body.position + aimVector;
		// LookRotation needs a nonzero direction, so the last rotation is kept when there is no
		// aim.
		if (aimVector.magnitude > 0)
		{
			// Base orientation of shooting object as the aim direction
			debugWeaponThing.rotation = Quaternion.LookRotation(aimVector, Vector3.up);
		}

		// Die when space is hit to make a bomb
		if (Input.GetAxis("Explode") > 0) 
		{
			var explosion = Instantiate(explosionPrefab);
			explosion.transform.position = this.transform.position;
			explosion.transform.parent = this.transform.parent;

			// Exploding kills the player, which starts the respawn timer.
			Die ();
		}

		// Die if game is over
		if (GameManager.man.gameOver)
		{
			Die();
		}
	}

	public void Die ()
	{
		Destroy (this.gameObject);
		// This runs after Destroy is requested; the object is only removed at the end of the
		// frame, so the call still works.
		GameManager.man.PlayerDied ();
	}
}
