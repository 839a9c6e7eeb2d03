/*
 * Serializable data record pairing a string id with an integer Amount.
 */
using UnityEngine;
using System;

[Serializable]
public class AwakenMat
{
    public string id;
    public int Amount;
}
