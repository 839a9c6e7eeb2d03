using UnityEngine;

[System.Serializable]
public class EventSurvivalProgression
{
    public float WT; //Wave Time
    public float DMI; //Damage Multiplier Increase
    public float HMI; //Health Multiplier Increase
    public WeeklyWave[] Waves;
}

[System.Serializable]
public class WeeklyWave
{
    public string[] Enemies;
    public float DM; //Damage Multiplier
    public float HM; //Health Multiplier
}
