/*
 * Every WaitTime seconds, sets Rb's gravity scale to a random value between Min_Gravity and
 * Max_Gravity, for as long as the coroutine runs.
 */
using Midelio;

using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomGravity : MonoBehaviour
{
    public float WaitTime;
    public float Min_Gravity;
    public float Max_Gravity;
    public Rigidbody2D Rb;
    void Start()
    {
        StartCoroutine(Move());
    }

    IEnumerator Move()
    {
        while (true)
        {
            float grav = Random.Range(Min_Gravity, Max_Gravity);
            Rb.gravityScale = grav;
            yield return new WaitForSeconds(WaitTime);
        }
    }

   


}
