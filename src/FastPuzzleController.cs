/*
 * Runs a hit-count event on top of survival mode. Setup reads spawn weights and enemy prefabs,
 * then reads a hit target and a leaderboard id from the event data. Each enemy hit adds 1 and each
 * finger-cleaned camera mask adds 5 to a shared tally, and the on-screen counter drops by the same
 * amount. Reaching the target ends the game once. Scored points add up to an event score, which is
 * sent to the leaderboard when the result is determined.
 */
using System;
using UnityEngine;
using Midelio;
using System.Collections.Generic;
using System.Globalization;

public class FastPuzzleController : SurvivalGameController
{
    /// <summary>
    /// Number of "Link" enemies now on the board; SpawnEnemies refuses a new Link while this is 1.
    /// </summary>
    private int _links;
    /// <summary>
    /// Guards EndGame so that passing the hit target more than once ends the game only once.
    /// </summary>
    private bool _ended;
    private FastPuzzleConfig _config;
    private int _currentHit;
    private int _eventScore;
    private string _leaderboardId;
    
    protected override void Subscribe()
    {
        base.Subscribe();
        GameEvents.OnEnemyHit += AddHit;
        GameEvents.OnCameraMaskCleanWithFinger += AddMaskHit;
        GameEvents.OnPointsScored += PointsScored;
    }

    protected override void Unsuscribe()
    {
        base.Unsuscribe();
        GameEvents.OnEnemyHit -= AddHit;
        GameEvents.OnCameraMaskCleanWithFinger -= AddMaskHit;
        GameEvents.OnPointsScored -= PointsScored;
    }

    private void AddHit()
    {
        _currentHit++;
        GameEvents.Counter(-1);

        if (_currentHit >= _config.Hits && !_ended)
        {
            EndGame();
        }
    }
    
    private void AddMaskHit()
    {
        _currentHit += 5;
        GameEvents.Counter(-5);
        
        // Uses >= because a mask clean can overshoot. With Hits = 12 and 10 hits so far, one mask
        // clean makes 15 and ends the game.
        if (_currentHit >= _config.Hits && !_ended)
        {
            EndGame();
        }
    }
    
    protected override void EndGame()
    {
        // Set first, so hits that arrive during shutdown fail the _ended check in AddHit and
        // AddMaskHit.
        _ended = true;
        EnemyEvents.DisableHammer();
        base.EndGame();
    }

    protected override void DetermineResult()
    {
        SPlayfab.UpdateLeaderboard(_leaderboardId,_eventScore);
        base.DetermineResult();
    }

    protected virtual void PointsScored(int player, int points)
    {
        _eventScore += points;
    }
    
    protected override void SetupGame(BaseLevelDTO baseDTO)
    {
        SpawnTime = baseDTO.SecondsBetweenSpawns;
        MaxWhacksAtSameTime = baseDTO.MaxWhacksAtSameTime;
        WhackStayMultiplier = baseDTO.WhackStayMultiplier;
        SecondsBetweenSpecials = baseDTO.SecondsBetweenSpecial;

        if (baseDTO.Enemies != null && baseDTO.Enemies.Length > 0)
        {
            List<MidelioPrefab> bfprefabs = new List<MidelioPrefab>();
            
            for (int i = 0; i < baseDTO.Enemies.Length; i++)
            {
                // Each entry is "name:weight". The weight is parsed with the invariant culture, so
                // "Link:0.25" reads as 0.25 on any device locale.
                string[] s = baseDTO.Enemies[i].Split(':');
                MidelioPrefab bfPrefab;
                Midelio.ProbabilityObject pO = new ProbabilityObject(s[0], float.Parse(s[1], CultureInfo.InvariantCulture));
                EnemyProbability.AddObject(pO);

                EnemyConfig config = Midelio.Singleton<EnemyController>.Instance.GetEnemyConfig(s[0]);
                string assetBundle = config.AssetBundle;

                bfPrefab = new MidelioPrefab()
                {
                    BundleName = assetBundle,
                    PrefabName = config.Name
                };
                
                bfprefabs.Add(bfPrefab);
            }
            
            Pool.MidelioPrefabs = bfprefabs;
        }
        Pool.Init(baseDTO);


                _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseDTO);
        
