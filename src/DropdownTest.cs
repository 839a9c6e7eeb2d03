/*
 * At Start, pairs Keys with Values into a dictionary and configures the Dropdown with the first
 * key as the starting value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropdownTest : MonoBehaviour
{
    public string[] Keys;
    public string[] Values;
    public Dropdown Dropdown;

    public Transform Panel;
    public float Size = 250;

    void Start()
    {
        Dictionary<string, string> d = new Dictionary<string, string>();

        // Values must be at least as long as Keys, and duplicate keys throw.
        for (var i = 0; i < Keys.Length; i++)
        {
            d.Add(Keys[i], Values[i]);
        }

        Dropdown.Config(d, Keys[0]);
    }

    [ContextMenu("Change Size")]
    public void ChangeSize()
    {
    }

    void Update()
    {
    }
}
