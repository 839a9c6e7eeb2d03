/*
 * Stores the objective, level number and DTO, configures the PeteWithSteroids component on the
 * same GameObject from the data, then raises the initialized event. Unlike the blowfish
 * controller, it does not call StartGame.
 */
using UnityEngine;

public class PeteWithSteroidsController : SurvivalGameController, IBossController {
	
    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        _objectiveController = gameObject.AddComponent<ObjectiveController>();
        _objectiveController.ParseObjective(baseLevelDTO);
        _levelNumber = baseLevelDTO.LevelNumber;
        Dto = baseLevelDTO;
        this.GetComponent<PeteWithSteroids>().ConfigPete(data, baseLevelDTO);

        GameEvents.GameControllerWasInitialized();
    }
}
