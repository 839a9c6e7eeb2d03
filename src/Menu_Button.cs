/*
 * Menu button that broadcasts its grid position through UI_Events.MenuButtonPressed when clicked;
 * its own listener is empty. Disable and Enable, which are also on the inspector context menu,
 * toggle the attached BoxCollider and tint the listed images blue or reset them to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Button : MonoBehaviour {

    [Header("Tweens")]
    public Image[] ImagesToDisable;
    public int GridPosition;

    private void OnEnable() 
    {
        UI_Events.OnMenuButtonPressed += MenuButtonPressed;
    }

    private void OnDisable() 
    {
        UI_Events.OnMenuButtonPressed -= MenuButtonPressed;
    }

    public void OnClick() 
    {
        UI_Events.MenuButtonPressed(GridPosition);
    }

    private void MenuButtonPressed(int index) 
    {
    }

    [ContextMenu("Disable")]
    public void Disable() 
    {
        GetComponent<BoxCollider>().enabled = false;
        foreach (Image image in ImagesToDisable) 
        {
            image.color = new Color(0f, 0f, 1f);
        }
    }

    [ContextMenu("Enable")]
    public void Enable() 
    {
        GetComponent<BoxCollider>().enabled = true;
        foreach (Image image in ImagesToDisable) 
        {
            image.color = new Color(1f, 1f, 1f);
        }
    }
}
