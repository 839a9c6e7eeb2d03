/*
 * Survival variant for a ninja event. Setup reads a wave progression from the event's extra JSON,
 * keeps the leaderboard id and runs the base survival setup. Every WT seconds the spawn loop
 * applies the next configured wave: spawn interval, stay multiplier, damage multiplier and max
 * enemies. After the last wave it keeps compounding the stay and damage multipliers. Each points
 * event adds to a running score, which is posted to the leaderboard when the result is determined.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventNinjaController : SurvivalGameController
{
    private EventNinjaProgression _progression;
    private int _currentWave;
    private string _leaderboardId;

    private int _eventScore;

    protected override void SetupGame(BaseLevelDTO baseDTO)
    {
        var dto = (EventDTO)baseDTO;
        _leaderboardId = dto.Leaderboard;

        _progression = JsonUtility.FromJson<EventNinjaProgression>(dto.ExtraData);

        _eventScore = 0;        

        base.SetupGame(baseDTO);

        SPlayfab.UpdateEvent(dto.EventId, dto.End);
    }

    protected override IEnumerator SpawnEverySeconds(float secs)
    {
        // Starting at WT forces the first loop pass to apply wave 0 before anything spawns.
        float currentWaveTime = _progression.WT;
        // The progression's ninja health is written into the Ninja config before spawning starts.
        Singleton<EnemyController>.Instance.GetEnemyConfig("Ninja").Health = _progression.NH;

        if (Dto.Enemies != null && Dto.Enemies.Length > 0)
        {
            while (!_gameHasEnded)
            {
                if (currentWaveTime >= _progression.WT)
                {
                    if (_currentWave < _progression.Waves.Length)
                    {
                        secs = _progression.Waves[_currentWave].SBS;
                        WhackStayMultiplier = _progression.Waves[_currentWave].WSM;
                        Dto.DMGMultiplier = _progression.Waves[_currentWave].DM;
                        MaxWhacksAtSameTime = _progression.Waves[_currentWave].MEA;
                    }
                    else
                    {
                        // Beyond the defined waves, each period multiplies the current values. For
                        // example, WSMI 1.1 turns 1.0 into 1.1, then 1.21.
                        WhackStayMultiplier *= _progression.WSMI;
                        Dto.DMGMultiplier *= _progression.DMI;
                    }

                    _currentWave++;

                    currentWaveTime = 0.0f;
                }

                // The int range excludes its upper bound, so +1 lets MaxWhacksAtSameTime itself be
                // drawn.
                int amountToSpawn = Random.Range(MinWhacksAtSameTime, MaxWhacksAtSameTime + 1);

                SpawnEnemies(amountToSpawn);

                yield return new WaitForSeconds(secs);
                // Wave time grows by the interval slept, not by real time. For example, WT 10 with
                // secs 3 reaches 12 after four spawns and switches wave before the fifth.
                _secondsUntilNextSpecial += secs;
                currentWaveTime += secs;
            }
        }
    }

    protected override void SpawnEnemies(int amountToSpawn)
    {
        for (int i = 0; i < amountToSpawn; i++)
        {
            var prob = EnemyProbability.Choose();

            SpawnPosition spawn = GetSpawnPosition(Singleton<EnemyController>.Instance.GetEnemyConfig(prob.ObjectName).Affinity);

            if (spawn != null)
            {
                GameObject enemyToWhack = null;

                if (prob != null)
                {
                    enemyToWhack = Pool.GetObjectForType(prob.ObjectName);
                }

                if (enemyToWhack != null)
                {
                    var dude = enemyToWhack.GetComponent<Enemy>();
                    enemyToWhack.transform.parent = spawn.Mask;
                    // The enemy is parented under the spawn mask and placed six units below its
                    // origin before the whack cycle starts.
                    enemyToWhack.transform.localPosition = new Vector3(0.0f, -6f, 0.0f);
                    // The current wave multipliers are copied onto this enemy's config at spawn
                    // time.
                    dude.Config.DamageMultiplier = Dto.DMGMultiplier;
                    dude.Config.HealthMultiplier = Dto.HPMultiplier;

                    StartWhackCycle(dude, spawn);
                }
                else
                {
                    Debug.Log("There are no objects in the pool! If you are adding objects to PooledObjects array manually, make sure to call Pool.Init() after doing it");
                    // With no pooled object available, the reserved position is released so it can
                    // be used again.
                    PositionNowFree(spawn);
                }
            }
        }
    }

    protected override void Subscribe()
    {
        base.Subscribe();
        GameEvents.OnPointsScored += PointsScored; 
    }

    protected override void Unsuscribe()
    {
        base.Unsuscribe();
        GameEvents.OnPointsScored -= PointsScored;
    }

    protected virtual void PointsScored(int player, int points)
    {
        _eventScore += points;
    }

    protected override void DetermineResult()
    {
        // The accumulated event score is posted before the base result handling runs.
        SPlayfab.UpdateLeaderboard(_leaderboardId, _eventScore);
        base.DetermineResult();
    }
}
