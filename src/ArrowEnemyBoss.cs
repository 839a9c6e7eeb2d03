/*
 * Arrow enemy whose beam damage is always applied with the player-hit flag false.
 */
using Midelio;
using UnityEngine;

public class ArrowEnemyBoss : ArrowEnemy
{
    protected override void HitPlayer(Enemy enemyHitByArrow)
    {
        enemyHitByArrow.TryApplyDamage(Config.Arrow_Damage * GameController.Instance.Dto.HPMultiplier, false);
    }
}
