/*
 * Serializable pairing of a level's XP requirement with its icon.
 */
using System;
using UnityEngine;

namespace Midelio
{
    [Serializable]
    public class UserLevelTier
    {
        public float LevelXp;
        public Sprite LevelIcon;
    }
}
