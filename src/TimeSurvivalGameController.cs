/*
 * Survival controller with a time limit. After StartGame, EndGame fires after LevelTime seconds
 * unless a result is determined first.
 */
using Midelio.character;
using UnityEngine;

public class TimeSurvivalGameController : SurvivalGameController
{
    public void ConfigTimeSurvivalGameController(BaseLevelDTO baseDTO, TimeLevelDTO timeDTO)
    {
        SetupGame(baseDTO);
        StartCount();
        LevelTime = timeDTO.Time;
    }

    public override void StartGame()
    {
        base.StartGame();
        Invoke("GameEndedEvent", LevelTime);
    }

    protected override void DetermineResult()
    {
        // Cancels the pending end so EndGame cannot fire after the result is decided.
        CancelInvoke();
        base.DetermineResult();
    }

    private void GameEndedEvent()
    {
        GameEvents.EndGame();
    }
}
