using UnityEngine;

public class Weapon : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Empty, so callers currently get no effect from trigger events.
	/// </summary>
	public void TriggerDown()
	{
	}

	public void TriggerHeld()
	{
	}
}
