/*
 * Enemy that dies only when it and all its siblings are held at the same time. Configuration
 * spawns HoldMultiple_AmountOfSiblingsToSpawn siblings and sets the target to that count plus one.
 * Each Hold or Release broadcasts an EnemyHolded event to every subscribed instance, but only an
 * instance with a Sibling prefab keeps the tally and fires EnemyHoldedCompleted when the tally
 * matches the target. That completion event starts the kill coroutine on every subscribed
 * instance. Smash never damages this enemy.
 */
using UnityEngine;
using PlayFab.Json;

public class HoldMultipleEnemy : Enemy
{
    [Header("HoldMultipleEnemy Config")]
    public GameObject Sibling;

    private bool _isHolding;
    private int _amountToHold;
    private int _amountHolded;
    private bool _isDead;

    public override void OnEnable()
    {
        EnemyEvents.OnEnemyHolded += EnemyHolded;
        EnemyEvents.OnEnemyHoldedCompleted += AllBeingHeldDown;

        base.OnEnable();
    }
    public override void OnDisable()
    {
        EnemyEvents.OnEnemyHolded -= EnemyHolded;
        EnemyEvents.OnEnemyHoldedCompleted -= AllBeingHeldDown;

        base.OnDisable();
    }

    public override void ConfigEnemy(SpawnPosition parent)
    {
        _isHolding = false;
        _isDead = false;

        if(Sibling != null)
        {
            _amountHolded = 0;
            _amountToHold = Config.HoldMultiple_AmountOfSiblingsToSpawn + 1; //Plus 1 because the "player" counts as a enemy that holds down
            Midelio.Singleton<GameController>.Instance.SpawnSpecificEnemies(Sibling, Config.HoldMultiple_AmountOfSiblingsToSpawn);
        }

        base.ConfigEnemy(parent);
    }

    public override bool Hold(float holdDamage, bool hitByPlayer)
    {
        // Repeated Hold calls while already held are ignored, so the shared tally rises once per
        // hold.
        if (!_isHolding)
        {
            _isHolding = true;
            EnemyEvents.EnemyHolded(_isHolding);
            return true;
        }
        return false;
    }

    private void EnemyHolded(bool isHolded)
    {
        if(Sibling != null && !_isDead)
        {
            if(isHolded)
            {
                _amountHolded++;
            }
            else
            {
                _amountHolded--;
            }

            if(_amountToHold == _amountHolded)
            {
                EnemyEvents.EnemyHoldedCompleted();
            }
        }
    }

    public override void Release()
    {
        // Once dead, releases are no longer broadcast, so the tally stays unchanged.
        if(!_isDead)
        {
            _isHolding = false;
            EnemyEvents.EnemyHolded(_isHolding);
        }
    }

    private void AllBeingHeldDown()
    {
        _isDead = true;
        StartCoroutine(KillEnemyAfterDieAnimation());
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        return false;
    }

    public bool IsBeingHolded()
    {
        return _isHolding;
    }
}
