/*
 * Works out the player's level, XP and progress fraction once its data sources have reported in,
 * then applies XP gains, rolling over into new levels. Each subscribed load event calls LoadData,
 * which counts calls and parses the tier table and the player's "lvl"/"xp" counters only on the
 * call that reaches PlayfabDepencies. XpWon needs that load to have happened first, and it writes
 * the new level and XP into the caller's counter list. LeveledUp reports a level-up that happened
 * since it was last asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class PFUserLevelController : Singleton<PFUserLevelController>
    {
        public static Action<int> OnLevelUp;
        /// <summary>
        /// Three events feed LoadData, so with the default of 2 the data is parsed when the second
        /// one fires and any third call is ignored.
        /// </summary>
        public int PlayfabDepencies = 2;

        [HideInInspector]
        public float CurrentXp;
        [HideInInspector]
        public int CurrentLevel;
        [HideInInspector]
        public float CurrentPercentage,
                     LastPercentage;
        [HideInInspector]
        public int PercentageAsInt;
      
        [HideInInspector]
        public LevelsData LevelTiers;
        
        /// <summary>
        /// Counts LoadData calls; only the call that makes it equal to PlayfabDepencies loads, and
        /// later calls pass the number and do nothing.
        /// </summary>
        int _dependeciesLoaded;

        void Start()
        {
            PFGameData.OnTitleDataLoaded += LoadData;
            PFPlayerData.OnPlayerDataLoaded += LoadData;
            GameEvents.OnNewPlayer += LoadData;
        }

        void OnDestroy()
        {
            PFGameData.OnTitleDataLoaded -= LoadData;
            PFPlayerData.OnPlayerDataLoaded -= LoadData;
            GameEvents.OnNewPlayer -= LoadData;
        }

        void LoadData()
        {
            _dependeciesLoaded++;

            if (_dependeciesLoaded == PlayfabDepencies)
            {
                string levelTiersJson = PFGameData.GetFromTitleData("level_tiers");
                CrashlyticsLogger.Log($"loading user level data: {levelTiersJson}");

                LevelTiers = JsonUtility.FromJson<LevelsData>(levelTiersJson);

                var playerData = PFPlayerData.GetFromPlayerData<Dictionary<string, string>>("counters");

                int playfabLvl = int.Parse(playerData["lvl"]);
                
                // A stored "ForceLevel" value other than -1 replaces the server level.
                int forcedLvl = UnityEngine.PlayerPrefs.GetInt("ForceLevel", -1);

                CurrentLevel = forcedLvl == -1 ? playfabLvl : forcedLvl;
                
                CurrentXp = int.Parse(playerData["xp"]);

                // Tier for level N sits at index N - 1, and the float XP gives a fractional
                // result, e.g. 50 XP against a tier of 200 gives 0.25, so PercentageAsInt is 25.
                CurrentPercentage = CurrentXp / LevelTiers.Levels[CurrentLevel - 1].Xp;
                LastPercentage = CurrentPercentage;
                PercentageAsInt = (int)(CurrentPercentage * 100f);
            }
        }

        public void XpWon(int xpWon, List<MCounter> counters)
        {
            CurrentXp += xpWon;
            
            // Example with tiers of 100 and 150 XP: at level 1 with 80 XP, winning 200 gives 280,
            // then 180 at level 2, then 30 at level 3. The loop stops once CurrentLevel equals the
            // number of tiers, so the last tier is never passed.
            while (CurrentLevel <= LevelTiers.Levels.Length - 1 && CurrentXp >= LevelTiers.Levels[CurrentLevel - 1].Xp)
            {
                CurrentXp -= LevelTiers.Levels[CurrentLevel - 1].Xp;
                CurrentLevel++;
                _leveledUp = true;
                
                if (OnLevelUp != null)
                    OnLevelUp.Invoke(CurrentLevel);
            }

            // At the last level XP is capped at that tier's requirement, which keeps the
            // percentage at or below 1.
            if (CurrentXp >= LevelTiers.Levels[CurrentLevel - 1].Xp)
                CurrentXp = LevelTiers.Levels[CurrentLevel - 1].Xp;

            CurrentPercentage = CurrentXp / LevelTiers.Levels[CurrentLevel - 1].Xp;
            PercentageAsInt = (int)(CurrentPercentage * 100f);
            
            var lvl = new MCounter{Type = "lvl", Amount = CurrentLevel.ToString()};
            counters.Add(lvl);
            var xp = new MCounter{Type = "xp", Amount = CurrentXp.ToString()};
            counters.Add(xp);
        }

        /// <summary>
        /// Returns true once per level-up batch, clearing the flag so the next call returns false.
        /// </summary>
        public bool LeveledUp()
        {
            bool leveledUp = _leveledUp;
            _leveledUp = false;
            return leveledUp;
        }

        private bool _leveledUp;
    }
}

[Serializable]
public class LevelData
{
    public int Xp, PlayerLife, ChestRewardId;
}

[Serializable]
public class LevelsData
{
    public LevelData[] Levels;
}
