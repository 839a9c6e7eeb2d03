/*
 * Chest definition that Chest_Instance.BaseChest parses from catalog data; Chest_Instance reads
 * Time as minutes.
 */
using System;

[Serializable]
public class Chest_Model
{
    public int Time;
    public string Name;
    public int MinHC;
    public int MaxHC;
    public int MinSO;
    public int MaxSO;
    public string PartsItemId;
    public string HammersItemId;
    public float HammersProb;
    public MCost Price;

    public Chest_Model()
    {
    }
}
