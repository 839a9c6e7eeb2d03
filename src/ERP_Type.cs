// RandomizePosition: which position it randomizes and when.
public enum ERP_Type
{
    GLOBAL,
    LOCAL
}

public enum ERP_Momentum
{
    AWAKE,
    ONENABLE,
    START
}
