/*
 * Serializable pairing of a reward result with the PlayFab item instance granted alongside it.
 */
using PlayFab.ClientModels;
using UnityEngine;

[System.Serializable]
public class SpeedUpAndGrant_Model
{
    public MRewardResult Reward;
    public ItemInstance Granted;
}
