/*
 * Keeps a float health total that Damage lowers and Heal raises, capped at maxHealth unless
 * overheal is allowed.
 */
using UnityEngine;
using UnityEngine.Events;

public class Health : MonoBehaviour {
	public enum Team
	{
		Player,
		Enemy,
		Neutral,
	}

	public UnityEvent onDeath;
	
	public float maxHealth = 100;
	public float health = 100;

	public Team team = Team.Enemy;

	public void Damage(float damage)
	{
		health -= damage;

		// Fires onDeath on every hit that leaves health at or below zero, not only the first.
		if (health <= 0)
		{
			onDeath.Invoke();
		}
	}

	public void Heal(float heal, bool allowOverHeal = false)
	{
		health += heal;

		if (!allowOverHeal)
		{
			health = Mathf.Min (health, maxHealth);
		}
	}
}
