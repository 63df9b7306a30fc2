// Does the engine's part: builds the "Game" scene and its prefabs from the scripts of src/, then runs
// fixed steps on the input typed a line at a time and prints what the game shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Game {
	/// <summary>
	/// Creates an object under parent at a world position; only a positive radius adds a Collider,
	/// so the bars, camera, spawn point and spawner made with the default 0 never touch anything.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 position, float radius = 0) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.position = position;
		if (radius > 0)
			g.AddComponent<Collider>().radius = radius;
		return g;
	}

	/// <summary>
	/// Each Health gets its own UnityEvent; a listener such as player.Die targets a component in
	/// the same tree, so Instantiate rebinds it to the copy's component.
	/// </summary>
	static Health AddHealth(GameObject g, Health.Team team, UnityAction onDeath = null) {
		var health = g.AddComponent<Health>();
		health.team = team;
		health.onDeath = new UnityEvent();
		if (onDeath != null)
			health.onDeath.AddListener(onDeath);
		return health;
	}

	static void AddPlayer(GameObject g, GameObject explosionPrefab) {
		var player = g.AddComponent<Player>();
		player.body = g.AddComponent<Rigidbody>();
		player.debugWeaponThing = Make("Weapon indicator", g.transform, g.transform.position).transform;
		player.explosionPrefab = explosionPrefab;
		AddHealth(g, Health.Team.Player, player.Die);
	}

	// Registers the "Game" scene and loads it.
	public static void Load() {
		var explosion = Make("Explosion", null, Vector3.zero, 3);
		explosion.AddComponent<Explosion>();
		explosion.AddComponent<DamageTouch>().team = Health.Team.Player;

		var enemy = Make("Enemy", null, Vector3.zero, 0.5f);
		var enemyScript = enemy.AddComponent<Enemy>();
		enemyScript.body = enemy.AddComponent<Rigidbody>();
		enemyScript.moveSpeed = 2;
		AddHealth(enemy, Health.Team.Enemy, enemyScript.Die);
		var touch = enemy.AddComponent<DamageTouch>();
		touch.team = Health.Team.Enemy;
		touch.damageInitial = 10;

		var level = new GameObject("Game");
		var man = level.AddComponent<GameManager>();
		man.level = level.transform;
		// The prefabs have no parent, so they lie outside the level tree; Instantiate copies only
		// the level, so playerPrefab and spawnPrefab keep pointing at the templates while
		// himeHealth and the other fields into the tree are bound to the live copies.
		man.playerPrefab = Make("Player", null, Vector3.zero, 0.5f);
		AddPlayer(man.playerPrefab, explosion);
		var hime = Make("Hime", level.transform, Vector3.zero, 0.5f);
		man.himeHealth = AddHealth(hime, Health.Team.Player);
		man.mainHealthRenderer = hime.AddComponent<Renderer>();
		man.mainHealthRenderer.sharedMaterial = new Material();
		man.mainHealthRenderer.sharedMaterial.SetColor("_EmissionColor", new Color(1, 0.5f, 0.5f));
		man.mainHealthLight = hime.AddComponent<Light>();
		man.enemyTargetTransform = hime.transform;
		man.mainHealthRect = Make("Health bar", level.transform, Vector3.zero).AddComponent<RectTransform>();
		man.spawnRect = Make("Respawn bar", level.transform, Vector3.zero).AddComponent<RectTransform>();
		Make("Camera", level.transform, new Vector3(0, 20, 0)).AddComponent<Camera>();
		man.playerSpawnPoint = Make("Spawn point", level.transform, new Vector3(0, 0, -3)).transform;
		// Besides the prefab, one player sits in the level itself at the spawn point, (0, 0, -3),
		// so the game starts with a player.
		AddPlayer(Make("Player", level.transform, man.playerSpawnPoint.position, 0.5f), explosion);
		Make("Enemy spawner", level.transform, new Vector3(10, 0, 0)).AddComponent<EnemySpawner>().spawnPrefab = enemy;

		SceneManager.scenes["Game"] = level;
		SceneManager.LoadScene("Game", LoadSceneMode.Single);
	}

	/// <summary>
	/// Each number gets at most two decimals, so 0.70711 shows as 0.71 and 5 as 5.
	/// </summary>
	static string Show(params float[] values) => "(" + string.Join(", ", values.Select(v => v.ToString("0.##"))) + ")";
	static string Show(Vector3 v) => Show(v.x, v.y, v.z);

	static string Show() {
		var man = GameManager.man;
		// There may be no live player, as after an explosion or at game over, so that part reads
		// "no player".
		var player = Object.FindObjectsOfType<Player>().FirstOrDefault();
		var weapon = player?.debugWeaponThing;
		// The renderer's own copy is read, not sharedMaterial, since that copy is where the dimmed
		// emission appears, as the HimeDisplay test checks.
		var emission = man.mainHealthRenderer.material.GetColor("_EmissionColor");
		return (player == null ? "no player" : $"player {Show(player.transform.position)} dash {player.curDashTime:0.##} | weapon {Show(weapon.position)}"
				+ $" rotation {Show(weapon.rotation.x, weapon.rotation.y, weapon.rotation.z, weapon.rotation.w)}")
			+ $" | hime {man.himeHealth.health:0.##} | bar {man.mainHealthRect.anchorMax.x:0.##} | respawn {man.spawnRect.anchorMax.x:0.##}"
			+ $" | light {man.mainHealthLight.intensity:0.##} | emission {Show(emission.r, emission.g, emission.b)}"
			+ $" | enemies [{string.Join(" ", Object.FindObjectsOfType<Enemy>().Select(e => Show(e.transform.position)))}]"
			+ $" | explosions {Object.FindObjectsOfType<Explosion>().Length}" + (man.gameOver ? " | GAME OVER" : "");
	}

	static void Main() {
		// Invariant culture makes float.Parse and the "0.##" formats use a dot on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var quit = false;
		Application.quitting += () => quit = true;
		Load();
		string line;
		while (!quit && (line = Console.ReadLine()) != null) {
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A leading whole number is the step count, so "50 Horizontal=1" runs 50 steps; that
			// word has no '=' and is ignored below.
			var steps = words.Length > 0 && int.TryParse(words[0], out var count) ? count : 1;
			// Axes reset on every line, so an axis not given reads 0; the mouse position stays
			// until a new mouse word.
			Input.axes.Clear();
			// "mouse=490,300" splits into mouse, 490 and 300; "Aim_Horizontal=1" sets the axis
			// "Aim Horizontal", since a word cannot hold a space.
			foreach (var parts in words.Select(w => w.Split('=', ','))) {
				if (parts[0] == "Escape")
					Input.keysDown.Add(KeyCode.Escape);
				else if (parts[0] == "mouse")
					Input.mousePosition = new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), 0);
				else if (parts.Length == 2)
					Input.axes[parts[0].Replace('_', ' ')] = float.Parse(parts[1]);
			}
			for (var i = 0; i < steps && !quit; i++) {
				PlayerLoop.Step();
				// Cleared after the first step, so Escape counts as pressed for one step while
				// axes hold for all of them.
				Input.keysDown.Clear();
			}
			Console.WriteLine(quit ? "quit" : Show());
		}
	}
}
