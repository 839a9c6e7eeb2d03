/*
 * Empty component that declares no fields or behavior of its own.
 */
using UnityEngine;

public class KeyBinder : MonoBehaviour
{
}
