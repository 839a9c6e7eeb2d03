/*
 * Copies the target's world position and rotation onto this object every frame.
 */
using UnityEngine;

public class FollowTargetPosition : MonoBehaviour
{
    public Transform Target;

    private void Update()
    {
        transform.position = Target.position;
        transform.rotation = Target.rotation;
    }
}
