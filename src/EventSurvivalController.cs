/*
 * Survival variant for weekly events. Setup copies the spawn settings from the level, fills the
 * pool from its enemy types, parses the objective and reads a wave progression from the event's
 * extra JSON. Every WT seconds the spawn loop applies the next wave, replacing the enemy
 * probability table and setting the health and damage multipliers. After the last wave it
 * multiplies both by HMI and DMI each period.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class EventSurvivalController : SurvivalGameController
{
    private EventSurvivalProgression _progression;
    private int _currentWave;

    protected override void SetupGame(BaseLevelDTO baseDTO)
    {
        SpawnTime = baseDTO.SecondsBetweenSpawns;
        MaxWhacksAtSameTime = baseDTO.MaxWhacksAtSameTime;
        WhackStayMultiplier = baseDTO.WhackStayMultiplier;
        SecondsBetweenSpecials = baseDTO.SecondsBetweenSpecial;


        if (baseDTO.Enemies != null && baseDTO.Enemies.Length > 0)
        {
            List<MidelioPrefab> prefabs = new List<MidelioPrefab>();
            for (int i = 0; i < baseDTO.Enemies.Length; i++)
            {
                // Only the type name before the colon is used here; the spawn weights come from
                // the wave entries.
                string[] split = baseDTO.Enemies[i].Split(':');

                var config = Singleton<EnemyController>.Instance.GetEnemyConfig(split[0]);

                string bundle = config.AssetBundle;

                MidelioPrefab prefab = new MidelioPrefab { BundleName = bundle, PrefabName = config.Name };

                prefabs.Add(prefab);
            }
            Pool.MidelioPrefabs = prefabs;
        }

        Pool.Init(baseDTO);
        _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseDTO);
        _secondsUntilNextSpecial = SecondsBetweenSpecials;
        _levelNumber = baseDTO.LevelNumber;
        Dto = baseDTO;

        // The DTO must be an EventDTO, or this cast throws.
        var dto = (EventDTO)Dto;
        _progression = JsonUtility.FromJson<EventSurvivalProgression>(dto.ExtraData);

        GameEvents.GameControllerWasInitialized();

        SPlayfab.UpdateEvent(dto.EventId, dto.End);
    }

    protected override IEnumerator SpawnEverySeconds(float secs)
    {
        // Starting at WT makes the first pass apply wave 0 before any spawn.
        float currentWaveTime = _progression.WT;
        if (Dto.Enemies != null && Dto.Enemies.Length > 0)
        {
            while (!_gameHasEnded)
            {
                if (currentWaveTime >= _progression.WT)
                {
                    if(_currentWave < _progression.Waves.Length)
                    {                        
                        // Clears the previous wave's table so that only this wave's enemies can be
                        // chosen.
                        EnemyProbability.Reset();

                        for (int i = 0; i < _progression.Waves[_currentWave].Enemies.Length; i++)
                        {
                            string[] split = _progression.Waves[_currentWave].Enemies[i].Split(':');
                            // Entries read "name:weight", and the weight is parsed with the
                            // invariant culture so "0.5" reads the same in any locale. An entry
                            // without a colon makes split[1] throw.
                            var prob = new ProbabilityObject(split[0], float.Parse(split[1], CultureInfo.InvariantCulture));
                            EnemyProbability.AddObject(prob);
                        }

                        Dto.HPMultiplier = _progression.Waves[_currentWave].HM;
                        Dto.DMGMultiplier = _progression.Waves[_currentWave].DM;
                    }
                    else
                    {
                        Dto.HPMultiplier *= _progression.HMI;
                        Dto.DMGMultiplier *= _progression.DMI;
                    }

                    _currentWave++;

                    currentWaveTime = 0.0f;
                }

                // Max+1 because the int range excludes its upper bound.
                int amountToSpawn = Random.Range(MinWhacksAtSameTime, MaxWhacksAtSameTime + 1);

                SpawnEnemies(amountToSpawn);

                yield return new WaitForSeconds(secs);
                // Both counters grow by the requested interval, not by measured time.
                _secondsUntilNextSpecial += secs;
                currentWaveTime += secs;
            }
        }
    }
}
