/*
 * Writes the current time scale to the Unity console once on start.
 */
using UnityEngine;

public class GameSpeedTest : MonoBehaviour
{
    void Start()
    {
        Debug.Log(Time.timeScale);
    }
}
