using UnityEngine;
using System;

public static class EVFTUECharacters
{
    /// <summary>
    /// Hide the dialog box directly.
    /// </summary>
    public static Action OnHideDialog;
    public static void HideDialog()
    {
        if (OnHideDialog != null)
        {
            OnHideDialog();
        }
    }
    /// <summary>
    /// Show the dialog box directly.
    /// </summary>
    public static Action OnShowDialog;
    public static void ShowDialog()
    {
        if (OnShowDialog != null)
        {
            OnShowDialog();
        }
    }
    /// <summary>
    /// Plays the disappear animation on all characters.
    /// </summary>
    public static Action OnHideCharacter;
    public static void HideCharacter()
    {
        if (OnHideCharacter != null)
        {
            OnHideCharacter();
        }
    }
    /// <summary>
    /// Changes the animations state of all characters and the dialog.
    /// </summary>
    public static Action<FTUECharactersConfig[], string> OnChangeCharacterStates;
    public static void ChangeCharacterStates(FTUECharactersConfig[] charConfigs, string description)
    {
        if (OnChangeCharacterStates != null)
        {
            OnChangeCharacterStates(charConfigs, description);
        }
    }
    /// <summary>
    /// Changes the animations state of just one character.
    /// </summary>
    public static Action<FTUECharactersConfig, string> OnChangeCharacterState;
    public static void ChangeCharacterState(FTUECharactersConfig charConfig, string description)
    {
        if (OnChangeCharacterState != null)
        {
            OnChangeCharacterState(charConfig, description);
        }
    }

    public static Action<string, string> OnAddCharacter;
    public static void AddCharacter(string bundle, string name)
    {
        if(OnAddCharacter != null)
        {
            OnAddCharacter(bundle, name);
        }        
    }
}
