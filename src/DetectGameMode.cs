/*
 * When a level finishes loading, builds its scene and the game logic for its mode. It first sends
 * a play event and configures the UI, then loads the scenario prefab named by SceneName from the
 * "Scenarios" bundle and instantiates it. For VS_AI games it also spawns the AI prefab and
 * configures its hammer. Exactly one branch of the LevelGameMode chain then adds and configures a
 * controller component on this object. BOSS is the exception: it instantiates an enemy prefab that
 * carries its own controller and enables the enemy status display. If the scenario prefab is
 * missing, only an error is logged.
 */
using Midelio;
using UnityEngine;
using UnityEngine.Networking;

public class DetectGameMode : MonoBehaviour
{
    
    public EnemyStatus_Controller EnemyController;
    private void OnEnable()
    {
        BFHelpers.OnLevelFinishedLoadingWithConfigEvent += OnLevelLoaded;
    }

    private void OnDisable()
    {
        BFHelpers.OnLevelFinishedLoadingWithConfigEvent -= OnLevelLoaded;
    }

    private void OnLevelLoaded(ISceneDTO obj)
    {
        
        // A direct cast, so an ISceneDTO that is not a BaseLevelDTO throws InvalidCastException.
        var dto = (BaseLevelDTO)obj;
        
        // The play event and UI setup run before the prefab check, so they happen even when the
        // scenario is missing.
        SPlayfab.SendPlayEvent(dto);

        GameEvents.ConfigureGameUI(dto);
        
        var levelPrefab = SAssetBundles.LoadPrefab("Scenarios", dto.SceneName);

        if (levelPrefab != null)
        {
            Instantiate(levelPrefab);


            // Type is a string, compared against the enum name.
            if (dto.Type == GameType.VS_AI.ToString()) {
                var aiPrefab = SAssetBundles.LoadPrefab("ai", "AI");
                if (aiPrefab != null)
                {
                    var enemy = Instantiate(aiPrefab);
                    
                    // The AI is configured only if its prefab has a Player_AI component.
                    var controller = enemy.GetComponent<Player_AI>();
                    if (controller != null)
                    {
                        controller.Hammer.ConfigAI(dto);
                    }
                }
            }
            
            
            // A mode that matches no branch gets no controller.
            if (dto.LevelGameMode == GameMode.TIME)
            {
                // TIME and TIME_SURVIVAL read their settings as JSON from LevelGameMode_Data.
                var timeLevelData = JsonUtility.FromJson<TimeLevelDTO>(dto.LevelGameMode_Data);
                var timeGameController = gameObject.AddComponent<TimeGameController>();
                timeGameController.ConfigTimeGameController(dto, timeLevelData);
                // Only the TIME and OBJECTIVE/CLASSIC branches update the event record when the
                // level is an EventDTO.
                if (dto is EventDTO eventDto) SPlayfab.UpdateEvent(eventDto.EventId, eventDto.End);
            } else if (dto.LevelGameMode == GameMode.OBJECTIVE || dto.LevelGameMode == GameMode.CLASSIC)
            {
                var controller = gameObject.AddComponent<ObjectiveGameController>();
                controller.ConfigObjectiveGameController(dto);
                if (dto is EventDTO eventDto) SPlayfab.UpdateEvent(eventDto.EventId, eventDto.End);
            }
            else if (dto.LevelGameMode == GameMode.BOSS)
            {
                // BOSS reads ExtraData instead, which names the asset bundle and prefab of the
                // boss.
                var bossLevelDto = JsonUtility.FromJson<BossLevelDTO>(dto.ExtraData);
                var enemyPrefab = SAssetBundles.LoadEnemy(bossLevelDto.AssetBundle, bossLevelDto.Prefab);
                if (enemyPrefab != null)
                {
                    var enemy = Instantiate(enemyPrefab);
                    var controller = enemy.GetComponent<GameController>();
                    if (controller != null)
                    {
                        ((IBossController)controller).ConfigBossController(dto, dto.ExtraData);
                    }
                }
                // This runs whether or not the boss prefab or its controller was found.
                this.EnemyController.EnableEnemyStatus();
                
            }
            else if (dto.LevelGameMode == GameMode.SURVIVAL) {
                var controller = gameObject.AddComponent<SurvivalGameController>();
                controller.ConfigSurvivalGameController(dto);
            }
            else if (dto.LevelGameMode == GameMode.TIME_SURVIVAL) {
                
                var timeLevelData = JsonUtility.FromJson<TimeLevelDTO>(dto.LevelGameMode_Data);
                var timeGameController = gameObject.AddComponent<TimeSurvivalGameController>();
                timeGameController.ConfigTimeSurvivalGameController(dto, timeLevelData);
            }
            else if (dto.LevelGameMode == GameMode.WEEK_SURVIVAL) {
                var controller = gameObject.AddComponent<EventSurvivalController>();
                controller.ConfigSurvivalGameController(dto);
            }
            else if (dto.LevelGameMode == GameMode.NINJA_SURVIVAL) {
                // WEEK_SURVIVAL, NINJA_SURVIVAL and FAST_PUZZLE all use the survival configure
                // call, while MEMOTEST and CHOOSE_PRIZE use the objective one.
                var controller = gameObject.AddComponent<EventNinjaController>();
                controller.ConfigSurvivalGameController(dto);
            }
            else if (dto.LevelGameMode == GameMode.MEMOTEST) {
                var controller = gameObject.AddComponent<MemoTestController>();
                controller.ConfigObjectiveGameController(dto);
            }
            else if (dto.LevelGameMode == GameMode.CHOOSE_PRIZE) {
                var controller = gameObject.AddComponent<ChoosePrizeController>();
                controller.ConfigObjectiveGameController(dto);
            }
            else if (dto.LevelGameMode == GameMode.FAST_PUZZLE) {
                var controller = gameObject.AddComponent<FastPuzzleController>();
                controller.ConfigSurvivalGameController(dto);
            }
        }
        else
        {
            Debug.LogError("Couldn't found scenario : " + dto.SceneName);
        }
    }
}
