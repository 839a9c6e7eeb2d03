/*
 * Measures average frames per second over a game session. Update counts frames while the game is
 * not paused, and at game end the count is divided by the Time.time elapsed since start. The
 * result is reported through GameEvents.AvgFps.
 */
using UnityEngine;


public class CFps : MonoBehaviour
{

    private float    _startTime;
    private bool     _paused;
    private int      _frames;
    private BaseLevelDTO _dto;

    private void OnEnable()
    {
        GameEvents.OnGameStarted += GameStarted;
        GameEvents.OnGamePaused  += Paused;
        GameEvents.OnGameEnded   += GameEnded;
        GameEvents.OnGameEndedFromPause   += GameEnded;
    }

    private void OnDisable()
    {
        GameEvents.OnGameStarted -= GameStarted;
        GameEvents.OnGamePaused  -= Paused;
        GameEvents.OnGameEnded   -= GameEnded;
        GameEvents.OnGameEndedFromPause   -= GameEnded;
    }

    private void GameStarted(BaseLevelDTO    dto)
    {
        _dto        = dto;
        // The counter and start time reset at every game start.
        _frames     = 0;
        _startTime  = Time.time;
    }

    private void Paused(bool paused)
    {
        _paused = paused;
    }

    private void GameEnded()
    {
        // If no game start has been received, nothing is reported.
        if (_dto == null) return;
        var dur = Time.time - _startTime;
        // For example, 1800 frames over 60 s gives 30.
        var fps = _frames   / dur;
        GameEvents.AvgFps(_dto, fps);
    }

    private void Update()
    {
        if (_paused) return;
        _frames++;
    }
}
