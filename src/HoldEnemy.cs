/*
 * Enemy defeated by holding rather than smashing. While it is held, a per-frame coroutine drains
 * health at holdDamage per second; at zero, the die animation and the kill coroutine run. If
 * Hold_SecondsUntilAttack is positive, an attack countdown runs whenever the enemy is not held.
 * Releasing ends the drain loop on its next frame, and that restarts the countdown. When the
 * countdown expires, the enemy spawns siblings through the game controller, waits, and disappears.
 */
using UnityEngine;
using System.Collections;
using PlayFab.Json;
using System;
using System.Collections.Generic;

public class HoldEnemy : Enemy
{
    [Header("HoldEnemy Config")]
    public GameObject Sibling;

	private bool _isHolding;
	private float _timeEnemyShowed;
	private float _timeStartedHolding;
	private float _timeHolded;
	private Coroutine _attackCoroutine;
	private bool _alreadyAttacked;

	public override void ConfigEnemy(SpawnPosition parent)
	{
		_isHolding = false;
		_timeStartedHolding = 0;
		_timeHolded = 0;
		_alreadyAttacked = false;
		base.ConfigEnemy(parent);
	}

	public override IEnumerator StayForSeconds()
	{
		if (Config.Hold_SecondsUntilAttack > 0)
		{
			StartCoroutine(HoldWithAttack());
		}
		else
		{
			StartCoroutine(base.StayForSeconds());
		}
		yield return new WaitForEndOfFrame();
	}

	private IEnumerator HoldWithAttack()
	{
		_alreadyAttacked = false;
		_timeHolded = 0;
		_timeStartedHolding = 0;
		State = EnemyState.STAYING;
		_timeEnemyShowed = Time.time;
		_attackCoroutine = StartCoroutine(AttackAfterSeconds());
		yield return new WaitForEndOfFrame();
	}

	private IEnumerator AttackAfterSeconds()
	{
		// Held time is subtracted, so holding pauses the countdown: with 5 s until attack, shown
		// at time 10 and held for 2 s, at time 14 the remaining wait is 5 - (14 - 10 - 2) = 3 s.
		float timetoWait = Config.Hold_SecondsUntilAttack - (Time.time - _timeEnemyShowed - _timeHolded);
		while (timetoWait > 0)
		{
			timetoWait = Config.Hold_SecondsUntilAttack - (Time.time - _timeEnemyShowed - _timeHolded);
			yield return new WaitForEndOfFrame();
		}

		_alreadyAttacked = true;

        Midelio.Singleton<GameController>.Instance.SpawnSpecificEnemies(Sibling, Config.Hold_AmountOfSiblingsToSpawn);

		yield return new WaitForSeconds(Config.Hold_SecondsUntilLeavingAfterAttack);
        if(_anim != null)
        {
            _anim.state.SetAnimation(0, "Disappear", false);
        }
		Invoke("DisappearOverSeconds", Config.WhackHitDisappearTime);
	}

    public override bool Smash(float damage, bool hitByPlayer)
    {
        // Non-good hold enemies ignore smashes: they play the hit reaction, return to idle and
        // report that no hit landed.
        if(Config.Type != EnemyType.GOOD)
        {
            _anim.state.SetAnimation(0, "Hit", false);
            _anim.state.AddAnimation(0, "Idle", true, 0);
            return false;
        }

        return base.Smash(damage, hitByPlayer);
    }

	public override bool Hold(float holdDamage, bool hitByPlayer)
	{
		// A hold starts only if the enemy is not already held, the attack has not fired and health
		// remains; a hold on a drained enemy finishes the kill instead.
		if (!_isHolding && !_alreadyAttacked && _currentHealth > 0)
		{
			GameEvents.EnemyHit();

			_lastHitWasPlayer = hitByPlayer;

			// Stops the countdown so it cannot fire while held; Holding restarts it after release.
			if (_attackCoroutine != null)
			{
				StopCoroutine(_attackCoroutine);
			}

			_isHolding = true;

            if(_anim != null)
            {
                _anim.state.SetAnimation(0, "Hold", true);
            }

			HoldParticles(true);

			EnemyEvents.EnemyHit(new EnemyStatusDTO(this, _lastHitWasPlayer, _currentHealth, Config.MaxHealth, true));
			StartCoroutine(Holding(holdDamage));
			return true;
		}
		else if (_currentHealth <= 0)
		{
			HandleHoldCompeted();
		}
		return false;
	}

	public override void Release()
	{
		HoldParticles(false);
		_isHolding = false;
	}

	private IEnumerator Holding(float holdDamage)
	{
		// Set only while still zero, so the first hold's start time is kept across later holds.
		if (_timeStartedHolding == 0)
		{
			_timeStartedHolding = Time.time;
		}

		while (_currentHealth > 0)
		{
			_timeHolded += Time.deltaTime;
			_currentHealth -= Time.deltaTime * holdDamage;

			EnemyEvents.EnemyHit(new EnemyStatusDTO(this, _lastHitWasPlayer, _currentHealth, Config.MaxHealth, false));

			if (_isHolding)
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				// On release, either the attack countdown resumes or, with no attack configured,
				// the enemy returns to idle.
				if (Config.Hold_SecondsUntilAttack > 0)
				{
					_attackCoroutine = StartCoroutine(AttackAfterSeconds());
				}
                else if (_anim != null)
                {
                    _anim.state.SetAnimation(0, "Idle", true);
                }

				yield break;
			}
		}

        EnemyEvents.EnemyHit(new EnemyStatusDTO(this, _lastHitWasPlayer, _currentHealth, Config.MaxHealth, false));

		if (_currentHealth <= 0)
		{
			HandleHoldCompeted();
		}
	}

	protected virtual void HandleHoldCompeted()
	{
        _anim.state.SetAnimation(0, "Die", false);
		
		HoldParticles(false);

		TimeStamp = Time.time - TimeForTimestamp;

		if (gameObject.activeSelf)
			StartCoroutine(KillEnemyAfterDieAnimation());
        // Vibration is on unless the Vibration preference holds a value other than 1.
        if (PlayerPrefs.GetInt("Vibration", 1) == 1)
            Handheld.Vibrate();
	}
}
