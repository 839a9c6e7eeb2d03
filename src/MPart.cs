using System;
[Serializable]
public class MPart
{
    //K - Key
    public string K;
    //A - Amount
    public int A;

    public MPart()
    {
    }
}
