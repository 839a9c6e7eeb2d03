/*
 * Welcome tutorial stage that disables the events and hammers menu buttons, found by object name,
 * before the base setup runs.
 */
using UnityEngine;
using DG.Tweening;
using Midelio;

public class FTUEWelcomeStage : TutorialStageWithHighlight
{
    public override void Config(TutorialConfig config)
    {
        Menu_Button eventButton = GameObject.Find("Menu_Events").GetComponent<Menu_Button>();
        Menu_Button hammerButton = GameObject.Find("Menu_Hammers").GetComponent<Menu_Button>();

        eventButton.Disable();
        hammerButton.Disable();
        base.Config(config);
    }
}
