using UnityEngine;

[System.Serializable]
public class EventNinjaProgression
{
    public float WT; //Wave Time
    public int NH; //Ninja Health
    public float WSMI; //Stay Multiplier Increase
    public float DMI; //Damage Multiplier Increase
    public NinjaWave[] Waves;        
}

[System.Serializable]
public class NinjaWave
{
    public float SBS; //Seconds between spawns
    public float WSM; //Stay multiplier
    public float DM; //Damage Multiplier
    public int MEA; //Max enemies alive
}
