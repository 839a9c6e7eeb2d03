/*
 * Static event hub for UI. Each public Action is a broadcast channel, and its matching static
 * method raises it only when a handler is attached, so raising with no subscribers does nothing.
 * Menu_Button raises the menu press with its grid position, which Menu_Button_Selected uses to
 * pick colours. PrizeOpened hides the prize panel of LevelUpPanel.
 */
using System;
using UnityEngine;

public static class UI_Events 
{
    /// <summary>
    /// Carries the pressed button's grid position, which Menu_Button_Selected offsets by one when
    /// indexing its arrays.
    /// </summary>
    public static Action<int> OnMenuButtonPressed;
    public static Action<HammerCardUI, Hammer_Instance> OnHammerSelected;
    public static Action OnPrizeOpened;
    public static Action<LevelDifficulty> OnChangedDifficulty;
    public static Action<string, string, Vector3> OnShowHelpPopUp;
    public static Action OnHideHelpPopUp;
    public static Action OnChangeUsername;

    public static void MenuButtonPressed(int buttonIndex) 
    {
        if (OnMenuButtonPressed != null) 
        {
            OnMenuButtonPressed(buttonIndex);
        }
    }

    public static void HammerSelected(HammerCardUI cardUI, Hammer_Instance instance) 
    {
        if (OnHammerSelected != null) 
        {
            OnHammerSelected(cardUI, instance);
        }
    }

    public static void PrizeOpened() 
    {
        if (OnPrizeOpened != null) 
        {
            OnPrizeOpened();
        }
    }

    public static void ChangedDifficulty(LevelDifficulty difficulty) 
    {
        if (OnChangedDifficulty != null) 
        {
            OnChangedDifficulty(difficulty);
        }
    }

    /// <summary>
    /// The title and description keys and the world position are passed to listeners unchanged.
    /// </summary>
    public static void ShowHelpPopUp(string titleKey, string descriptionKey, Vector3 worldPos) 
    {
        if (OnShowHelpPopUp != null) 
        {
            OnShowHelpPopUp(titleKey, descriptionKey, worldPos);
        }
    }

    public static void HideHelpPopUp() 
    {
        if (OnHideHelpPopUp != null) 
        {
            OnHideHelpPopUp();
        }
    }

    public static void ChangeUsername() {
        if (OnChangeUsername != null) {
            OnChangeUsername();
        }
    }
}
