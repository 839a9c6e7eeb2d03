using System;
[Serializable]
public class MCounter
{
    public string Type; //Numeric or Date
    public string Amount; //Numeric value or Date
    public bool ShouldAdd; //Should add or Increment

    public MCounter()
    {
    }
}
