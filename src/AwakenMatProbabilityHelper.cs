/*
 * Rolls which awaken material a player earns and how many. The constructor builds three weighted
 * tables, one per priority (low, mid, high), and three arrays of amount caps. In each table the
 * low, mid and high weights grow with extraWoolPercentage, while the none weight stays fixed.
 * GetAwakenTypeEarned picks the table for a priority and turns the chosen entry name back into an
 * AwakenType. GetAmountOfAwakenMatEarned takes that priority and the earned type and rolls a count
 * below the matching cap.
 */
using System.Collections.Generic;
using UnityEngine;
using Midelio;

public class AwakenMatProbabilityHelper
{
    public ProbabilityHelper PriorityOneProbTable;
    public ProbabilityHelper PriorityTwoProbTable;
    public ProbabilityHelper PriorityThreeProbTable;

    public int[] PriorityOneAmt;
    public int[] PriorityTwoAmt;
    public int[] PriorityThreeAmt;

    /// <summary>
    /// Each material weight is its base times (1 + extraWoolPercentage). At 0.5, the low-priority
    /// table's low weight goes from 0.30 to 0.45, while its none weight stays 0.60.
    /// </summary>
    public AwakenMatProbabilityHelper(float extraWoolPercentage)
    {
        var priorityOneProb = new List<ProbabilityObject>();
        priorityOneProb.Add(new ProbabilityObject("low", 0.30f + 0.3f * extraWoolPercentage));
        priorityOneProb.Add(new ProbabilityObject("mid", 0.10f + 0.1f * extraWoolPercentage));
        priorityOneProb.Add(new ProbabilityObject("high", 0f * extraWoolPercentage));
        priorityOneProb.Add(new ProbabilityObject("none", 0.60f));

        PriorityOneProbTable = new ProbabilityHelper(priorityOneProb);

        var priorityTwoProb = new List<ProbabilityObject>();
        priorityTwoProb.Add(new ProbabilityObject("low", 0.40f + 0.4f * extraWoolPercentage));
        priorityTwoProb.Add(new ProbabilityObject("mid", 0.20f + 0.2f * extraWoolPercentage));
        priorityTwoProb.Add(new ProbabilityObject("high", 0.10f + 0.1f * extraWoolPercentage));
        priorityTwoProb.Add(new ProbabilityObject("none", 0.30f));
        PriorityTwoProbTable = new ProbabilityHelper(priorityTwoProb);

        // This table has no none entry, so a high priority chooses only among material outcomes.
        var priorityThreeProb = new List<ProbabilityObject>();
        priorityThreeProb.Add(new ProbabilityObject("low", 0.50f + 0.5f * extraWoolPercentage));
        priorityThreeProb.Add(new ProbabilityObject("mid", 0.30f + 0.3f * extraWoolPercentage));
        priorityThreeProb.Add(new ProbabilityObject("high", 0.20f + 0.2f * extraWoolPercentage));
        PriorityThreeProbTable = new ProbabilityHelper(priorityThreeProb);

        // Each array holds exclusive upper bounds, indexed by the earned type's enum value; a cap
        // of 2 means a roll of 0 or 1.
        PriorityOneAmt = new int[] { 2, 1, 0 };
        PriorityTwoAmt = new int[] { 3, 2, 1 };
        PriorityThreeAmt = new int[] { 4, 3, 2 };
    }

    public AwakenType GetAwakenTypeEarned(AwakenType type)
    {
        if (type == AwakenType.low)
        {
            // Entry names must match AwakenType member names exactly, because this Enum.Parse
            // overload is case-sensitive.
            return (AwakenType)System.Enum.Parse(typeof(AwakenType), PriorityOneProbTable.Choose().ObjectName);
        }
        else if (type == AwakenType.mid)
        {
            return (AwakenType)System.Enum.Parse(typeof(AwakenType), PriorityTwoProbTable.Choose().ObjectName);
        }
        else if (type == AwakenType.high)
        {
            return (AwakenType)System.Enum.Parse(typeof(AwakenType), PriorityThreeProbTable.Choose().ObjectName);
        }

        // Any priority other than low, mid or high, such as none, earns nothing.
        return AwakenType.none;
    }

    public int GetAmountOfAwakenMatEarned(AwakenType priority, AwakenType matTypeEarned)
    {
        var max = 0;
        if (priority == AwakenType.low)
        {
            max = PriorityOneAmt[(int)matTypeEarned];
        }
        else if (priority == AwakenType.mid)
        {
            max = PriorityTwoAmt[(int)matTypeEarned];
        }
        else if (priority == AwakenType.high)
        {
            max = PriorityThreeAmt[(int)matTypeEarned];
        }

        // Unity's integer Random.Range excludes max, so a cap of 3 yields 0, 1 or 2. An unmatched
        // priority leaves max at 0, and the result is 0.
        return Random.Range(0, max);
    }
}