        _secondsUntilNextSpecial = SecondsBetweenSpecials;

        
        //go to extra data
        Dto = baseDTO;
        // The cast requires the level data to be an EventDTO, whose ExtraData holds the
        // FastPuzzleConfig JSON.
        EventDTO data = (EventDTO) Dto;

        _leaderboardId = data.Leaderboard;
        
        _config = JsonUtility.FromJson<FastPuzzleConfig>(data.ExtraData);
        _currentHit = 0;
        GameEvents.GameControllerWasInitialized();
        SPlayfab.UpdateEvent(data.EventId, data.End);

        GameEvents.StartCounter(_config.Hits);
    }
    
    protected override void SpawnEnemies(int amountToSpawn)
    {
        for (int j = 0; j < amountToSpawn; j++)
        {
            Midelio.ProbabilityObject chosen = EnemyProbability.Choose();

            // Affinity is looked up first because the position controller picks a spawn position
            // by affinity.
            Enum_Affinity affinity = GetAffinity(chosen.ObjectName);
            SpawnPosition spawnPosition = GetSpawnPosition(affinity); 

            if (spawnPosition != null)
            {
                GameObject _newEnemy = null;
                if (chosen != null)
                {
                    _newEnemy = Pool.GetObjectForType(chosen.ObjectName, false);
                }

                if (_newEnemy != null)
                {
                    if (chosen.ObjectName == "Link")
                    {
                        // A Link goes back to the pool, and its position is freed, when no free
                        // positions remain or a Link is already out.
                        if (GetAvailablePositions().Count == 0 || _links == 1)
                        {
                            Pool.PoolObject(_newEnemy, true);
                            PositionNowFree(spawnPosition);
                            continue;
                        }
                    }

                    if (chosen.ObjectName == "Link")
                    {
                        _links++;
                    }

                    Enemy enemy = _newEnemy.GetComponent<Enemy>();
              
                    _newEnemy.transform.parent = spawnPosition.Mask;
                    _newEnemy.transform.localPosition = new Vector3(0f,-6f,0f);

                
                    enemy.Config.DamageMultiplier = Dto.DMGMultiplier;
                    enemy.Config.HealthMultiplier = Dto.HPMultiplier;
                    StartWhackCycle(enemy, spawnPosition,false);
                }
                else
                {
                    Debug.Log("There are no objects in the pool! If you are adding objects to PooledObjects array manually, make sure to call Pool.Init() after doing it");
                    // Frees the reserved position when the pool is empty, so the position can be
                    // chosen again.
                    PositionNowFree(spawnPosition);
                }
            }
        }
    }

    public override void EnemySurvived(Enemy en)
    {
        // Matches on NameInPlayfab, while spawning matches the pool name; both must be "Link" for
        // the counter to go back down.
        if (en.NameInPlayfab == "Link")
        {
            _links--;
        }
        
        base.EnemySurvived(en);
    }
    public override void EnemyKilled(Enemy en, bool killedByPlayer)
    {
        if (en.NameInPlayfab == "Link")
        {
            _links--;
        }
        
        base.EnemyKilled(en, killedByPlayer);
    }
    
    private SpawnPosition GetSpawnPosition(Enum_Affinity affinity)
    {
        {
            // The cast requires the spawn position controller to be a RiverPositionController.
            return ((RiverPositionController) _spawnPositionCtrlr).GetSpawnPosition(affinity);
        }
    }

    private Enum_Affinity GetAffinity(string name)
    {
        return Midelio.Singleton<EnemyController>.Instance.GetEnemyConfig(name).Affinity;
    }
}

[Serializable]
public class FastPuzzleConfig
{
    /// <summary>
    /// Hits needed to end the game; this is also the starting counter value.
    /// </summary>
    public int Hits;
}
