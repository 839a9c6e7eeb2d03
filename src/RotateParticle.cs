/*
 * Component whose Start and Update bodies are both empty.
 */
using UnityEngine;
using Midelio;

public class RotateParticle : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
