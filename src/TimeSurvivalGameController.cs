using Midelio.character;
using UnityEngine;

public class TimeSurvivalGameController : SurvivalGameController
{
    private int _levelTime;

    public void ConfigTimeSurvivalGameController(BaseLevelDTO baseDTO, TimeLevelDTO timeDTO)
    {
        SetupGame(baseDTO);
        StartCount();
        _levelTime = timeDTO.Time;
    }

    public override void StartGame()
    {
        base.StartGame();
        Invoke("GameEndedEvent", _levelTime);
    }

    private void GameEndedEvent()
    {
        GameEvents.EndGame();
    }
}
