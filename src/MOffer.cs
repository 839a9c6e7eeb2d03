/*
 * Offer definition: IsOfferValid runs each MPrereq in turn, and IsEqual compares two offers by
 * matching prerequisites and Id.
 */
using System;
using System.Linq;


[Serializable]
public class MOffer
{
    public string Id;
    public string IdIAP; // if there's any
    public MRewardRequest Reward;
    public MPrereq[] Prereqs;
    public MShowMode ShowMode;
    public MCost Cost;
    public float Interval;
    public MOffer()
    {

    }
    /// <summary>
    /// A null or empty Prereqs array means valid. Otherwise every prerequisite must pass, and
    /// checking stops at the first failure.
    /// </summary>
    public bool IsOfferValid()
    {
        if (Prereqs == null || Prereqs.Count() == 0)
            return true;

        bool canComplete = true;
        for (int i = 0; i < Prereqs.Length; i++)
        {
            canComplete = Prereqs[i].MeetsPrereq();
            if (!canComplete)
                break;
        }

        return canComplete;
    }

    /// <summary>
    /// A null other gives false. Prerequisites are compared pairwise only over indices both arrays
    /// have, so 2 entries against 1 matching one still count as equal when the Ids match.
    /// </summary>
    public bool IsEqual(MOffer other)
    {
        bool isEqual = true;
        if (other == null)
            isEqual = false;
        else
        {
            for (int i = 0; Prereqs != null && i < Prereqs.Length; i++)
                if (other.Prereqs != null && i < other.Prereqs.Length && !Prereqs[i].IsEqual(other.Prereqs[i]))
                {
                    isEqual = false;
                    break;
                }

            isEqual = isEqual && Id == other.Id;
        }
        return isEqual;
    }
}
