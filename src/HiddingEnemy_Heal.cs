/*
 * Shielded enemy that heals AmountToHeal on every blocked hit and reports it as a hit.
 */
using UnityEngine;

public class HiddingEnemy_Heal : HiddingEnemy
{
    [Header("HiddingEnemyHeal Config")]
    public int AmountToHeal;

    protected override void HitWhileHiding()
    {
        _currentHealth += AmountToHeal;
        EnemyEvents.EnemyHit(new EnemyStatusDTO(this, _lastHitWasPlayer, 0f, 0f, true));
    }
}
