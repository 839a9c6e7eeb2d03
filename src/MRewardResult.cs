using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
[Serializable]
public class MRewardResult
{
    //HA - Hammers
    public int HA;
    //SO - SimpleOnbc
    public int SO;
    //P - Parts
    public List<MPart> P;
    public List<ItemInstance> H;

    public MRewardResult()
    {
    }
}
