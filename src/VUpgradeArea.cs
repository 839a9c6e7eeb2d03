/*
 * A MonoBehaviour with no fields or methods; adding it gives an object no behaviour.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

public class VUpgradeArea : MonoBehaviour
{
}
