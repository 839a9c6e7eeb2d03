/*
 * Keeps daily mission progress in step with game events. Progress updates go to SPlayfab for the
 * matching mission. When a game ends, progress is saved if the player won and reset for any other
 * result, including leaving from the pause menu.
 */
using System.Linq;
using UnityEngine;
using Midelio;
using PlayFab.ClientModels;

public class DailyMissionPersistent : MonoBehaviour
{
    private DailyMissions _dailyList;

    private void OnEnable()
    {
        GameEvents.OnLoadDailyMissions += LoadMissions;
        DailyEvents.OnDailyUpdated += DailyMissionUpdated;
        GameEvents.OnGameEndedWithResult += SaveToPlayfab;
        GameEvents.OnGameEndedFromPause += GameEndedFromPause;
    }

    private void OnDisable()
    {
        GameEvents.OnLoadDailyMissions -= LoadMissions;
        DailyEvents.OnDailyUpdated -= DailyMissionUpdated;
        GameEvents.OnGameEndedWithResult -= SaveToPlayfab;
        GameEvents.OnGameEndedFromPause -= GameEndedFromPause;
    }

    private void LoadMissions()
    {
        DailyMissions dailyMissions = new DailyMissions();

        dailyMissions.Missions = SPlayfab.GetDailyMissions();

        _dailyList = dailyMissions;
    }

    private void DailyMissionUpdated(string id, int amount, bool onlyLocal)
    {
        // The mission is looked up by Id in the list SPlayfab currently returns, and the first
        // match is used if ids repeat.
        DailyMission_Model dm = SPlayfab.GetDailyMissions().Where(mission => mission.Id == id).FirstOrDefault();

        if(!dm.IsComplete)
        {
            SPlayfab.SetAmount(dm.Id, amount, onlyLocal);
            // Once the amount reaches or passes Total, the mission is marked complete and Amount
            // is clamped, so 12 of 10 becomes 10 of 10. A complete mission ignores later updates.
            if(dm.Amount >= dm.Total)
            {
                dm.IsComplete = true;
                dm.Amount = dm.Total;
            }
        }
    }

    private void GameEndedFromPause()
    {
        // Quitting from pause counts as not winning, so progress is reset.
        SaveToPlayfab(false);
    }

    private void SaveToPlayfab(bool playerWon)
    {
        if(playerWon)
        {
            DailyEvents.SaveMissionsProgress();
        }
        else
        {
            DailyEvents.ResetMissionsProgress();
        }
    }
}
