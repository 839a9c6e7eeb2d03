/*
 * Forwards gameplay, UI, shop and tutorial events to GameAnalytics as design, resource,
 * progression and business events. The component attaches its private handlers to static and
 * singleton events in OnEnable and detaches the same set in OnDisable. Each handler builds a
 * colon-separated event id from a KAnalytics prefix, fixed words and names. Reward handlers funnel
 * through RewardEvents, which turns a reward result into source entries. GameStarted stores the
 * level in _levelDto so that GameEnded or GameEndedFromPause can report the matching progression
 * end and then clear it.
 */
using System;
using UnityEngine;
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using DG.Tweening;
using Fabric.Crashlytics;

/// <summary>
/// Prefixes for the first segment of design event ids. The fields are static and writable, so
/// assigning one changes the ids of every later event built from it.
/// </summary>
public static class KAnalytics
{
    public static string navAction = "nav_action";
    public static string chest = "chest";
    public static string hammers = "hammers";
    public static string map = "map";
    public static string other = "other";
    public static string health = "health";
    public static string user = "user";
    public static string tutorial = "tutorial";
}

public class CAnalytics : MonoBehaviour {

    /// <summary>
    /// Level passed to GameStarted, kept until the game ends so the end event can repeat its world,
    /// difficulty and mode; null while no game is tracked.
    /// </summary>
    BaseLevelDTO _levelDto;

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable. A handler added here without its
    /// removal would stay attached to the event source after this object is disabled or destroyed.
    /// </summary>
    private void OnEnable()
    {
        // Chests
        VChestsUI.OnPanelOpen += ChestPanelOpen;
        GameEvents.OnChestFound += ChestFound;
        GameEvents.OnChestStartingOpen += ChestStartOpening;
        GameEvents.OnChestOpen += OnChestOpen;
        GameEvents.OnChestSpeededUp += ChestSpeededUp;
        GameEvents.OnChestOpenReward += ChestOpenReward;
        GameEvents.OnChestDiscarded += ChestDiscarded;

		// Hammers
        VCHammerWorlds.OnPanelOpen += HammersPanelOpen;
        GameEvents.OnSelectedHammer += SelectedHammer;
        GameEvents.OnHammerAdded += HammerAdded;

        // Map
        GameEvents.OnCellBought += CellBought;
        GameEvents.OnBaseAvailable += BaseAvailable;
        GameEvents.OnBoughtBase += BaseBought;
        GameEvents.OnAttackAppear += AttackAppear;
        GameEvents.OnBaseOpen += BaseOpen;
        GameEvents.OnBaseRewardCollected += BaseRewardCollected;
        VMapRewardFound.OnMapRewardFound += MapRewardFound;
        CMap.OnNoRandomAttacks += NoRandomAttacks;

        // User
        GameEvents.OnNameChanged += NameChanged;
        LanguageDropdown.OnSelectLanguage += LanguageChanged;
        CStoryAnimation.OnStartStory += StartStory;

        // Health
        GameEvents.OnLevelLoaded += GameLoaded;
        GameEvents.OnMapLoaded += MapLoaded;
        GameEvents.OnAvgFps += AvgFps;

        // Game
        GameEvents.OnGameStarted += GameStarted;
        GameEvents.OnGameEndedWithResult += GameEnded;
        GameEvents.OnGameEndedFromPause += GameEndedFromPause;

        // User
        PFUserLevelController.OnLevelUp += LevelUp;

        // Tutorial
        BFEventsTutorial.OnStageStarted += StartTutorialStage;
        BFEventsTutorial.OnStageEnded += EndedTutorialStage;

        // Shop
        Singleton<CShop>.Instance.OnBoughtIAP_Google += BoughtIAP_Google;
        Singleton<CShop>.Instance.OnBoughtIAP_IOS += BoughtIAP_IOS;
        Singleton<CShop>.Instance.OnBoughtIAP += BoughtIAP;

        VShop.OnPanelOpen += ShopOpen;
        VShop.OnPanelClose += ShopClose;

        GameEvents.OnChestBought += ChestBought;

        GameEvents.OnLevelUpReward += LevelUpReward;
        GameEvents.OnGameWonReward += GameWonReward;
    }

