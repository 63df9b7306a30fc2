using UnityEngine;

public class DamageTouch : MonoBehaviour {
	public float damageInitial = 100f;
	public float damageContinious = 10f;
	public Health.Team team = Health.Team.Neutral;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void ApplyDamageToCollider(Collider other, float damage)
	{
		// Apply damage if the object has a health component
		var oHealth = other.gameObject.GetComponent<Health>();
		// Same-team objects are skipped, so a Neutral toucher hurts both Player and Enemy teams.
		if (oHealth != null && oHealth.team != this.team) 
		{
			oHealth.Damage (damage);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		ApplyDamageToCollider (other, damageInitial);
	}

	void OnTriggerStay(Collider other)
	{
		// Stay fires every physics step, so scaling by the step length makes the continuous damage
		// a rate per second: 10 per second at 0.02s steps is 0.2 per step.
		ApplyDamageToCollider (other, damageContinious*Time.fixedDeltaTime);
	}
}
