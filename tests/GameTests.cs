/*
 * Checks the game's scripts through the engine stub: each test starts from a freshly loaded scene,
 * sets axes, keys or the mouse, advances fixed steps of 0.02 s and compares positions, health,
 * bars and object counts. Run is the usual path for input, replacing every axis before stepping,
 * so 50 steps below make one second.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class, so that the tests run one at a time on the engine's one running scene; each loads it afresh.
public class GameTests {
	readonly GameManager man;

	public GameTests() {
		// Input is static and outlives a test, so the mouse is reset before loading.
		Input.mousePosition = Vector3.zero;
		Game.Load();
		man = GameManager.man;
	}

	static void Run(int steps, params string[] axes) {
		// Named axes read 1 and all others 0 for every step of the call.
		Input.axes = axes.ToDictionary(a => a, a => 1f);
		for (var i = 0; i < steps; i++)
			PlayerLoop.Step();
	}

	static Player Player => Object.FindObjectsOfType<Player>().SingleOrDefault();
	static Enemy[] Enemies => Object.FindObjectsOfType<Enemy>();

	static void Near(Vector3 expected, Vector3 actual) => Assert.InRange((expected - actual).magnitude, 0, 0.05f);

	static GameObject SpawnEnemy(Vector3 at) {
		var enemy = Object.Instantiate(Object.FindObjectsOfType<EnemySpawner>().Single().spawnPrefab);
		enemy.transform.position = at;
		return enemy;
	}

	[Fact]
	public void Move() {
		Run(10, "Horizontal");
		// 10 steps at 0.02 s covering 1 unit means a speed of 5.
		Near(new Vector3(1, 0, -3), Player.transform.position);
		Run(1, "Horizontal", "Vertical");
		Assert.Equal(5, Player.body.velocity.magnitude, 3);
	}

	[Fact]
	public void Dash() {
		Run(1, "Dash", "Horizontal");
		Assert.Equal(20, Player.body.velocity.x, 3);
		Run(24, "Dash", "Horizontal");
		Assert.Equal(0, Player.curDashTime);
		Run(1, "Dash", "Horizontal");
		Assert.Equal(5, Player.body.velocity.x, 3);
		Run(10);
		Assert.Equal(0.22f, Player.curDashTime, 3);
	}

	[Fact]
	public void Aim() {
		Run(1, "Aim Horizontal");
		Near(new Vector3(1, 0, -3), Player.debugWeaponThing.position);
		Assert.Equal(0.7071f, Player.debugWeaponThing.rotation.y, 3);
		Assert.Equal(0.7071f, Player.debugWeaponThing.rotation.w, 3);
		Input.mousePosition = new Vector3(490, 300, 0);
		Run(1);
		// The camera ray for (490, 300) lands at ((490 - 400) / 30, 0, 0) = (3, 0, 0); from the
		// player at (0, 0, -3) the unit direction is (0.7071, 0, 0.7071), and the indicator sits
		// one unit along it.
		Near(new Vector3(0.7071f, 0, -2.2929f), Player.debugWeaponThing.position);
	}

	[Fact]
	public void Explode() {
		SpawnEnemy(new Vector3(2, 0, -3));
		Run(1, "Explode");
		Assert.Null(Player);
		Near(new Vector3(0, 0, -3), Object.FindObjectsOfType<Explosion>().Single().transform.position);
		Assert.Empty(Enemies);
		// Still there after 96 steps and gone after 102, so the explosion lasts about two seconds.
		Run(95);
		Assert.NotEmpty(Object.FindObjectsOfType<Explosion>());
		Run(6);
		Assert.Empty(Object.FindObjectsOfType<Explosion>());
	}

	[Fact]
	public void Respawn() {
		Run(1, "Explode");
		Assert.Equal(1, man.spawnRect.anchorMax.x);
		Run(125);
		Assert.Equal(0.5f, man.spawnRect.anchorMax.x, 2);
		Assert.Null(Player);
		// 126 steps half fill the bar and 252 bring the player back, so the respawn takes about
		// five seconds.
		Run(126);
		Near(new Vector3(0, 0, -3), Player.transform.position);
		Assert.Same(man.level, Player.transform.parent);
	}

	[Fact]
	public void Spawner() {
		Run(499);
		Assert.Empty(Enemies);
		Run(2);
		Near(new Vector3(10, 0, 0), Enemies.Single().transform.position);
		Run(497);
		Assert.Single(Enemies);
		Run(3);
		Assert.Equal(2, Enemies.Length);
	}

	[Fact]
	public void Chase() {
		SpawnEnemy(new Vector3(0, 0, 5));
		Run(50);
		// 50 steps are one second at moveSpeed 2 toward the hime at the origin, so z goes from 5
		// to 3.
		Near(new Vector3(0, 0, 3), Enemies.Single().transform.position);
	}

	[Fact]
	public void TouchDamage() {
		SpawnEnemy(new Vector3(0.9f, 0, 0));
		Run(1);
		// Centres 0.9 apart are closer than the radii 0.5 + 0.5, so the first step already deals
		// the 10 of damageInitial.
		Assert.Equal(90, man.himeHealth.health, 3);
		Run(50);
		Assert.Equal(80, man.himeHealth.health, 1);
	}

	[Fact]
	public void HimeDisplay() {
		man.himeHealth.Damage(50);
		Run(1);
		Assert.Equal(0.5f, man.mainHealthRect.anchorMax.x);
		Assert.Equal(0.5f, man.mainHealthLight.intensity);
		var emission = man.mainHealthRenderer.material.GetColor("_EmissionColor");
		Assert.Equal((0.5f, 0.25f, 0.25f), (emission.r, emission.g, emission.b));
	}

	[Fact]
	public void GameOverAndRestart() {
		man.himeHealth.Damage(100);
		Run(2);
		Assert.True(man.gameOver);
		Assert.Null(Player);
		Assert.Equal(0, man.spawnRect.anchorMax.x);
		Run(1, "Explode");
		// Read through GameManager.man, not the field, as the restart loaded a new copy of the
		// scene.
		Assert.False(GameManager.man.gameOver);
		Assert.Equal(100, GameManager.man.himeHealth.health);
		Assert.NotNull(Player);
	}

	[Fact]
	public void Quit() {
		var quit = false;
		Application.quitting += () => quit = true;
		Input.keysDown.Add(KeyCode.Escape);
		// Frame sends only Update, with no fixed step; the key is cleared since Input outlives the
		// test.
		PlayerLoop.Frame();
		Input.keysDown.Clear();
		Assert.True(quit);
	}

	[Fact]
	public void HealthDiesOnEachHitAndCapsHealing() {
		var health = man.himeHealth;
		var deaths = 0;
		health.onDeath.AddListener(() => deaths++);
		health.Damage(99);
		Assert.Equal(0, deaths);
		health.Damage(1);
		health.Damage(1);
		Assert.Equal(2, deaths);
		health.health = 90;
		health.Heal(30);
		Assert.Equal(100, health.health);
		health.Heal(30, true);
		Assert.Equal(130, health.health);
	}

	[Fact]
	public void TouchSkipsTheSameTeamAndNeutralHurtsBoth() {
		var neutral = SpawnEnemy(new Vector3(0, 0, -3));
		neutral.GetComponent<DamageTouch>().team = Health.Team.Neutral;
		var enemy = SpawnEnemy(new Vector3(0, 0, -3));
		Run(1);
		Assert.Equal(100, neutral.GetComponent<Health>().health);
		Assert.Equal(90, enemy.GetComponent<Health>().health);
		Assert.Equal(80, Player.gameObject.GetComponent<Health>().health);
	}
}