	private void OnDisable()
	{
        // Chests
        VChestsUI.OnPanelOpen -= ChestPanelOpen;
        GameEvents.OnChestFound -= ChestFound;
        GameEvents.OnChestStartingOpen -= ChestStartOpening;
        GameEvents.OnChestOpen -= OnChestOpen;
        GameEvents.OnChestSpeededUp -= ChestSpeededUp;
        GameEvents.OnChestOpenReward -= ChestOpenReward;
        GameEvents.OnChestDiscarded -= ChestDiscarded;

        // Hammers
        VCHammerWorlds.OnPanelOpen -= HammersPanelOpen;
        GameEvents.OnSelectedHammer -= SelectedHammer;
        GameEvents.OnHammerAdded -= HammerAdded;

        // Map
        GameEvents.OnCellBought -= CellBought;
        GameEvents.OnBaseAvailable -= BaseAvailable;
        GameEvents.OnBoughtBase -= BaseBought;
        GameEvents.OnAttackAppear -= AttackAppear;
        GameEvents.OnBaseOpen -= BaseOpen;
        GameEvents.OnBaseRewardCollected -= BaseRewardCollected;
        VMapRewardFound.OnMapRewardFound -= MapRewardFound;
        CMap.OnNoRandomAttacks -= NoRandomAttacks;

        // User
        GameEvents.OnNameChanged -= NameChanged;
        LanguageDropdown.OnSelectLanguage -= LanguageChanged;
        CStoryAnimation.OnStartStory -= StartStory;

        // Health
        GameEvents.OnLevelLoaded -= GameLoaded;
        GameEvents.OnMapLoaded -= MapLoaded;
        GameEvents.OnAvgFps -= AvgFps;

        // Game
        GameEvents.OnGameStarted -= GameStarted;
        GameEvents.OnGameEndedWithResult -= GameEnded;
        GameEvents.OnGameEndedFromPause -= GameEndedFromPause;

        // User
        PFUserLevelController.OnLevelUp -= LevelUp;

        // Tutorial
        BFEventsTutorial.OnStageStarted -= StartTutorialStage;
        BFEventsTutorial.OnStageEnded -= EndedTutorialStage;

        // Shop
        Singleton<CShop>.Instance.OnBoughtIAP_Google -= BoughtIAP_Google;
        Singleton<CShop>.Instance.OnBoughtIAP_IOS -= BoughtIAP_IOS;
        Singleton<CShop>.Instance.OnBoughtIAP -= BoughtIAP;

        VShop.OnPanelOpen -= ShopOpen;
        VShop.OnPanelClose -= ShopClose;

        GameEvents.OnChestBought -= ChestBought;

        GameEvents.OnLevelUpReward -= LevelUpReward;
        GameEvents.OnGameWonReward -= GameWonReward;
    }

    /// <summary>
    /// Unity runs Awake before OnEnable, so the SDK is initialized before any handler is attached
    /// and can fire.
    /// </summary>
    private void Awake()
    {
        GameAnalytics.Initialize();
    }

    /// <summary>
    /// Static so it can be called without an instance. The same name becomes both the Crashlytics
    /// user name and the GameAnalytics custom id.
    /// </summary>
    public static void SetUserName(string userName)
    {
        Crashlytics.SetUserName(userName);
        GameAnalytics.SetCustomId(userName);
    }

