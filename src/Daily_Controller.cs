/*
 * Builds the daily missions panel. Start loads the mission prefab and reads the missions from
 * SPlayfab. A coroutine then creates one entry per mission under EventTable and passes the model
 * to that entry's Daily_UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Midelio;
using PlayFab.ClientModels;

public class Daily_Controller : MonoBehaviour
{
    public Transform EventTable;

    private DailyMissions _dailyList;

    private GameObject _dailyPrefab;

    void Start()
    {
        _dailyList = new DailyMissions();
        _dailyPrefab = SAssetBundles.LoadUIElement("UI/Events", "DailyMission");

        FetchEventInformation();
    }

    private void FetchEventInformation()
    {
        DailyMissions missions = new DailyMissions();

        missions.Missions = SPlayfab.GetDailyMissions();

        // Serializing to JSON and parsing back through JsonUtility gives the UI new model objects
        // rather than the ones SPlayfab returned.
        StartCoroutine(EventInformationResult(JsonUtility.ToJson(missions)));
    }

    private IEnumerator EventInformationResult(string eventResultJson)
    {
        _dailyList = JsonUtility.FromJson<DailyMissions>(eventResultJson);

        foreach (DailyMission_Model mission in _dailyList.Missions)
        {
            GameObject newMission = Instantiate(_dailyPrefab, EventTable);

            // The name prefix follows the mission state: Z_ for collected, X_ for complete but not
            // collected, and Y_ otherwise.
            if(mission.IsCollected)
            {
                newMission.name = "Z_" + newMission.name;
            }
            else if (mission.IsComplete)
            {
                // One "daily" notification is raised for each mission whose reward is waiting.
                NotificationEvents.NewNotification("daily");

                newMission.name = "X_" + newMission.name;
            }
            else
            {
                newMission.name = "Y_" + newMission.name;
            }

            Daily_UI Daily = newMission.GetComponent<Daily_UI>();
            Daily.Config_DailyUI(mission);
        }

        // All entries are created before this single yield.
        yield return new WaitForEndOfFrame();
    }
}
