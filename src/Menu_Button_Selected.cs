/*
 * Shifts the background material's hue and saturation to match the pressed menu button, reading
 * the values from parallel arrays. On enable it applies entry 1 and then replays StartingIndex as
 * if it were a press.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class Menu_Button_Selected : MonoBehaviour 
{
    public Transform ButtonGrid;
    public int StartingIndex = -1;
    public int SpringStrength;

    public bool ChangeColor;
    public int[] Colors;
    public float[] Saturations;

    public Image BackgroundSprite;

    private void OnEnable() 
    {
        UI_Events.OnMenuButtonPressed += MenuButtonPressed;
        if (ChangeColor) 
        {
            BackgroundSprite.material.SetFloat("_HueShift", Colors[1]);
            BackgroundSprite.material.SetFloat("_Sat", Saturations[1]);
        }
            
        MenuButtonPressed(StartingIndex);
    }

    private void OnDisable() {
        UI_Events.OnMenuButtonPressed -= MenuButtonPressed;
    }

    private void MenuButtonPressed(int buttonIndex) 
    {
        if (ChangeColor) {
            // The arrays are offset by one, so the default StartingIndex of -1 maps to entry 0 and
            // button 2 reads Colors[3]. Each array must be at least two longer than the highest
            // index.
            BackgroundSprite.material.SetFloat("_HueShift", Colors[buttonIndex + 1]);
            BackgroundSprite.material.SetFloat("_Sat", Saturations[buttonIndex + 1]);
        }
    }
}
