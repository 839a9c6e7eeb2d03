using UnityEngine;

public static class AfinnityController
{
    public static float Multiplier = 2.0f;

    public static float ApplyAfinnity(Enum_Affinity attackerAff, Enum_Affinity defenderAff, float damage)
    {
        //If one of them doesn't have affinity or they are the same return normal damage
        if (attackerAff == Enum_Affinity.NONE || defenderAff == Enum_Affinity.NONE || attackerAff == defenderAff)
        {
            return damage;
        }
        
        //If the player is strong, double damage
        if (attackerAff == Enum_Affinity.FIRE && defenderAff == Enum_Affinity.GRASS)
        {
            return damage * Multiplier;
        }
        
        else if (attackerAff == Enum_Affinity.GRASS && defenderAff == Enum_Affinity.WATER)
        {
            return damage * Multiplier;
        }

        else if (attackerAff == Enum_Affinity.WATER && defenderAff == Enum_Affinity.FIRE)
        {
            return damage * Multiplier;
        }
        else
        {
            //else, player take half of damage
            return damage / Multiplier;
        }
    }
}
