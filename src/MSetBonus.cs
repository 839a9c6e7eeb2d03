using System;
[Serializable]
public class MSetBonus
{
    //BS - Bonus Score
    public float BS;
    //BXP - Bonus Exp
    public float BXP;
    //BCP - Bonus Capi
    public float BCP;

    public MSetBonus()
    {
    }

    public string GetBonusName()
    {
        var name = string.Empty;
        
        if (BS > 0)
            name = "BS";
        else if (BXP > 0)
            name = "BXP";
        else if (BCP > 0)
            name = "BCP";

        return name;
    }
}
