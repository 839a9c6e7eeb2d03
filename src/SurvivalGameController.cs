/*
 * Adds player health to the match: it starts from the PlayFab value in Awake, heals are capped at
 * that total, and the first drop to zero disables the hammer and ends the game two seconds later.
 */
using System;
using UnityEngine;
using Midelio;

public class SurvivalGameController : GameController
{
    public float CurrentHealth;
    private float _totalHealth;
	protected bool _isDead = false;
    public override void Awake()
    {
        base.Awake();
        _totalHealth = SPlayfab.GetPlayerHealth();
        CurrentHealth = _totalHealth;
		_isDead = false;
    }

    public void ConfigSurvivalGameController(BaseLevelDTO baseDTO)
    {
        SetupGame(baseDTO);
		if(baseDTO.LevelGameMode != GameMode.BOSS)
		{
			StartCount();
		}
		else
		{
			StartGame();
		}
    }
    
	/// <summary>
	/// Adds its own handlers before base.Subscribe, which Awake calls.
	/// </summary>
	protected override void Subscribe()
	{
		GameEvents.OnTookDamage += TookDamage;
		GameEvents.OnHeal += Heal;
		base.Subscribe();
	}

	protected override void Unsuscribe()
	{
		GameEvents.OnTookDamage -= TookDamage;
		GameEvents.OnHeal -= Heal;
		base.Unsuscribe();
	}

	void Heal(float amt)
	{
		CurrentHealth = Mathf.Min(CurrentHealth + amt, _totalHealth);
	}

    void TookDamage(float damage)
    {
        CurrentHealth -= damage;
		
		if(CurrentHealth <= 0 && !_isDead)
		{
			_isDead = true;
			EnemyEvents.DisableHammer();
			// Invoke finds EndGame by name, so renaming it breaks the delayed end.
			Invoke("EndGame", 2);
		}
    }
	
	protected virtual void EndGame()
	{
		GameEvents.EndGame();
	}
    
}
