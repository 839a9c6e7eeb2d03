/*
 * Sets up the level, then shows the start counter before play begins.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Midelio;

public class ObjectiveGameController : GameController {

    public void ConfigObjectiveGameController(BaseLevelDTO baseDTO)
    {
		SetupGame(baseDTO);
		StartCount();
    }

}
