/*
 * Sets Time.timeScale to Speed (0.2 to 1) every frame, slowing the whole game.
 */
using UnityEngine;

public class GameSpeed : MonoBehaviour 
{
    [Range(0.2f, 1f)] 
    public float Speed = 1;

    private void Start()
    {
        Debug.Log("This script is lowing game speed >>> " + gameObject);
    }

    void Update ()
    {
        Time.timeScale = Speed;
    }
}
