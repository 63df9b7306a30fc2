using UnityEngine;

public class Enemy : MonoBehaviour {
	public Rigidbody body;
	public float moveSpeed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Set velocity towards target
		var targetDirection = GameManager.man.enemyTargetTransform.position - body.position;

		// Normalize target then set to max move speed
		if (targetDirection.sqrMagnitude > 0) 
		{
			// Skipped at zero length so an enemy sitting on its target gets a zero vector instead
			// of normalizing nothing.
			targetDirection.Normalize ();
		}
		targetDirection *= moveSpeed;

		// Set velocity (smoothed with gravity preserved)
		targetDirection.y = body.velocity.y;
		
		// The velocity change closes the whole gap in one step while the vertical part is kept, so
		// gravity still acts.
		body.AddForce (targetDirection - body.velocity, ForceMode.VelocityChange);
	}

	public void Die ()
	{
		Destroy(this.gameObject);
	}
}
