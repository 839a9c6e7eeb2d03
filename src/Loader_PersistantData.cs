/*
 * Hands raw title data strings to the world, enemy, skill and event controllers, then finishes.
 */
using Midelio;
using System.Collections.Generic;

public class Loader_PersistantData : ILoadable
{
    public override void StartLoading()
    {
        Dictionary<string, string> titleData = PFGameData.GetTitleData();

        // The dictionary indexer throws if any of these six keys is missing, and FinishedLoading
        // is then never reached.
        Singleton<CWorlds>.Instance.ConfigCWorlds(titleData["worlds_info"].ToString());

        Singleton<EnemyController>.Instance.ConfigEnemyController(titleData["enemies_info"].ToString());

        Singleton<SkillsController>.Instance.ConfigSkillsController(titleData["skills_info"].ToString());

        Singleton<EventsController>.Instance.ConfigDailyEvents(titleData["daily_events"].ToString());
        Singleton<EventsController>.Instance.ConfigWeeklyEvents(titleData["weekly_events"].ToString());
        Singleton<EventsController>.Instance.ConfigSpecialEvents(titleData["special_events"].ToString());

        FinishedLoading();
    }
}
