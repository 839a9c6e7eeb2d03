/*
 * Each frame, pushes ValueToSetTo into the material's _StencilComp, so edits apply while running.
 */
using UnityEngine;


public class ChangeStencil : MonoBehaviour {
    public int ValueToSetTo;

	void Update () {
        GetComponent<Renderer>().material.SetFloat("_StencilComp", ValueToSetTo);
    }
}
