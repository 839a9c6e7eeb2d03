/*
 * Declares a component with no fields or methods.
 */
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class LookingForMatch_UI : MonoBehaviour
{

}
