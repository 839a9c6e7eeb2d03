/*
 * Static hub that passes a completed level's star count to any OnLevelCompleted subscribers.
 * Raising it with no subscribers does nothing.
 */
using System;
using UnityEngine;

namespace Midelio
{
    public static class BFEVentsPointsSystem
    {
        public static Action<int> OnLevelCompleted;

        public static void LevelCompleted(int stars)
        {
            if (OnLevelCompleted != null) OnLevelCompleted(stars);
        }
    }
}
