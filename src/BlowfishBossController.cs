using UnityEngine;

public class BlowfishBossController : TimeGameController, IBossController {

	public BlowfishBoss Blowfish;

    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data){
        _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseLevelDTO);
        _levelNumber = baseLevelDTO.LevelNumber;
        Dto = baseLevelDTO;
        Blowfish.ConfigBlowfishBoss(data);

        GameEvents.GameControllerWasInitialized();
    }
}
