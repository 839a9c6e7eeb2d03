/*
 * One offer condition, chosen by Id, checked against server time or a named player counter from
 * PFPlayerData.GetCounter. Fields are reused per kind: String is a date or counter name, Int a
 * number of seconds or a threshold, and Comp the comparison applied. IsEqual compares every field,
 * including Int2 and Int3.
 */
using System;
using UnityEngine;
[Serializable]
public class MPrereq
{
    public string Id;
    public string String;
    public int Int;
    public int Int2;
    public int Int3;
    public bool Bool;
    public string Comp; //g,ge,eq,le,l

    public MPrereq()
    {

    }
    /// <summary>
    /// Id matching is case-sensitive. An unknown or null Id logs "default" and fails the
    /// prerequisite.
    /// </summary>
    public bool MeetsPrereq()
    {
        switch (Id)
        {
            case "start":
                return CheckStartDate();
            
            case "end":
                return CheckEndDate();
            
            case "timer":
                return CheckTimer();
            
            case "counter":
                return CheckCounter();
            
            case "enabled":
                return CheckEnabled();
        }
        
        Debug.Log("default");
        return false;
    }
    
    private bool CheckStartDate()
    {
        // DateTime.Parse uses the current culture and throws if String can't be parsed; DateTime
        // comparison ignores Kind.
        return SPlayfab.GetServerUtcTime() >= DateTime.Parse(String);
    }

    private bool CheckEndDate()
    {
        return SPlayfab.GetServerUtcTime() < DateTime.Parse(String);
    }

    private bool CheckEnabled()
    {
        return Bool;
    }
    
    /// <summary>
    /// A null String or Comp counts as equal to an empty one; the ints and Bool must match exactly.
    /// </summary>
    public bool IsEqual(MPrereq other)
    {
        return Id == other.Id && ((string.IsNullOrEmpty(String) && string.IsNullOrEmpty(other.String) || (String == other.String)) &&
                                  (Int == other.Int && Int2 == other.Int2 && Int3 == other.Int3 && Bool == other.Bool && 
                                   (string.IsNullOrEmpty(Comp) && string.IsNullOrEmpty(other.Comp) || Comp == other.Comp)));
    }
    
    /// <summary>
    /// The counter holds a timestamp, and reference is that timestamp plus Int seconds, compared as
    /// reference Comp serverTime. With Int 3600 and Comp "l", this passes once an hour has gone by.
    /// A missing counter passes, while an unparseable value or unknown Comp fails.
    /// </summary>
    private bool CheckTimer()
    {
        int seconds = Int;
        string counterName = String;
        
        TimeSpan timeToAdd = new TimeSpan(0, 0, seconds);
        string value = PFPlayerData.GetCounter(counterName);
        if (!string.IsNullOrEmpty(value))
        {
            DateTime parsedValue = DateTime.MinValue;
            DateTime.TryParse(value, out parsedValue);
            if (parsedValue != DateTime.MinValue)
            {
                DateTime reference = parsedValue.Add(timeToAdd);
                if (Comp == "g")
                    return reference > SPlayfab.GetServerUtcTime();
                if (Comp == "ge")
                    return reference >= SPlayfab.GetServerUtcTime();
                if (Comp == "eq")
                    return reference == SPlayfab.GetServerUtcTime();
                if (Comp == "l")
                    return reference < SPlayfab.GetServerUtcTime();
                if (Comp == "le")
                    return reference <= SPlayfab.GetServerUtcTime();
            }
        }
        else
            return true;
        
        return false;
    }

    /// <summary>
    /// Evaluates counter Comp Int; with Comp "ge", Int 3 and counter "5", !(5 &lt; 3) gives true. A
    /// missing or non-numeric counter, a stored -1, or an unknown Comp all pass.
    /// </summary>
    private bool CheckCounter()
    {
        string key = String;
        int intValue = Int;
        string value = PFPlayerData.GetCounter(key);
        if (!string.IsNullOrEmpty(value))
        {
           int counterNumericValue = -1;
            if (!int.TryParse(value,out counterNumericValue)) counterNumericValue = -1;
            if (counterNumericValue != -1)
            {
                if (Comp == "g")
                    return !(counterNumericValue <= intValue);
                if (Comp == "ge")
                    return !(counterNumericValue < intValue);
                if (Comp == "eq")
                    return !(counterNumericValue != intValue);
                if (Comp == "l")
                    return !(counterNumericValue >= intValue);
                if (Comp == "le")
                    return !(counterNumericValue > intValue);
            }
        }

        return true;
    }
}
