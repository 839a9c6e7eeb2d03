using System;
[Serializable]
public class MRewardRequest
{
    //HA - Hammers
    public int HA;
    //SO - SimpleOnbc
    public int SO;
    //P - Parts
    public string P;
    public string H;
    public float HP;

    public MRewardRequest()
    {
        
    }
}
