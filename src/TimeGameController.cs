/*
 * Controller for timed levels. Setup stores the level time, and StartGame schedules EndGame that
 * many seconds later. The pending call is cancelled when the game ends. Update adds shortcuts: W
 * or the ButtonWin flag forces a win once, and L forces a loss. Both shortcuts stop coroutines,
 * return on-screen enemies to the pool and determine the result.
 */
using UnityEngine;
using Midelio.character;

public class TimeGameController : GameController
{
    private bool _buttonWinPressed;
    private bool _alreadyHacked;

    protected override void Subscribe()
    {
        base.Subscribe();
        GameEvents.OnGameEnded += GameDidEnd;
    }

    protected override void Unsuscribe()
    {
        base.Unsuscribe();
        GameEvents.OnGameEnded -= GameDidEnd;
    }

    private void ButtonWin()
    {
        _buttonWinPressed = true;
    }

    public void ConfigTimeGameController(BaseLevelDTO baseDTO, TimeLevelDTO timeDTO)
    {
        // StartGame reads LevelTime when it schedules the end.
        LevelTime = timeDTO.Time;
        SetupGame(baseDTO);
        StartCount();
    }

    public override void StartGame()
    {
        base.StartGame();
        // Invoke finds the method by its name string, so renaming GameEndedEvent breaks this call
        // without any compile error.
        Invoke("GameEndedEvent", LevelTime);
    }

    private void GameDidEnd()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component, including
        // the scheduled end.
        CancelInvoke();
    }

    private void GameEndedEvent()
    {
        GameEvents.EndGame();
    }

    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.W) || _buttonWinPressed)
        {
            // _alreadyHacked limits the forced win to once; the L branch has no such guard.
            if (!_alreadyHacked)
            {
                HackUsed = true;
                ForceWin = true;
                _alreadyHacked = true;

                // Stops this controller's coroutines before the on-screen enemies are pooled.
                StopAllCoroutines();
                foreach (var enemy in _enemiesOnScreen)
                {
                    if (enemy != null)
                        Pool.PoolObject(enemy.gameObject, true);
                }

                DetermineResult(true);

                CancelInvoke();
            }

        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            HackUsed = true;
            ForceWin = false;
            StopAllCoroutines();
            foreach (var enemy in _enemiesOnScreen)
            {
                if (enemy != null)
                    Pool.PoolObject(enemy.gameObject, true);
            }

            DetermineResult(false);

            CancelInvoke();
        }
    }
}
