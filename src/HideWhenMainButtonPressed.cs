/*
 * While enabled, any menu button press goes back one step; the button index is ignored.
 */
using Midelio;
using UnityEngine;

public class HideWhenMainButtonPressed : MonoBehaviour
{
    public bool SetSideToLeaveTo;

    private void OnEnable()
    {
        UI_Events.OnMenuButtonPressed += MenuButtonPressed;
    }

    private void OnDisable()
    {
        UI_Events.OnMenuButtonPressed -= MenuButtonPressed;
    }

    void MenuButtonPressed(int buttonIndex)
    {
        BFEventsGameFlow.Back();
    }
}
