using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	public static GameManager man;

	public Health himeHealth;
	public RectTransform mainHealthRect;
	public RectTransform spawnRect;
	public Light mainHealthLight;
	public Renderer mainHealthRenderer;

	public Transform enemyTargetTransform;

	public Transform playerSpawnPoint;
	public Transform level;
	public float playerSpawnTimer = 0;
	public float playerSpawnTime = 5;

	// Prefabs
	public GameObject playerPrefab;

	//Internally organized
	Color startEmission;

	public bool gameOver;

	// Use this for initialization
	void Awake () {
		// Set a singleton for easy access
		man = this;

		// The keyword must be on before the emission colour is read and later scaled, or emission
		// changes do not show.
		mainHealthRenderer.material.EnableKeyword("_EMISSION");
		// The starting colour is kept so each frame scales from the full value rather than
		// compounding earlier dimming.
		startEmission = mainHealthRenderer.material.GetColor("_EmissionColor");
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Spawn player when they die
		if (playerSpawnTimer > 0)
		{
			// The timer only runs while positive, so a zero timer means no respawn is pending.
			playerSpawnTimer -= Time.fixedDeltaTime;
			// When the timer expires spawn the player
			if (playerSpawnTimer <= 0)
			{
				var player = Instantiate (playerPrefab);
				player.transform.position = playerSpawnPoint.position;
				player.transform.parent = level;
			}
		}

		// Exit to begin when game is over when space is pressed
		if (Input.GetAxis ("Explode") > 0 && gameOver) {
			// Reloading the scene in single mode also rebuilds this manager, so game over and the
			// timer start fresh.
			SceneManager.LoadScene ("Game", LoadSceneMode.Single);
		}

	}

	// Update is called once per frame for UI stuff and the quit key
	void Update () {
		// Set global health rect value
		var mainHealthPercent = Mathf.Max(0, himeHealth.health/himeHealth.maxHealth);
		// The bar width follows health from 0 to 1; at 50 of 100 health the right anchor sits
		// halfway.
		mainHealthRect.anchorMax = new Vector2(mainHealthPercent,0);
		mainHealthLight.intensity = mainHealthPercent;

		// Set health emission
		float hue; float sat; float emissionV;
		Color.RGBToHSV(startEmission,out hue, out sat, out emissionV);
		// Only brightness is scaled, keeping hue and saturation, so the object dims toward black
		// as health falls.
		mainHealthRenderer.material.SetColor("_EmissionColor",Color.HSVToRGB(hue,sat,emissionV*mainHealthPercent));

		// Set spawn timer indicator
		spawnRect.anchorMax = new Vector2(Mathf.Max(0, playerSpawnTimer/playerSpawnTime),1);

		// Set end game
		if (mainHealthPercent <= 0) 
		{
			// Game over is only ever set here and never cleared; the scene reload is what restarts
			// play.
			gameOver = true;
		}

		// Exit game on esc
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			Application.Quit();
		}
	}

	public void PlayerDied()
	{
		if (gameOver)
		{
			// No respawn once the game is over, so the player stays gone.
			return;
		}
		playerSpawnTimer = playerSpawnTime;
	}
}
