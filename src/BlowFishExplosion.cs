/*
 * Emits eight particles at once, one along each compass direction in the XY plane. Their speed is
 * scaled by ParticleDistance, from 1 to 10. The burst can also be triggered from the inspector's
 * context menu.
 */
using UnityEngine;

public class BlowFishExplosion : MonoBehaviour {

    #region unity parameters
    public ParticleSystem MyParticles;
    [Range(1f, 10f)]
    public float ParticleDistance = 1f;
    #endregion

    #region private properties
    /// <summary>
    /// The diagonals use 0.7 rather than about 0.707, so their speed is about 0.99 of the axis
    /// directions.
    /// </summary>
    Vector3[] _emitDirections = new Vector3[]
    {
        new Vector3(1f, 0f, 0f),
        new Vector3(0.7f, 0.7f, 0f),
        new Vector3(0.7f, -0.7f, 0f),
        new Vector3(-1f, 0f, 0f),
        new Vector3(-0.7f, 0.7f, 0f),
        new Vector3(-0.7f, -0.7f, 0f),
        new Vector3(0, 1, 0),
        new Vector3(0, -1, 0)
    };
    #endregion

    #region events
    [ContextMenu("Play")]
    public void EmitParticles()
    {
        var eParams = new ParticleSystem.EmitParams();
        for (int i = 0; i < _emitDirections.Length; i++)
        {
            eParams.velocity = _emitDirections[i] * ParticleDistance;
            MyParticles.Emit(eParams, 1);
        }
    }
    #endregion

}
