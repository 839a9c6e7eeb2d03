/*
 * Holds a scale reference and current and target percentage pairs as inspector fields;
 * ExecuteInEditMode makes Update run in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class ScaleUI : MonoBehaviour
{
    public UIScaleReference Reference;
    public Vector2          CurrentPercentage;
    public Vector2          TargetPercentage;

    void Update()
    {

    }
}
