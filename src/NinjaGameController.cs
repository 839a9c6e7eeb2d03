/*
 * Timed boss level that keeps the ninja's HP across spawns. Each hit stores the HP and reports an
 * enemy-hit status, and every later whack cycle applies the stored HP to the newly spawned ninja.
 */
using UnityEngine;

public class NinjaGameController : TimeGameController, IBossController {

	/// <summary>
	/// float.MinValue means no hit has been recorded yet, so ninjas spawned before the first hit
	/// keep their own HP.
	/// </summary>
	float _currentNinjaHP = float.MinValue;

    protected override void Subscribe() {
        base.Subscribe();
        NinjaEvents.OnNinjaWasHit += NinjaWasHit;
    }

    protected override void Unsuscribe() {
        base.Unsuscribe();
        NinjaEvents.OnNinjaWasHit -= NinjaWasHit;
    }

    private void NinjaWasHit(Ninja ninja) {
        _currentNinjaHP = ninja.GetNinjaHP();
        EnemyEvents.EnemyHit(new EnemyStatusDTO(ninja, true, _currentNinjaHP, ninja.GetTotalHP(), true));
    }

    protected override void StartWhackCycle(Enemy wobj, SpawnPosition parent, bool enemyTutorial = false) {
        base.StartWhackCycle(wobj, parent);
        if(_currentNinjaHP != float.MinValue) {
            (wobj as Ninja).SetNinjaHP(_currentNinjaHP);
        }
    }

    void IBossController.ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        TimeLevelDTO dto = JsonUtility.FromJson<TimeLevelDTO>(data);
        ConfigTimeGameController(baseLevelDTO, dto);
    }
}
