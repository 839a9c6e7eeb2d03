/*
 * Initializes the Facebook SDK once, when this component first starts.
 */
using UnityEngine;
using Midelio;
using Facebook.Unity;

public class CFacebook : MonoBehaviour {

    void Start()
    {
        FB.Init();
    }
}
