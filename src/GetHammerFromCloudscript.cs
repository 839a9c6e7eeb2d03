/*
 * On click, asks SPlayfab to grant the player a random hammer.
 */
using UnityEngine;

public class GetHammerFromCloudscript : MonoBehaviour
{
    public string MethodName;

    void Start()
    {
    }

    void OnClick()
    {
        SPlayfab.GrantRandomHammer(null, null);
    }
}
