using UnityEngine;

public class Explosion : MonoBehaviour {
	public float time = 2.0f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Decrease timer and destroy when time is up
		this.time -= Time.fixedDeltaTime;

		// Counts down in physics steps, so the lifetime follows fixed time and not frame rate.
		if (time <= 0)
		{
			Destroy(this.gameObject);
		}
	}
}
