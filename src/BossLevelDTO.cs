/*
 * JsonUtility fills these serializable fields from a boss level's data string; subclasses add
 * phase arrays.
 */
using UnityEngine;

[System.Serializable]
public class BossLevelDTO {
	
    public string Prefab;
    public int Time;
    public string AssetBundle;
}
