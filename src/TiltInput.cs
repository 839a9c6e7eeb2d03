/*
 * Holds one tilt direction vector, set once in the constructor.
 */
using UnityEngine;

public class TiltInput {

    public Vector3 Direction;

    public TiltInput(Vector3 d)
    {
        this.Direction = d;
    }
}