    #region Chests
    void ChestPanelOpen()
    {
        // Produces the id nav_action:chest_panel:open. The value 1 marks a single occurrence.
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.navAction, "chest_panel", "open");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void ChestFound(string chestName)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "found", chestName);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }    

    void ChestStartOpening(Chest_Instance chest_Instance)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "started", chest_Instance.BaseChest.Name.ToLower());
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void OnChestOpen(Chest_Model chest, string origin)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "opened", chest.Name.ToLower());
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void ChestSpeededUp(Chest_Model chest, MCost cost, string origin, bool instant)
    {
        // The three branches choose both the design id and the business name: a non-instant
        // speed-up, an instant open with origin chestFound, or any other instant open. For a chest
        // named Gold with instant true and origin chestFound, the id is
        // chest:instan_open_noroom:gold. The HA amount from cost is then reported as a sink under
        // that business name.
        string ev = string.Empty;
        float value = 1;
        string businessName = string.Empty;
        if (!instant)
        {
            ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "speed_up", chest.Name.ToLower());
            businessName = "chest_speed_up";
        }
        else if (origin == "chestFound")
        {
            ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "instan_open_noroom", chest.Name.ToLower());
            businessName = "chest_instant_open_noroom";
        }
        else
        {
            ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "instan_open", chest.Name.ToLower());
            businessName = "chest_instant_open";
        }
        GameAnalytics.NewDesignEvent(ev, value);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "HA", cost.HA, businessName, chest.Name.ToLower());
    }

    void ChestOpenReward(Chest_Model chest, MRewardResult reward, string origin, bool instant)
    {
        // Uses the same branch rule as ChestSpeededUp, so the reward sources carry the same
        // business name as the matching HA sink.
        string businessName = string.Empty;
        if (!instant)
        {
            businessName = "chest_speed_up";
        }
        else if (origin == "chestFound")
        {
            businessName = "chest_instant_open_noroom";
        }
        else
        {
            businessName = "chest_instant_open";
        }
        RewardEvents(chest.Name.ToLower(), businessName, reward);
    }

    void ChestDiscarded(string chestName)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.chest, "discarded_noroom", chestName);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }
    #endregion

    #region Hammers
    void HammersPanelOpen()
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.navAction, "hammers_panel", "open");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void SelectedHammer(int id, string name)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.hammers, "hammer_selected", name);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void HammerAdded(int id, string name)
    {
        // The fixed text contains a colon, so the id has four segments: hammers, won, base_reward,
        // then the hammer name.
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.hammers, "won:base_reward", name);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void HammerSetComplete(int id)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(id);
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.hammers, "set_completed", world.Name);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    #endregion

    #region Map
    void CellBought(int worldId, int levelIndex, MCost cost)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        // The SO cost appears both in the id and as the resource amount. A cost of 200 in a world
        // named Forest gives map:zone_explored:Forest:200 plus a 200 SO sink tagged zone_explored.
        string ev = string.Format("{0}:{1}:{2}:{3}", KAnalytics.map, "zone_explored", world.Name, cost.SO.ToString());
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "SO", cost.SO, "zone_explored", world.Name);
    }

    void BaseAvailable(int worldId)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.map, "unlocked", world.Name);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void BaseBought(int worldId, MCost cost)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.map, "buy", world.Name);
        // Unlike the count-style events, the value here is the SO price rather than 1.
        float value = cost.SO;
        GameAnalytics.NewDesignEvent(ev, value);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "SO", cost.SO, "area_bought", world.Name);
    }

    void AttackAppear(int worldId, int difficulty, int mode)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        string ev = string.Empty;
        // Only mode 1 counts as a normal random level; any other mode value is logged as a boss
        // level. Casting difficulty to LevelDifficulty makes the id show the enum member name, or
        // the plain number if no member matches.
        if (mode == 1)
        {
            ev = string.Format("{0}:{1}:{2}:{3}", KAnalytics.map, "random_level", world.Name, (LevelDifficulty)difficulty);
        }
        else
        {
            ev = string.Format("{0}:{1}:{2}:{3}", KAnalytics.map, "random_boss_level", world.Name, (LevelDifficulty)difficulty);
        }
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void BaseOpen(int worldId)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.navAction, world.Name, "open");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void BaseRewardCollected(int worldId, int currentParts, MRewardResult reward, MCost cost)
    {
		MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
		string ev = string.Format("{0}:{1}:{2}", KAnalytics.map, "reward_collected", world.Name);
        // The value carries the currentParts count rather than 1.
        float value = currentParts;
        GameAnalytics.NewDesignEvent(ev, value);

        RewardEvents(world.Name, "area_reward", reward);

		// Only the first entry of cost.P is reported, and indexing [0] requires the list to hold
		// at least one entry. Its K becomes the last id segment and its A becomes the value.
		string ev2 = string.Format("{0}:{1}:{2}:{3}", "sink", "area_reward", world.Name, cost.P[0].K);
        float value2 = cost.P[0].A;
        GameAnalytics.NewDesignEvent(ev2, value2);
    }

    void MapRewardFound(int worldId, string chestName, MRewardResult reward)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(worldId);
        string ev = string.Format("{0}:{1}:{2}:{3}", KAnalytics.map, "chest_found", world.Name, chestName);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);

        RewardEvents(chestName, "map_chest", reward);
    }

    void NoRandomAttacks()
    {
        string ev = string.Format("{0}:{1}", KAnalytics.map, "no_random_attacks");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }
    #endregion

    #region User
    void NameChanged(string name)
    {
        string ev = string.Format("{0}:{1}", KAnalytics.other, "username_changed");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void LanguageChanged(string language)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.other, "language", language);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void StartStory()
    {
        string ev = string.Format("{0}:{1}", KAnalytics.health, "first_load_time");
        // Time.time is the seconds since the game started, so the value is the time taken to reach
        // the start of the story.
        float value = Time.time;
        GameAnalytics.NewDesignEvent(ev, value);
    }
    #endregion

    #region Health
    void GameLoaded(float time)
    {
        // The load time arrives with the event and is sent unchanged as the value.
        string ev = string.Format("{0}:{1}", KAnalytics.health, "mapToGame_load_time");
        float value = time;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void MapLoaded(float time)
    {
        string ev = string.Format("{0}:{1}", KAnalytics.health, "gameToMap_load_time");
        float value = time;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void AvgFps(BaseLevelDTO dto, float avg)
    {
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(dto.WorldId);
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.health, "avg_fps", world.Name);
        float value = avg;
        GameAnalytics.NewDesignEvent(ev, value);
    }
    #endregion

    #region Game

    /// <summary>
    /// Stores dto for the end handlers. The number sent is the total of levels played plus one, so
    /// with 4 played the start is tagged 5. The end handlers send the total as it stands when they
    /// run.
    /// </summary>
    void GameStarted(BaseLevelDTO dto)
    {
        _levelDto = dto;
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(dto.WorldId);
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, world.Name, dto.Difficulty.ToString(), dto.LevelGameMode.ToString(), Singleton<CPlayerProgress>.Instance.GetTotalLevelsPlayed() + 1);
    }

    void GameEnded(bool result)
    {
        // Reads _levelDto without a null check, so it relies on GameStarted having run first.
        // Clearing the stored level afterwards stops a later pause exit from reporting the same
        // game again.
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(_levelDto.WorldId);
        GAProgressionStatus state = result ? GAProgressionStatus.Complete : GAProgressionStatus.Fail;
        GameAnalytics.NewProgressionEvent(state, world.Name, _levelDto.Difficulty.ToString(), _levelDto.LevelGameMode.ToString(), Singleton<CPlayerProgress>.Instance.GetTotalLevelsPlayed());
        _levelDto = null;
    }

    void GameEndedFromPause()
    {
        // Returns when no game is tracked, for example after GameEnded has already cleared it. A
        // quit from pause is always logged as Fail.
        if (_levelDto == null) return;
        MWorld world = Singleton<CWorlds>.Instance.GetWorld(_levelDto.WorldId);
        GAProgressionStatus state = GAProgressionStatus.Fail;
        GameAnalytics.NewProgressionEvent(state, world.Name, _levelDto.Difficulty.ToString(), _levelDto.LevelGameMode.ToString(), Singleton<CPlayerProgress>.Instance.GetTotalLevelsPlayed());
        _levelDto = null;
    }
    #endregion

    #region User

    void LevelUp(int level)
    {
        string ev = string.Format("{0}:{1}", KAnalytics.user, "level_up");
        float value = level;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    #endregion

    #region Tutorial
    void StartTutorialStage(string tutId, TutorialConfig config)
    {
        // The config's Analytics_Description supplies the middle segment, giving tutorial, then
        // the description, then start; EndedTutorialStage uses end instead.
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.tutorial, config.Analytics_Description, "start");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void EndedTutorialStage(string tutId, TutorialConfig config)
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.tutorial, config.Analytics_Description, "end");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    #endregion

    #region Shop
    void BoughtIAP_Google(CatalogItem item, ValidateGooglePlayPurchaseRequest request)
    {
        // The price is read through Value, so the nullable price must be set. The catalog item's
        // class and id become the item type and id, with shop as the cart type.
        GameAnalytics.NewBusinessEvent(request.CurrencyCode, (int)request.PurchasePrice.Value, item.ItemClass, item.ItemId, "shop");
    }

    void BoughtIAP_IOS(CatalogItem item, ValidateIOSReceiptRequest request) 
    {
        GameAnalytics.NewBusinessEvent(request.CurrencyCode, request.PurchasePrice, item.ItemClass, item.ItemId, "shop");
    }

    void BoughtIAP(string id, MRewardResult reward, string itemClass)
    {
        // id is both the last segment of the id and the item id under which the rewards are
        // reported as shop sources.
        string ev = string.Format("{0}:{1}:{2}:{3}", KAnalytics.navAction, "shop", "buy", id);
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);

        RewardEvents(id, "shop", reward);
    }

    void ShopOpen()
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.navAction, "shop", "open");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void ShopClose()
    {
        string ev = string.Format("{0}:{1}:{2}", KAnalytics.navAction, "shop", "close");
        float value = 1;
        GameAnalytics.NewDesignEvent(ev, value);
    }

    void ChestBought(Chest_Model chest, MCost cost, MRewardResult reward)
    {
        // The HA paid for the chest is a sink and its contents are sources, both tagged shop and
        // the lowercased chest name.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "HA", cost.HA, "shop", chest.Name.ToLower());
        RewardEvents(chest.Name.ToLower(), "shop", reward);
    }
    #endregion

    #region level_up

    /// <summary>
    /// The reward handlers differ only in the type tag passed to RewardEvents: level_up_chest here,
    /// and level_chest for a won game.
    /// </summary>
    void LevelUpReward(string name, MRewardResult reward)
    {
        RewardEvents(name, "level_up_chest", reward);
    }

	void GameWonReward(string name, MRewardResult reward)
    {
		RewardEvents(name, "level_chest", reward);
    }
    #endregion

    #region Sources and Sinks

    /// <summary>
    /// Turns one reward result into source entries tagged with type and id. HA and SO become
    /// resource events only when positive, so zero amounts are skipped. The P and H lists are
    /// skipped when null and otherwise produce one design event per entry. For id gold, type shop
    /// and a reward with HA 50 and one P entry with K x and A 3, it sends an HA source of 50 and
    /// the design event source:shop:gold:x with value 3.
    /// </summary>
    void RewardEvents(string id, string type, MRewardResult reward)
    {
        if (reward.HA > 0)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "HA", reward.HA, type, id);
        }
        if (reward.SO > 0)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "SO", reward.SO, type, id);
        }
        if (reward.P != null)
        {
            for (int i = 0; i < reward.P.Count; i++)
            {
                string ev2 = string.Format("{0}:{1}:{2}:{3}", "source", type, id, reward.P[i].K);
                float value2 = reward.P[i].A;
                GameAnalytics.NewDesignEvent(ev2, value2);
            }
        }
        if (reward.H != null)
        {
            for (int i = 0; i < reward.H.Count; i++)
            {
                // Each hammer entry counts as one, is identified by its ItemId and gets an extra
                // hammer segment.
                string ev2 = string.Format("{0}:{1}:{2}:hammer:{3}", "source", type, id, reward.H[i].ItemId);
                float value2 = 1;
                GameAnalytics.NewDesignEvent(ev2, value2);
            }
        }
    }

    #endregion
}
