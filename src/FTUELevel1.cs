/*
 * First-level tutorial stage that disables the normal and hard level menu buttons, then runs the
 * base stage setup.
 */
using UnityEngine;
using DG.Tweening;
using Midelio;

public class FTUELevel1 : TutorialStageWithHighlight
{
    public override void Config(TutorialConfig config)
    {
        // Both buttons must exist and be active, since GameObject.Find returns null otherwise.
        Menu_Button levelButtonNormal = GameObject.Find("Menu_Normal").GetComponent<Menu_Button>();
        Menu_Button levelButtonHard = GameObject.Find("Menu_Hard").GetComponent<Menu_Button>();

        levelButtonNormal.Disable();
        levelButtonHard.Disable();
        base.Config(config);
    }
}
