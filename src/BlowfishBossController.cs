/*
 * Sets up a timed boss level. It stores the objective, level number and DTO, configures the boss
 * from the raw data string, takes the level time from that string's Time field, raises the
 * initialized event and starts the game at once.
 */
using UnityEngine;

public class BlowfishBossController : TimeGameController, IBossController {

	public BlowfishBoss Blowfish;

    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data){
        _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseLevelDTO);
        _levelNumber = baseLevelDTO.LevelNumber;
        Dto = baseLevelDTO;
        Blowfish.ConfigBlowfishBoss(data);
        LevelTime = JsonUtility.FromJson<BossLevelDTO>(data).Time;
        MinWhacksAtSameTime = 0;
        MaxWhacksAtSameTime = 0;

        GameEvents.GameControllerWasInitialized();
        StartGame();
    }
}
