/*
 * Holds a spring-strength setting and, when disabled, detaches an empty handler from the
 * menu-button event.
 */
using UnityEngine;
using DG.Tweening;

public class MainContent_Movement : MonoBehaviour {

    public int SpringStrength;

    int _realWidth;

    private void OnEnable() 
    {
    }

    private void OnDisable() {
        UI_Events.OnMenuButtonPressed -= MenuButtonPressed;
    }

    private void MenuButtonPressed(int buttonIndex) 
    {
        
    }
}
