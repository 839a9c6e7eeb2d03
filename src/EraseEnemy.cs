/*
 * Enemy variant tied to a screen-covering mask. Setup loads and instantiates the MaskCamera
 * prefab. Death and survival both play the disappear animation and wait for the move-out coroutine
 * before reporting, so EnemyKilled listeners and the survival handler run only once the enemy has
 * left its hole.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class EraseEnemy : Enemy
{
    public override void SetupGame(BaseLevelDTO dto)
    {
        var go = SAssetBundles.LoadPrefab("enemy/worm", "MaskCamera");
        Instantiate(go);
    }

	protected override IEnumerator KillEnemyAfterDieAnimation()
	{
        // Only a player hit disables the hammer and raises the splash; the mask re-enables the
        // hammer when it is erased or cleared.
        if (_lastHitWasPlayer)
        {
            EnemyEvents.DisableHammer();

            if (MasterAudio.SoundGroupExists(DieSoundName))
            {
                MasterAudio.PlaySound(DieSoundName);
            }

            EnemyEvents.ShowSplash();
            yield return new WaitForEndOfFrame();
        }

        _anim.state.SetAnimation(0, "Disappear", false);
        yield return StartCoroutine(Move(false, Config.WhackHitDisappearTime));

		GameEvents.EnemyKilled (this, _lastHitWasPlayer);
		HandleEnemyDeath();
	}

	protected override IEnumerator MoveAndDestroyAfterSeconds() {
        _anim.state.SetAnimation(0, "Disappear", false);
        GameEvents.EnemySpawnPosition(false, _currentHoleId);
        yield return StartCoroutine(Move(false, Config.WhackHitDisappearTime));
		HandleEnemySurvival();
	}
}
