/*
 * An enemy that takes damage only when its turn in a numbered sequence comes up. Each instance
 * tracks the shared turn through OnOrderChanged, starting at 1. Hitting one out of turn makes it
 * block and broadcast WrongOrder, and the others taunt in response. Its death announces the next
 * number, and number 1 spawns its named siblings.
 */
using Midelio;
using UnityEngine;

public class OrderedEnemy : Enemy
{
    [Header("OrderedEnemy Config")]
    public string[] SiblingNames;
    public int OrderNumber;

    /// <summary>
    /// Turn currently allowed to take damage; reset to 1 on each configuration.
    /// </summary>
    private int _currentOrder = 1;

    public override void OnEnable()
    {
        EnemyEvents.OnOrderChanged += CurrentOrderChanged;
        EnemyEvents.OnWrongOrder += WrongOrder;
        base.OnEnable();
    }

    public override void OnDisable()
    {
        EnemyEvents.OnOrderChanged -= CurrentOrderChanged;
        EnemyEvents.OnWrongOrder -= WrongOrder;
        base.OnDisable();
    }

    private void WrongOrder(int order)
    {
        // The enemy that was hit plays Block itself, so only the others taunt.
        if (order != OrderNumber)
        {
            if (_anim != null)
            {
                _anim.state.SetAnimation(0, "Taunt", false);
                _anim.state.AddAnimation(0, "Idle", true, 0f);
            }
        }
    }

    private void CurrentOrderChanged(int newOrder)
    {
        _currentOrder = newOrder;
    }

    public override void ConfigEnemy(SpawnPosition parent)
    {
        _currentOrder = 1;
        base.ConfigEnemy(parent);

        // Only number 1 spawns the rest of its group, one of each sibling name, so the group
        // appears once.
        if (OrderNumber == 1)
        {
            foreach (string sib in SiblingNames)
                GameController.Instance.SpawnSpecificEnemies(sib, 1);
        }
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        // Out of turn it takes no damage, plays Block, and broadcasts WrongOrder with this enemy's
        // number.
        if (_currentOrder != OrderNumber)
        {
            if (_anim != null)
            {
                _anim.state.SetAnimation(0, "Block", false);
                _anim.state.AddAnimation(0, "Idle", true, 0f);
            }
            EnemyEvents.WrongOrder(OrderNumber);
            return false;
        }

        return base.Smash(damage, hitByPlayer);
    }

    public override bool CanTakeDamage()
    {
        if (_currentOrder != OrderNumber)
        {
            if (_anim != null)
            {
                _anim.state.SetAnimation(0, "Block", false);
                _anim.state.AddAnimation(0, "Idle", true, 0f);
            }

            EnemyEvents.WrongOrder(OrderNumber);
            return false;
        }

        return true;
    }

    public override void Freeze(float seconds, bool canFreezeSheep, bool canIgnoreDefense)
    {
        // canIgnoreDefense lets a freeze through even out of turn.
        if (_currentOrder == OrderNumber || canIgnoreDefense)
        {
            base.Freeze(seconds, canFreezeSheep, canIgnoreDefense);
        }
    }

    protected override System.Collections.IEnumerator KillEnemyAfterDieAnimation()
    {
        // Announced before the base death coroutine runs, so the next enemy (e.g. number 2 after
        // number 1) becomes hittable at once.
        EnemyEvents.OrderChanged(OrderNumber + 1);
        yield return base.KillEnemyAfterDieAnimation();
    }
}
