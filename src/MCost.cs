using System;
using System.Collections.Generic;

[Serializable]
public class MCost
{
    //RM - Real Money
    public int RM;

    //HA - Hammers
    public int HA;

    //SO - SO
    public int SO;

    //P - Parts
    public List<MPart> P;

    public MCost()
    {
    }
}
