using UnityEngine;

public class EnemySpawner : MonoBehaviour {
	public GameObject spawnPrefab;
	public float spawnPeriod = 10;
	public float currentTime = 10;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		currentTime -= Time.fixedDeltaTime;

		// The timer resets to the period rather than carrying the overshoot, so spawns drift
		// slightly later than one per period.
		if (currentTime <= 0) {
			// Spawn something when time is up and reset
			GameObject spawn = Instantiate(spawnPrefab);
			spawn.transform.position = this.transform.position;
			// The spawn shares the spawner's parent, so it lands in the same level hierarchy.
			spawn.transform.parent = this.transform.parent;
			
			currentTime = spawnPeriod;
		}
	}
}
