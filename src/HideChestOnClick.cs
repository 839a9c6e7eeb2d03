/*
 * Deactivates the assigned ChestToHide when this object receives an OnClick message.
 */
using UnityEngine;

public class HideChestOnClick : MonoBehaviour
{
    public GameObject ChestToHide;

    void OnClick()
    {
        ChestToHide.SetActive(false);
    }
}
