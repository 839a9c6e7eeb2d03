/*
 * Singleton component carrying one HideLogs flag, set to true by default.
 */
using Midelio;
using UnityEngine;

public class Hacks : Singleton<Hacks>
{
    public bool HideLogs = true;


    
}
