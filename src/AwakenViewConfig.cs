/*
 * Plain data for one awaken material row: owned count, needed count and type.
 */
using UnityEngine;

public class AwakenViewConfig
{
    public int MyAmount;
    public int NeededAmount;
    public string Type;
}
