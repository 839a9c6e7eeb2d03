/*
 * Pause menu actions. Pausing raises the paused event and freezes time. Resuming restores the time
 * scale, navigates back and raises the unpaused event. Going to the map ends the game, restores
 * time and loads the map scene.
 */
using Midelio;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    public PanelAnimator PanelAnim;
    public GameObject MainMenuButton;
    public string ClickSound = "boton";

    private void Start()
    {
        // The main menu button stays hidden until the "FTUE" tutorial is completed.
        if(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE") == false)
        {
            MainMenuButton.SetActive(false);
        }
    }



    public void Resume()
    {
        MasterAudio.PlaySound(ClickSound);
        Time.timeScale = 1;
        UnPauseGame();
    }

    public void PauseGame()
    {
        GameEvents.GamePaused(true);
        Time.timeScale = 0;
    }

    private void UnPauseGame()
    {
        BFEventsGameFlow.Back();
        GameEvents.GamePaused(false);
    }

    public void GoToMain()
    {
        GameEvents.GameEndedFromPause();
        MasterAudio.PlaySound(ClickSound);
        Singleton<GameController>.Instance.SetLevelPlayed(false);
        // Time.timeScale persists across scene loads, so it is restored before loading the map.
        Time.timeScale = 1;

        SPlayfab.GoingToMap();

        Singleton<BFHelpers>.Instance.LoadLevel("02 Map", true);
    }
}
