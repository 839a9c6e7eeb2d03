/*
 * Lists the moments that can start tutorial steps, and the actions a tutorial can take.
 */
namespace Midelio
{
    public enum TutorialTriggers
    {
        OnEnable,
        OnDisable,
        OnDestroy,
        OnPanelHidden,
        OnPanelShown,
        OnStart,
        OnClick,
        OnEnter
    }

    public enum TutorialAction
    {
        StartStage,
        Next,
        SkipTutorial
    }
}
