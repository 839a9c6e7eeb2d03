/*
 * Runs a memory pair game with chests. Setup loads the prefabs and reads the tries, the points
 * objective and the time limit. The spawn step puts two copies of each prefab into chests. The
 * player opens two chests per turn: a matching key scores a point, and a mismatch lowers the try
 * counter. Running out of tries ends the game. A timer set in StartGame ends the game when the
 * level time runs out; it is cancelled if the game ends first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MemoTestController : ChoosePrizeController
{
    string _firstKey;
    
    private int _points;
    private int _pointsObjective;
    private int _mistakes;
    
    private ChestEnemy _firstChest = null;
    
    private MemoTestConfig _memoTestConfig;

    private float _levelTime;
    
    private List<MidelioPrefab> _bfprefabs = new List<MidelioPrefab>();
    
    protected override void SetupGame(BaseLevelDTO baseDTO)
    {
        if (baseDTO.Enemies != null && baseDTO.Enemies.Length > 0)
        {
            for (int i = 0; i < baseDTO.Enemies.Length; i++)
            {
                string[] s = baseDTO.Enemies[i].Split(':');
                
                EnemyConfig config = Midelio.Singleton<EnemyController>.Instance.GetEnemyConfig(s[0]);
                string assetBundle = config.AssetBundle;

                MidelioPrefab bfPrefab = new MidelioPrefab()
                {
                    BundleName = assetBundle,
                    PrefabName = config.Name
                };
                
                _bfprefabs.Add(bfPrefab);
            }
            
            Pool.MidelioPrefabs = _bfprefabs;

            Pool.Init(baseDTO);
            _objectiveController = gameObject.AddComponent<ObjectiveController>();
            _objectiveController.ParseObjective(baseDTO);
            
            Dto = baseDTO;

            _memoTestConfig = JsonUtility.FromJson<MemoTestConfig>(Dto.ExtraData);
            // Objective_Data must hold a Points field.
            _pointsObjective = (JsonUtility.FromJson<PointsObjective>(Dto.Objective_Data)).Points;
            
            GameEvents.GameControllerWasInitialized();
            GameEvents.StartCounter(_memoTestConfig.Tries);
        }

        TimeLevelDTO timeDto = JsonUtility.FromJson<TimeLevelDTO>(Dto.LevelGameMode_Data);
        _levelTime = timeDto.Time;
        
        EventDTO data = (EventDTO) Dto;
        SPlayfab.UpdateEvent(data.EventId, data.End);
    }

    protected override IEnumerator SpawnEverySeconds(float secs)
    {
        for (int i = 0; i < _bfprefabs.Count; i++)
        {
            // Two instances of each prefab make a matching pair; with 3 prefabs, 6 chests are
            // filled.
            for (int j = 0; j < 2; j++)
            {
                string name = _bfprefabs[i].PrefabName;
                GameObject _newEnemy = Pool.GetObjectForType(name, false);
                EnemyConfig config = Midelio.Singleton<EnemyController>.Instance.GetEnemyConfig(name);

                // The Enemy component is removed, so the pooled object is only chest content.
                UnityEngine.Object.Destroy(_newEnemy.GetComponent<Enemy>());

                // Each instance needs its own free position, so 2 × prefab count positions in all.
                SpawnPosition spawnPosition = GetSpawnPosition(config.Affinity);
            
                _newEnemy.transform.parent = spawnPosition.Mask;
                _newEnemy.transform.localPosition = new Vector3(0f,-7f,0f);
            
                spawnPosition.GetComponent<ChestEnemy>().SetupChest(_newEnemy, name, config);
            }
        }

        yield return null;
    }

    protected override void Subscribe()
    {
        base.Subscribe();
        GameEvents.OnGameEnded += GameDidEnd;
    }

    protected override void Unsuscribe()
    {
        base.Unsuscribe();
        GameEvents.OnGameEnded -= GameDidEnd;
    }

    public override void StartGame()
    {
        base.StartGame();
        
        Invoke("GameEndedEvent",_levelTime);
    }

    void GameDidEnd()
    {
        // Cancels the pending level-time timer, and any pending delayed EndGame, once the game
        // ends by any route.
        CancelInvoke();
    }
    
    void GameEndedEvent()
    {
        GameEvents.EndGame();
    }
    
    protected override void OpenChest(ChestEnemy chest)
    {
        // Ignores clicks while two chests are open, and ignores a second click on the first chest.
        if (_openChest < 2 && chest != _firstChest)
        {
            chest.OpenChest();
            
            if (_openChest == 0)
            {
                _firstChest = chest;
            }
            else
            {
                if (_firstChest.Key == chest.Key)
                {
                    GameEvents.PointsScored(0, 1);
                    _points++;
                }
                else
                {
                    GameEvents.Counter(-1);
                    _mistakes++;

                    if (_mistakes >= _memoTestConfig.Tries)
                    {
                        // Ends the game 2 seconds later once mistakes reach Tries; with Tries = 3,
                        // that is the third mismatch.
                        Invoke("EndGame", 2f);
                    }
                }
            }
            
            _openChest++;

            if (_openChest == 2)
            {
                // _openChest is reset only when the coroutine finishes, so clicks are ignored
                // during that second.
                StartCoroutine(CloseChests(_firstChest,chest));
            }
        }
    }

    IEnumerator CloseChests(ChestEnemy chest1, ChestEnemy chest2)
    {
        yield return new WaitForSeconds(1.0f);
        
        // Both chests are told whether the pair matched.
        chest1.CloseChest(chest1.Key == chest2.Key);
        chest2.CloseChest(chest1.Key == chest2.Key);
        
        _openChest = 0;
    }
}

[Serializable]
public class MemoTestConfig
{
    public int Tries;
}
