using System;

[Serializable]
public class ChestPlayerInfo
{
    //Chest Collect Reset
    public int TCR;
    public int LCR;
    public int MCR;
}
