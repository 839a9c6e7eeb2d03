/*
 * Acts as a static gateway between the game and its PlayFab backend, and mirrors server results
 * into locally cached player data. Almost every server call goes through ExecuteCloudScript, which
 * can show a spinner, unwraps the function result into a PFBaseResponse and sends it to a success
 * or error callback depending on its Error field. Success handlers in the chest, reward and
 * mission flows then change local state with SubstractCostLocal, AddRewardLocal and PFPlayerData,
 * so the cache matches what the server already applied, and they raise GameEvents afterwards.
 * Static fields hold shared state across calls: the fetched server time base, the load timer used
 * for map and level timing, and lazily loaded caches of daily missions and events. The
 * MonoBehaviour part only sets the log level and ties the mission cache to the DailyEvents reset
 * and save notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Midelio;
using Midelio.Events.Base;
using Midelio.UI;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

public class SPlayfab : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector and copied into the static Loggable.LogMode at Start, so every Loggable
    /// call in the game follows this one component's setting.
    /// </summary>
    public ELogMode LogLevel;
    
    /// <summary>
    /// Each += here has a matching -= in OnDisable, so disabling and then enabling the component
    /// again leaves a single subscription to each event rather than two.
    /// </summary>
    private void OnEnable()
    {
        DailyEvents.OnResetMissionsProgress += ResetToLocal;
        DailyEvents.OnSaveMissionsProgress += SyncToServer;
    }

    private void OnDisable()
    {
        DailyEvents.OnResetMissionsProgress -= ResetToLocal;
        DailyEvents.OnSaveMissionsProgress -= SyncToServer;
    }

    /// <summary>
    /// Static event raised by SelectedHammerChanged; SelectHammer raises it, but SelectHammerLocal
    /// does not.
    /// </summary>
    public static Action OnSelectedHammerChanged;

    private void Start()
    {
        Loggable.LogMode = LogLevel;
    }

    /// <summary>
    /// Wraps every cloud script call. A reply that reaches the server counts as success only when
    /// its FunctionResult, parsed as PFBaseResponse, has an empty Error; otherwise that error text
    /// goes to the error callback. A transport failure shows the no-connection screen, logs to
    /// Crashlytics and passes PlayFab's message to the same error callback. The spinner is shown
    /// only when showSpinner is true and is hidden on both paths after the callbacks run.
    /// </summary>
    private static void ExecuteCloudScript(string name, object args, Action<PFBaseResponse> success = null, Action<string> error = null, bool showSpinner = true)
    {
        if (showSpinner)
        {
            BFHelpers.ShowSpinner();
        }

        PFCloudScript.ExecuteCloudScript(name, args,
            result =>
            {
                Loggable.Log(ELogType.Info, name, JsonWrapper.SerializeObject(result));
                // FunctionResult is turned back into a string and parsed again with Newtonsoft, so
                // the cloud function must return an object shaped like PFBaseResponse, with an
                // Error field and a Data field.
                var baseResponse = JsonConvert.DeserializeObject<PFBaseResponse>(result.FunctionResult.ToString());

                if (string.IsNullOrEmpty(baseResponse.Error)) success?.Invoke(baseResponse);
                else error?.Invoke(baseResponse.Error);

                if (showSpinner)
                {
                    BFHelpers.HideSpinner();
                }
            },
            playFabError =>
            {
                // The no-connection screen appears for any PlayFab-level failure, even when the
                // caller passed no error callback.
                Singleton<CNoConnection>.Instance.Show();
                CrashlyticsLogger.Log("CloudScript: " + name + ". " + playFabError.ErrorMessage);
                Loggable.Log(ELogType.Error, name, playFabError.ErrorMessage);
                error?.Invoke(playFabError.ErrorMessage);
                
                if (showSpinner)
                {
                    BFHelpers.HideSpinner();
                }
            });
    }

    #region PLAYER_TIME

    /// <summary>
    /// Base time taken from the server at the moment of the last fetch; GetServerUtcTime adds the
    /// game time that has passed since then to this value.
    /// </summary>
    private static DateTime _serverUtcTime;
    /// <summary>
    /// Time.time recorded when _serverUtcTime was set, so the elapsed seconds can be worked out
    /// later.
    /// </summary>
    private static float _startingTime;
    
    /// <summary>
    /// Moves the stored base by the "hours_offset" player data value; for example, "3" turns a base
    /// of 10:00 into 13:00. The shift is written into the base itself, so each call adds the offset
    /// again until FetchTimeFromServer replaces the base. An empty value or "0" leaves the base
    /// unchanged.
    /// </summary>
    public static void UpdateServerTime()
    {
        var offset = 0;
        var offsetString = PFPlayerData.GetFromPlayerData("hours_offset");

        if (!string.IsNullOrEmpty(offsetString))
        {
            offset = int.Parse(offsetString);
            if (offset != 0)
            {
                _serverUtcTime = _serverUtcTime.AddHours(offset);
            }
        }
    }
    
    public static DateTime GetServerUtcTime()
    {
        // Estimates the current server time without a network call; for example, a base of
        // 12:00:00 fetched at Time.time 100 reads 12:00:30 at Time.time 130.
        return _serverUtcTime.AddSeconds(Time.time - _startingTime);
    }
    
    public static void FetchTimeFromServer(Action callback)
    {
        var eventName = "getUtcTime";
        var args = new EmptyCSArgs();
        Action<PFBaseResponse> onSuccess = resp=>
        {
            var utcTimeString = resp.Data;
            // If the string fails to parse, TryParse sets the out field to default(DateTime), and
            // _startingTime is still reset on the next line.
            DateTime.TryParse(utcTimeString, out _serverUtcTime);
            _startingTime = Time.time;
            callback?.Invoke();
        };
        // Failures are ignored, so callback runs only after a successful fetch; the spinner is
        // switched off for this call.
        Action<string> onFail = delegate(string error)
        {
        };
        ExecuteCloudScript(eventName, args, onSuccess, onFail, false);
    }
    
    #endregion
    #region PLAYERDATA

    /// <summary>
    /// Shared by the map timing (GoingToMap and SendMapEvent) and the level timing (PlayLevel and
    /// SendPlayEvent). Each of those flows reads whatever the last setter stored.
    /// </summary>
    static float _loadTime;
    
    public static int GetPartAmount(string part)
    {
        var parts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");
        // Returns the A count of the first "parts" entry whose K matches.
        return parts.Where(x => x.K == part).FirstOrDefault().A;
    }
    
    /// <summary>
    /// Reverses a cost in the local cache only: HA and SO are reduced by adding negative amounts,
    /// and each cost part is taken from the first owned part with the same K. A cost part with no
    /// owned match is skipped. When parts change, the tier counters are rebuilt from the new
    /// amounts, and EconomyUpdated fires on every non-null cost, including one with nothing to
    /// subtract.
    /// </summary>
    public static void SubstractCostLocal(MCost cost)
    {
        // Zero or negative currency amounts are skipped by the > 0 checks below, so a cost cannot
        // raise a balance here.
        if (cost == null) return;
        
        if (cost.HA > 0) PFPlayerData.AddLocalCurrency("HA", cost.HA * -1);
        if (cost.SO > 0) PFPlayerData.AddLocalCurrency("SO", cost.SO * -1);
        if (cost.P != null && cost.P.Count > 0)
        {
            var myParts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");

            for (int i = 0; i < cost.P.Count; i++)
            {
                for (int j = 0; j < myParts.Count; j++)
                {
                    if (cost.P[i].K == myParts[j].K)
                    {
                        myParts[j].A -= cost.P[i].A;
                        break;
                    }
                }   
            }
            // The changed list is written back explicitly before UpdateTierCounters reads "parts"
            // again.
            PFPlayerData.SetPlayerDataLocal("parts", myParts);

            UpdateTierCounters();
        }
        GameEvents.EconomyUpdated();
    }

    /// <summary>
    /// The exact mirror of SubstractCostLocal with positive amounts. A cost part whose K the player
    /// does not already own adds nothing, because only existing entries are updated.
    /// </summary>
    public static void AddCostLocal(MCost cost)
    {
        if (cost == null) return;
        
        if (cost.HA > 0) PFPlayerData.AddLocalCurrency("HA", cost.HA);
        if (cost.SO > 0) PFPlayerData.AddLocalCurrency("SO", cost.SO);

        if (cost.P != null && cost.P.Count > 0)
        {
            var myParts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");

            for (int i = 0; i < cost.P.Count; i++)
            {
                for (int j = 0; j < myParts.Count; j++)
                {
                    if (cost.P[i].K == myParts[j].K)
                    {
                        myParts[j].A += cost.P[i].A;
                        break;
                    }
                }   
            }
            PFPlayerData.SetPlayerDataLocal("parts", myParts);

            UpdateTierCounters();
        }
        GameEvents.EconomyUpdated();
    }

    /// <summary>
    /// Applies a server-granted reward to the local cache. Currencies are added, and parts are
    /// added only when the part key has a world progress entry in the Open state. Each granted
    /// hammer is added to the inventory, has its asset bundle loaded and raises HammerAdded, and it
    /// can also advance a world hammer set counter. EconomyUpdated fires last, after all of these
    /// changes.
    /// </summary>
    public static void AddRewardLocal(MRewardResult reward)
    {
        if (reward == null) return;
        
        if (reward.HA > 0) PFPlayerData.AddLocalCurrency("HA", reward.HA);
        if (reward.SO > 0) PFPlayerData.AddLocalCurrency("SO", reward.SO);

        // parts
        if (reward.P != null && reward.P.Count > 0)
        {
            var myParts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");

            for (int i = 0; i < reward.P.Count; i++)
            {
                var progress = Singleton<CPlayerProgress>.Instance.GetWorldProgress(reward.P[i].K);
                // The part key K is also used as the world key for progress lookup, so parts for
                // worlds with no progress entry are dropped without notice.
                if(progress == null) continue;
                for (int j = 0; j < myParts.Count; j++)
                {
                    // The Open check is inside the inner loop, so a part for a world in any other
                    // state matches nothing and adds nothing.
                    if (reward.P[i].K == myParts[j].K && progress.State == EWorldProgressState.Open)
                    {
                        myParts[j].A += reward.P[i].A;
                        break;
                    }
                }   
            }
            PFPlayerData.SetPlayerDataLocal("parts", myParts);

            UpdateTierCounters();
        }
        
        // hammers
        if (reward.H != null && reward.H.Count > 0)
        {
            // Counts new hammers for the bottom notification badge in PlayerPrefs; for example, a
            // stored 2 plus a reward of 3 hammers gives 5.
            var amount = PlayerPrefs.GetInt(BottomNotificationType.NEW_HAMMER.ToString(), 0);
            amount += reward.H.Count;
            PlayerPrefs.SetInt(BottomNotificationType.NEW_HAMMER.ToString(), amount);
            
            for (int i = 0; i < reward.H.Count; i++)
            {
                PFPlayerData.AddItemToPlayerInventory(reward.H[i], false);
                AssetBundles.AssetBundleManager.LoadAssetBundle("hammers/" + reward.H[i].ItemId, false, "generic_ab");
                var itemFromCatalog = PFGameData.GetItemFromCatalog("Hammers", reward.H[i].ItemId);
                var hammer = Hammer_Instance.GetInstance(reward.H[i]);
                // The catalog ItemId is parsed as an int for the analytics event, so hammer item
                // ids are expected to be numeric strings.
                GameEvents.HammerAdded(int.Parse(hammer.ItemId), hammer.BaseHammer.Name);
                
                var data = JsonWrapper.DeserializeObject<Dictionary<string, object>>(itemFromCatalog.CustomData);
                // Only catalog hammers whose custom data has a "WorldSet" key belong to a world
                // set and can advance its counter.
                if (data.ContainsKey("WorldSet"))
                {
                    var items = PFPlayerData.GetFromInventoryByItemIdAndItemClass(itemFromCatalog.ItemId, itemFromCatalog.ItemClass);
                    
                    // The set counter is bumped only when the first matching inventory entry
                    // reports exactly one remaining use after the add above.
                    if (items[0].RemainingUses == 1)
                    {
                        var worldId = data["WorldSet"].ToString();
                        var counter = new MCounter()
                        {
                            Type = string.Format("world_{0}_hammers", worldId),
                            Amount = "1",
                            ShouldAdd = true
                        };
                        PFPlayerData.SetCounter(counter, true);
                        CheckHammerSet(int.Parse(worldId));
                    }
                }
            }
        }
        GameEvents.EconomyUpdated();
    }

    /// <summary>
    /// Undoes a reward in the local cache. Currencies and parts are subtracted the same way
    /// SubstractCostLocal does it, without the Open-world filter that AddRewardLocal uses. Each
    /// hammer is reversed by adding the negative of its UsesIncrementedBy to its item id, with an
    /// empty instance id.
    /// </summary>
    public static void SubstractRewardLocal(MRewardResult reward)
    {
        if (reward == null) return;
        
        if (reward.HA > 0) PFPlayerData.AddLocalCurrency("HA", reward.HA * -1);
        if (reward.SO > 0) PFPlayerData.AddLocalCurrency("SO", reward.SO * -1);

        // parts
        if (reward.P != null && reward.P.Count > 0)
        {
            var myParts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");

            for (int i = 0; i < reward.P.Count; i++)
            {
                for (int j = 0; j < myParts.Count; j++)
                {
                    if (reward.P[i].K == myParts[j].K)
                    {
                        myParts[j].A -= reward.P[i].A;
                        break;
                    }
                }   
            }
            PFPlayerData.SetPlayerDataLocal("parts", myParts);

            UpdateTierCounters();
        }

        // hammers
        if (reward.H != null && reward.H.Count() > 0)
        {
            for (int i = 0; i < reward.H.Count(); i++)
            {
                var itemId = reward.H[i].ItemId;
                var itemInstanceId = string.Empty;
                var itemType = "hammer";
                // For example, a hammer granted with UsesIncrementedBy 1 is given -1 uses here.
                var usesToAdd =  reward.H[i].UsesIncrementedBy.Value * -1;
                PFPlayerData.AddItemToPlayerInventory(itemId, itemInstanceId, itemType, usesToAdd);
            }
        }
        
        GameEvents.EconomyUpdated();
    }
    
    /// <summary>
    /// Marks a world's hammer set complete only when every hammer id listed for the world has at
    /// least one inventory entry; the first missing one stops the check.
    /// </summary>
    private static void CheckHammerSet(int id)
    {
        var world = Singleton<CWorlds>.Instance.GetWorld(id);
        var isSetComplete = true;
        
        for (int i = 0; i < world.Hammers.Length; i++)
        {
            var hammer = PFPlayerData.GetFromInventoryByItemId(world.Hammers[i].ToString());
            if(hammer == null || hammer != null && hammer.Count == 0)
            {
                isSetComplete = false;
                break;
            }
        }
        
        if(isSetComplete) Singleton<CPlayerProgress>.Instance.HammerSetComplete(id);
    }
    
    /// <summary>
    /// Rebuilds one "world_{id}_tier" counter for each world whose progress state is ordered after
    /// Open. The counter compares owned parts with the cost of that world's current tier, and all
    /// counters are sent in one SetCounters call. Worlds and progress are matched by array index,
    /// so both arrays must list worlds in the same order.
    /// </summary>
    public static void UpdateTierCounters()
    {
        var counters = new List<MCounter>();
        
        var worlds = Singleton<CWorlds>.Instance.Config.Worlds;
        var progress = Singleton<CPlayerProgress>.Instance.Progress.WorldProgresses;
        var myParts = PFPlayerData.GetFromPlayerData<List<MPart>>("parts");
        
        for (int i = 0; i < worlds.Length; i++)
        {
            if (progress[i].State > EWorldProgressState.Open)
            {
                // CurrentTier indexes the world's tier list directly, so it must be a valid index
                // for that world's Tiers array.
                var cost = worlds[i].Tiers[progress[i].CurrentTier].Cost;
                var amount = 0;
                var costAmount = 0;
                
                for (int j = 0; j < cost.P.Count; j++)
                {
                    for (int k = 0; k < myParts.Count; k++)
                    {
                        if (cost.P[j].K == myParts[k].K)
                        {
                            costAmount += cost.P[j].A;
                            
                            // Caps each part's share at the amount the tier needs; for example,
                            // needing 10 and owning 15 adds 10, while owning 4 adds 4.
                            if (myParts[k].A > cost.P[j].A)
                                amount += cost.P[j].A;
                            else
                                amount += myParts[k].A;
                            break;
                        }
                    }
                }
                
                var counter = new MCounter()
                {
                    Type = string.Format("world_{0}_tier", worlds[i].WorldId.ToString()),
                    Amount = (costAmount > 0 ? amount/costAmount : 0).ToString()
                };
                counters.Add(counter);
            }
        }
        PFPlayerData.SetCounters(counters, true);
    }

    /// <summary>
    /// Like GrantItem and GiveReward below, this only forwards to the cloud function, with the
    /// spinner on; it makes no local cache change, so callers must apply any results.
    /// </summary>
    public static void CompleteOfferPurchase(MRewardRequest request, List<MCounter> counters, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new CompleteOfferPurchaseCSArgs(request, counters);
        ExecuteCloudScript("completeOfferPurchase", args, response => { onSuccess?.Invoke(response); }, error => { onFail?.Invoke(error); });
    }

    public static void GrantItem(string itemId, string annotation, object startingValues, string catalogVersion, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new GrantItemCSArgs(itemId, annotation, startingValues, catalogVersion);
        ExecuteCloudScript("grantItem", args, response => { onSuccess?.Invoke(response); }, error => { onFail?.Invoke(error); });
    }

    public static void GiveReward(MRewardRequest request, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new GiveRewardCSArgs(request);
        ExecuteCloudScript("giveReward", args, response => { onSuccess?.Invoke(response); }, error => { onFail?.Invoke(error); });
    }
    #endregion
    #region HAMMER

    /// <summary>
    /// Parses the catalog item's CustomData in the "Hammers" catalog with Unity's JsonUtility, and
    /// returns null when the item is not in the catalog.
    /// </summary>
    public static Hammer_Model GetHammerModel(string itemId)
    {
        var item = PFGameData.GetItemFromCatalog("Hammers", itemId);
        if (item != null)
        {
            return JsonUtility.FromJson<Hammer_Model>(item.CustomData);
        }
        return null;
    }

    public static Hammer_Instance GetCurrentHammer()
    {
        // "selected_hammer" stores an inventory instance id, not a catalog item id, which is why
        // it is looked up by instance.
        var selectedHammerId = PFPlayerData.GetFromPlayerData("selected_hammer");
        var item = PFPlayerData.GetFromInventoryByInstanceId(selectedHammerId);
        if (item == null) //an equiped hammer that you do not own anymore! this should never happen!
        {
            Debug.Log("I dont own the selected hammer-... o.0");
            return null;
        }

        return Hammer_Instance.GetInstance(item);
    }
    #endregion

    /// <summary>
    /// Saves the selection through SetPlayerData with the true flag and then notifies listeners.
    /// SelectHammerLocal writes only through SetPlayerDataLocal and raises nothing.
    /// </summary>
    public static void SelectHammer(Hammer_Instance instance)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["selected_hammer"] = instance.InstanceId;
        PFPlayerData.SetPlayerData(data, true);
        SelectedHammerChanged();
    }

    public static void SelectedHammerChanged()
    {
        if (OnSelectedHammerChanged != null)
        {
            OnSelectedHammerChanged.Invoke();
        }
    }

    public static void SelectHammerLocal(Hammer_Instance instance)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["selected_hammer"] = instance.InstanceId;
        PFPlayerData.SetPlayerDataLocal(data);
    }

    /// <summary>
    /// Runs with null arguments and no spinner; failures are ignored, so callback runs only on
    /// success.
    /// </summary>
    public static void ResetDailyData(Action callback)
    {
        var eventName = "resetDailyData";
        Action<PFBaseResponse> onSuccess = (result) => { callback(); };
        Action<string> onFail = (error) => { };
        ExecuteCloudScript(eventName, null, onSuccess, onFail, false);
    }

    /// <summary>
    /// The response Data holds the granted ItemInstance as JSON. It is wrapped as a Hammer_Instance
    /// here, but it is not added to the local inventory, so the caller must do that.
    /// </summary>
    public static void GrantHammer(string hammerId, Action<Hammer_Instance, ItemInstance> onSuccess, Action<string> onFail)
    {
        var args = new GrantHammerCSArgs(hammerId);
        ExecuteCloudScript("grantHammer", args, baseResponse =>
        {
            var itemInstance = JsonConvert.DeserializeObject<ItemInstance>(baseResponse.Data);
            var hammerInstance = Hammer_Instance.GetInstance(itemInstance);
            onSuccess?.Invoke(hammerInstance, itemInstance);
        }, onFail);
    }

    public static void GrantRandomHammer(Action<Hammer_Instance, ItemInstance> onSuccess, Action<string> onFail)
    {
        var args = new EmptyCSArgs();
        ExecuteCloudScript("grantRandomHammer", args, baseResponse =>
        {
            var itemInstance = JsonConvert.DeserializeObject<ItemInstance>(baseResponse.Data);
            var hammerInstance = Hammer_Instance.GetInstance(itemInstance);
            onSuccess?.Invoke(hammerInstance, itemInstance);
        }, onFail);
    }

    /// <summary>
    /// Computes 460 × 1.2^(stars−1) × 1.125^(level−1), truncated to an int. For example, 1 star and
    /// level 1 give 460; 2 stars and level 3 give 552 × 1.265625 = 698.625, which becomes 698.
    /// </summary>
    public static int GetTotalXpForHammerLevel(int hammerStars, int hammerLevel)
    {
        float maxXp = 460;
        float starsProgressiveXp = maxXp * Mathf.Pow(1.2f, hammerStars - 1);
        float levelProfressiveXp = starsProgressiveXp * Mathf.Pow(1.125f, hammerLevel - 1);
        return (int) levelProfressiveXp;
    }

    public static void UnlockLevel(int worldId, int levelIndex, int nbLevels, float bossProb, MCost cost, Chest_Model chestRewardData, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new UnlockLevelCSArgs(worldId, levelIndex, nbLevels, bossProb, cost, chestRewardData);
        ExecuteCloudScript("unlockLevel", args, onSuccess, onFail);
    }

    public static void UnlockWorld(int worldId, MCost cost, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new UnlockWorldCSArgs(worldId, cost);
        ExecuteCloudScript("unlockWorld", args, onSuccess, onFail);
    }

    public static void GetTierReward(int worldId, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new GetTierRewardCSArgs(worldId);
        ExecuteCloudScript("getTierReward", args, onSuccess, onFail);
    }

    public static void UpdateCurrentParts(int worldId, int currentParts, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new UpdateCurrentPartsCSArgs(worldId, currentParts);
        // Runs silently, with no spinner, unlike the unlock and tier calls above it.
        ExecuteCloudScript("updateCurrentParts", args, onSuccess, onFail, false);
    }

    /// <summary>
    /// Starts the map load timer that SendMapEvent reads.
    /// </summary>
    public static void GoingToMap()
    {
        _loadTime = Time.time;
    }

    public static void SendMapEvent()
    {
        // A zero _loadTime means no timer has started, so no event is sent. The value is not
        // cleared afterwards, so a later call measures from the same start.
        if (_loadTime != 0f)
        {
            var diff = Time.time - _loadTime;
            GameEvents.MapLoaded(diff);
        }
    }
    
    public static void SendPlayEvent(BaseLevelDTO dto)
    {
        // FTUE levels send no load time; every other difficulty reports the time since PlayLevel
        // set _loadTime.
        if (dto.Difficulty != LevelDifficulty.FTUE)
        {
            var diff = Time.time - _loadTime;
            GameEvents.LevelLoaded(diff);
        }
    }

    public static void PlayLevel(BaseLevelDTO dto)
    {
        _loadTime = Time.time;
        
        // Enemy entries are split at ':' and only the part before it is kept as the config key;
        // for example, "A:2" becomes "A".
        List<string> keys = new List<string>();
        if(dto.Enemies != null)
        {
            foreach (var e in dto.Enemies)
            {
                keys.Add(e.Split(':')[0]);
            }
        }

        // The scene switch runs only in the completion callback, after the enemy bundles for this
        // level have loaded.
        StaticCoroutine.DoCoroutine(SAssetBundles.LoadLevelEnemies(Singleton<EnemyController>.Instance.GetEnemiesConfig(keys.ToArray()), true, () => MoveToLevel(dto)));
    }

    public static void HandleGameOver(BaseLevelDTO dto, bool won, List<MCounter> counters, Chest_Model levelUpChest, Chest_Model gameOverChest, float bonus, Action<PFBaseResponse> onSuccess, Action<string> onFail)
    {
        var args = new HandleGameOverCSArgs(dto, won, counters, levelUpChest, gameOverChest, bonus);
        ExecuteCloudScript("handleGameOver", args, onSuccess, onFail);
    }

    /// <summary>
    /// Runs with no error callback and no spinner, so a failure only logs and shows the
    /// no-connection screen.
    /// </summary>
    public static void LevelStarted(BaseLevelDTO dto, Action<PFBaseResponse> callback)
    {
        var args = new LevelStartedCSArgs(dto);
        ExecuteCloudScript("levelStarted", args, callback, null, false);
    }
    
    private static void MoveToLevel(BaseLevelDTO dto)
    {
        Singleton<BFHelpers>.Instance.LoadLevelWithConfig("03 Game", dto, true);
    }

    #region CHEST_RELATED

    /// <summary>
    /// True when at least one "shop_chest" item has a non-empty TimeOpened value in its custom
    /// data, meaning it has started opening.
    /// </summary>
    public static bool IsAnyChestOpenening()
    {
        var open = false;
        var chests = PFPlayerData.GetAllItemsOfClass("shop_chest");
        for (int i = 0; i < chests.Count; i++)
        {
            if (chests[i].CustomData.ContainsKey("TimeOpened") &&
                !string.IsNullOrEmpty(chests[i].CustomData["TimeOpened"]))
            {
                open = true;
                break;
            }
        }

        return open;
    }
    
    /// <summary>
    /// Decides locally whether the player earns a chest and which rarity, and saves the updated
    /// counters in "chest_info" whenever a chest is chosen. With no saved info, the first call
    /// always gives NORMAL and starts TCR at 1. Later calls give NONE, and save nothing, unless a
    /// roll comes in below winProbability.
    /// </summary>
    public static Enum_ChestTypes GetChestReward(float winProbability = 0.25f)
    {
        var chestToGrant = Enum_ChestTypes.NONE;
        var chestPlayerInfo = PFPlayerData.GetFromPlayerData<ChestPlayerInfo>("chest_info");
        if (chestPlayerInfo != null)
        {
            var prob = UnityEngine.Random.Range(0f, 1f);
            if (prob < winProbability)
            {
                // When TCR/256 is above the combined legendary and mythic count, a high rarity is
                // forced. For example, TCR 768, LCR 2 and MCR 0 give 3 > 2, and because there is
                // no mythic yet and at least two legendaries, a MYTHIC is granted.
                if (chestPlayerInfo.TCR/256 > (chestPlayerInfo.LCR + chestPlayerInfo.MCR))
                {
                    if (chestPlayerInfo.MCR == 0 && chestPlayerInfo.LCR >= 2)
                    {
                        chestToGrant = Enum_ChestTypes.MYTHIC;
                    }
                    else
                    {
                        var roll = UnityEngine.Random.Range(0f, 1f);
                        if (roll < .25f)
                        {
                            chestToGrant = Enum_ChestTypes.MYTHIC;
                        }
                        else
                        {
                            chestToGrant = Enum_ChestTypes.LEGENDARY;
                        }
                    }
                }
                else
                {
                    var roll = UnityEngine.Random.Range(0f, 1f);
                    var ph = new ProbabilityHelper();
                    // The five values passed work out to 192, 48, 12, 3 and 1, for a total of 256.
                    ph.AddObject(new ProbabilityObject(Enum_ChestTypes.NORMAL.ToString(), 75*1.0f*256/100));
                    ph.AddObject(new ProbabilityObject(Enum_ChestTypes.RARE.ToString(), 18.75f*1.0f*256/100));
                    ph.AddObject(new ProbabilityObject(Enum_ChestTypes.EPIC.ToString(), 4.6875f*1.0f*256/100));
                    ph.AddObject(new ProbabilityObject(Enum_ChestTypes.LEGENDARY.ToString(), 1.171875f*1.0f*256/100));
                    ph.AddObject(new ProbabilityObject(Enum_ChestTypes.MYTHIC.ToString(), 0.390625f*1.0f*256/100));

                    var cht = ph.Choose();
                    // ObjectName is the enum name string set above, so it parses back to the same
                    // chest type.
                    chestToGrant = (Enum_ChestTypes) System.Enum.Parse(typeof(Enum_ChestTypes), cht.ObjectName);
                }
                // TCR counts every granted chest, while LCR and MCR count only legendary and
                // mythic ones. These counts drive the forced branch on later calls.
                chestPlayerInfo.TCR++;
                if (chestToGrant == Enum_ChestTypes.LEGENDARY)
                {
                    chestPlayerInfo.LCR++;
                }
                else if (chestToGrant == Enum_ChestTypes.MYTHIC)
                {
                    chestPlayerInfo.MCR++;
                }
                PFPlayerData.SetPlayerData("chest_info", chestPlayerInfo);
            }
        }
        else
        {
            chestPlayerInfo = new ChestPlayerInfo();
            chestPlayerInfo.TCR++;
            chestToGrant = Enum_ChestTypes.NORMAL;
            PFPlayerData.SetPlayerData("chest_info", chestPlayerInfo);
        }

        return chestToGrant;
    }

    /// <summary>
    /// Starts the grant and returns true at once, before the server answers, so the result says
    /// nothing about whether the chest was granted.
    /// </summary>
    public static bool GrantChest(Enum_ChestTypes type, int order, Action<ItemInstance> onSuccess, Action<string> onFail, bool showSpinner = true)
    {
        var args = new GrantChestCSArgs((int) type, order);
        ExecuteCloudScript("grantChest", args, baseResponse =>
        {
            var itemInstance = JsonConvert.DeserializeObject<ItemInstance>(baseResponse.Data);
            var chestInstance = Chest_Instance.GetInstance(itemInstance);
            GameEvents.ChestFound(chestInstance.BaseChest.Name.ToLower());
            
            onSuccess?.Invoke(itemInstance);
        }, onFail, showSpinner);

        return true;
    }

    /// <summary>
    /// Uses the chest's instance id; the returned ItemInstance goes to onSuccess before
    /// ChestStartingOpen is raised.
    /// </summary>
    public static void StartOpeningChest(Chest_Instance chest, Action<ItemInstance> onSuccess, Action<string> onFail)
    {
        var args = new StartOpeningChestCSArgs(chest.InstanceId);
        ExecuteCloudScript("startOpeningChest", args, baseResponse =>
        {
            var itemInstance = JsonConvert.DeserializeObject<ItemInstance>(baseResponse.Data);
            onSuccess.Invoke(itemInstance);
            GameEvents.ChestStartingOpen(chest);
        }, onFail);
    }

    /// <summary>
    /// Applies the server result locally in a fixed order: subtract the cost, then add the parsed
    /// reward, then call onSuccess, then raise the analytics events. The cost passed here must be
    /// the same one sent to the server so the local balance matches it.
    /// </summary>
    public static void GrantAndSpeedupChest(Chest_Model chest, MCost cost, string origin, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        var args = new GrantAndSpeedupChestCSArgs(cost, chest);
        ExecuteCloudScript("grantAndSpeedupChest", args, baseResponse =>
        {
            SubstractCostLocal(cost);
            
            var reward = JsonConvert.DeserializeObject<MRewardResult>(baseResponse.Data);
            AddRewardLocal(reward);
            onSuccess.Invoke(reward);
            var type = (Enum_ChestTypes) Enum.Parse(typeof(Enum_ChestTypes), chest.Name.ToUpper());

            GameEvents.ChestFound(chest.Name.ToLower());
            GameEvents.ChestSpeededUp(chest, cost, origin, true);
            GameEvents.ChestOpenReward(chest, reward, origin, true);
        }, onFail);
    }

    /// <summary>
    /// Calls the same "grantAndSpeedupChest" cloud function as GrantAndSpeedupChest with the same
    /// local updates, but reports a purchase event instead of the found, speedup and open events.
    /// </summary>
    public static void BuyChest(Chest_Model chest, MCost cost, string origin, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        var args = new GrantAndSpeedupChestCSArgs(cost, chest);
        ExecuteCloudScript("grantAndSpeedupChest", args, baseResponse =>
        {
            SubstractCostLocal(cost);
            
            var reward = JsonConvert.DeserializeObject<MRewardResult>(baseResponse.Data);
            AddRewardLocal(reward);
            onSuccess.Invoke(reward);
            GameEvents.ChestBought(chest, cost, reward);
        }, onFail);
    }

    /// <summary>
    /// Finishes the given chest early and grants a new one in the same slot order. The HA cost
    /// comes from the chest's remaining time at the moment of this call. On success the old chest
    /// is removed from the local inventory and its reward is added, and the Granted item is wrapped
    /// only to name it in the ChestFound event.
    /// </summary>
    public static void SpeedupChestAndGrantChest(Chest_Instance chestToSpeedUp, Enum_ChestTypes type, string origin, Action<SpeedUpAndGrant_Model> onSuccess, Action<string> onFail)
    {
        var cost = new MCost()
        {
            HA = GetChestSpeedupCost(chestToSpeedUp)
        };
        var args = new SpeedUpAndGrantCSArgs(chestToSpeedUp.InstanceId, cost, chestToSpeedUp.BaseChest, (int) type, chestToSpeedUp.Order);
        ExecuteCloudScript("speedupChestAndGrantChest", args, baseResponse =>
        {
            SubstractCostLocal(cost);
            
            var speedupChestAndGrantChestModel = JsonConvert.DeserializeObject<SpeedUpAndGrant_Model>(baseResponse.Data);
            var chestInstance = Chest_Instance.GetInstance(speedupChestAndGrantChestModel.Granted);
            PFPlayerData.DeleteItemFromPlayerInventory(chestToSpeedUp.InstanceId);
            AddRewardLocal(speedupChestAndGrantChestModel.Reward);
            onSuccess.Invoke(speedupChestAndGrantChestModel);
            GameEvents.ChestSpeededUp(chestToSpeedUp.BaseChest, cost, origin, false);
            GameEvents.ChestOpenReward(chestToSpeedUp.BaseChest, speedupChestAndGrantChestModel.Reward, origin, false);
            GameEvents.ChestFound(chestInstance.BaseChest.Name.ToLower());
        }, onFail);
    }

    /// <summary>
    /// Pays HA to finish a chest at once; the local cost subtraction, inventory removal and reward
    /// add mirror what the server has already done.
    /// </summary>
    public static void SpeedupChest(Chest_Instance chest, string origin, bool instant, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        var cost = new MCost()
        {
            HA = GetChestSpeedupCost(chest)
        };
        var args = new SpeedupChestCSArgs(chest.InstanceId, cost, chest.BaseChest);
        ExecuteCloudScript("speedupChest", args, baseResponse =>
        {
            SubstractCostLocal(cost);
            
            var reward = JsonConvert.DeserializeObject<MRewardResult>(baseResponse.Data);
            
            PFPlayerData.DeleteItemFromPlayerInventory(chest.InstanceId);
            AddRewardLocal(reward);
            onSuccess.Invoke(reward);
            GameEvents.ChestFinishOpen(chest);
            GameEvents.ChestSpeededUp(chest.BaseChest, cost, origin, instant);
            GameEvents.ChestOpenReward(chest.BaseChest, reward, origin, instant);
        }, error =>
        {
            onFail.Invoke(error);
        });
    }

    public static void GrantAndStartOpeningChest(Enum_ChestTypes type, int order, Action<ItemInstance> onSuccess, Action<string> onFail, bool showSpinner = true)
    {
        var args = new GrantChestCSArgs((int) type, order);
        ExecuteCloudScript("grantAndStartOpeningChest", args, baseResponse =>
        {
            var itemInstance = JsonConvert.DeserializeObject<ItemInstance>(baseResponse.Data);
            var chestInstance = Chest_Instance.GetInstance(itemInstance);
            GameEvents.ChestFound(chestInstance.BaseChest.Name.ToLower());
            GameEvents.ChestStartingOpen(chestInstance);
            onSuccess?.Invoke(itemInstance);
        }, onFail, showSpinner);
    }
    
    public static void OpenChest(Chest_Instance chest, string origin, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        var args = new OpenChestCSArgs(chest.InstanceId, chest.BaseChest);
        ExecuteCloudScript("openChest", args, baseResponse =>
        {
            var reward = JsonConvert.DeserializeObject<MRewardResult>(baseResponse.Data);
            
            PFPlayerData.DeleteItemFromPlayerInventory(chest.InstanceId);
            AddRewardLocal(reward);
            onSuccess.Invoke(reward);
            GameEvents.ChestFinishOpen(chest);
            GameEvents.ChestOpen(chest.BaseChest, origin);
            GameEvents.ChestOpenReward(chest.BaseChest, reward, origin, false);
        }, onFail);
    }
    
    /// <summary>
    /// Opens a chest described only by its model; the local inventory delete is skipped when
    /// chestId is empty, since there is then no owned instance to remove.
    /// </summary>
    public static void OpenChest(Chest_Model chestModel, string chestId, string origin, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        var args = new OpenChestCSArgs(chestId, chestModel);
        ExecuteCloudScript("openChest", args, baseResponse =>
        {
            var reward = JsonConvert.DeserializeObject<MRewardResult>(baseResponse.Data);
            
            if (!string.IsNullOrEmpty(chestId))
                PFPlayerData.DeleteItemFromPlayerInventory(chestId);
            AddRewardLocal(reward);
            onSuccess.Invoke(reward);
            GameEvents.ChestOpen(chestModel, origin);
            GameEvents.ChestOpenReward(chestModel, reward, origin, false);
        }, onFail);
    }
    
    public static int GetChestSpeedupCost(Chest_Model chest)
    {
        // Time is multiplied by 60 before being priced as seconds; for example, a Time of 30
        // becomes 1800 seconds and costs 10.
        var chestTimeInSeconds = chest.Time * 60;
        return GetChestSpeedupCost((double) chestTimeInSeconds);
    }
    
    public static int GetChestSpeedupCost(Chest_Instance chest)
    {
        // Prices only what is left of the opening timer, so a chest with less time left costs less
        // to finish.
        var remaining = chest.GetRemainingTime().TotalSeconds;
        return GetChestSpeedupCost(remaining);
    }

    /// <summary>
    /// Prices in four bands that are truncated to an int: 1 up to one minute; 1 + 0.00537 per
    /// second beyond 60 up to an hour; 20 + 0.0029 per second beyond an hour up to a day; and 260 +
    /// 0.00143 per second beyond a day. For example, 12 hours (43200 s) gives 20 + 114.78, which
    /// becomes 134. Zero or negative time costs nothing.
    /// </summary>
    private static int GetChestSpeedupCost(double seconds)
    {
        var cost = 0;
        
        if (seconds <= 0)
        {
            return 0;
        }

        if (seconds > 0 && seconds <= 60)
        {
            cost = 1;
        }

        if (seconds > 60 && seconds <= 3600)
        {
            cost = (int)((0.005367230158299208 * (seconds - 60)) + 1);
        }

        if (seconds > 3600 && seconds <= 86400)
        {
            cost = (int)((0.0028985498938709497 * (seconds - 3600)) + 20);
        }

        if (seconds > 86400)
        {
            cost = (int)((0.0014274690765887499 * (seconds - 86400)) + 260);
        }

        return cost;
    }
    #endregion

    #region LEADERBOARDS
    /// <summary>
    /// Reads the leaderboard straight from the client API instead of through cloud script, so no
    /// spinner is shown; on failure only the no-connection screen appears and onError is called
    /// without details.
    /// </summary>
    public static void GetLeaderboard(string leaderboardId, Action<GetLeaderboardResult> onSuccess, Action onError)
    {
        var request = new GetLeaderboardRequest()
        {
            StatisticName = leaderboardId
        };

        PlayFabClientAPI.GetLeaderboard(request, result =>
        {
            onSuccess?.Invoke(result);
        }, error =>
        {
            Singleton<CNoConnection>.Instance.Show();
            onError?.Invoke();
        });
    }

    /// <summary>
    /// Runs without a spinner; the result is only written to the debug log, and a failure also
    /// shows the no-connection screen.
    /// </summary>
    public static void UpdateLeaderboard(string leaderboardId, int score)
    {
        var eventName = "updateLeaderboard";
        var args = new UpdateLeaderboardCSArgs(leaderboardId, score);
        Action<PFBaseResponse> onSuccess = result =>
        {
            Debug.Log("points updated");
        };
        Action<string> onFail = error =>
        {
            Singleton<CNoConnection>.Instance.Show();
            Debug.Log(error);
        };
        ExecuteCloudScript(eventName, args, onSuccess, onFail, false);
    }
    #endregion

    #region DAILY_MISSIONS
    /// <summary>
    /// Cache of the "daily_missions" player data. It is loaded on first use, changed in memory by
    /// SetAmount and CollectReward, saved by SyncToServer, and reloaded by ResetToLocal.
    /// </summary>
    static DailyMissions _dailyMissions;
    
    public static List<DailyMission_Model> GetDailyMissions()
    {
        if(_dailyMissions == null)
        {
            var raw = PFPlayerData.GetFromPlayerData("daily_missions");
            _dailyMissions = JsonUtility.FromJson<DailyMissions>(raw);
        }
        
        return _dailyMissions.Missions;
    }
    
    /// <summary>
    /// Adds progress to one mission, identified by id. The amount may go past the total; for
    /// example, 8 of 10 plus 5 gives 13 and marks the mission complete. Complete missions are left
    /// unchanged. With onlyLocal set, nothing is saved until SyncToServer runs, such as through the
    /// DailyEvents save notification.
    /// </summary>
    public static void SetAmount(string id, int amount, bool onlyLocal = false)
    {
        if(_dailyMissions == null) GetDailyMissions();
        
        var mission = _dailyMissions.Missions.Where(x => x.Id == id).FirstOrDefault();
        if (!mission.IsComplete && mission.Amount < mission.Total)
        {
            mission.Amount += amount;

            if(mission.Amount >= mission.Total)
            {
                mission.IsComplete = true;
            }
            
            if (!onlyLocal)
            {
                SyncToServer();
            }
        }
    }

    /// <summary>
    /// Serializes the whole cached mission list and saves it with SetPlayerData and the true flag.
    /// </summary>
    public static void SyncToServer()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("daily_missions", JsonUtility.ToJson(_dailyMissions));
        PFPlayerData.SetPlayerData(data, true);
    }
    
    /// <summary>
    /// Replaces the cache with the stored player data, which drops any progress made only in memory
    /// since the last sync.
    /// </summary>
    public static void ResetToLocal()
    {
        var raw = PFPlayerData.GetFromPlayerData("daily_missions");
        _dailyMissions = JsonUtility.FromJson<DailyMissions>(raw);
    }

    /// <summary>
    /// Only a complete, uncollected mission triggers the server call; any other state returns
    /// without invoking either callback. On success the reward is applied locally and the mission
    /// is flagged, both before the sync, so the saved data already shows it as collected.
    /// </summary>
    public static void CollectReward(string id, Action<MRewardResult> onSuccess, Action<string> onFail)
    {
        if(_dailyMissions == null) GetDailyMissions();
        
        var mission = _dailyMissions.Missions.Where(x => x.Id == id).FirstOrDefault();
        if (!mission.IsCollected && mission.IsComplete)
        {
            var args = new CollectRewardCSArgs(json: JsonUtility.ToJson(mission.Reward));
            ExecuteCloudScript("collectReward", args, baseResponse =>
            {
                AddRewardLocal(mission.Reward);
                mission.IsCollected = true;
                
                SyncToServer();
                
                onSuccess.Invoke(mission.Reward);
            }, onFail);
        }
    }
    
    #endregion

    #region EVENTS

    /// <summary>
    /// Cache of the "events" player data holding play counts per event. It stays null while no
    /// stored value exists, so GetEvents tries to load it again on each call.
    /// </summary>
    private static Events _events;

    public static Events GetEvents()
    {
        if (_events == null)
        {
            var raw = PFPlayerData.GetFromPlayerData("events");
            if (!string.IsNullOrEmpty(raw))
            {
                _events = JsonUtility.FromJson<Events>(raw);
            }
        }

        return _events;
    }

    public static int GetPlays(int id)
    {
        // With no cached events the null-conditional gives null, and GetPlays returns 0.
        var ev = GetEvents()?.EventPlays.Where(x => x.Id == id).FirstOrDefault();
        if (ev != null)
        {
            return ev.Plays;
        }

        return 0;
    }

    /// <summary>
    /// Adds one play to the event with this id, creating it at 1 play if it is missing, and
    /// overwrites its End value before saving. The null check reads the field directly instead of
    /// going through GetEvents, so if nothing has loaded the cache yet, a new list holding only
    /// this event is what gets saved.
    /// </summary>
    public static void UpdateEvent(int id, string end)
    {
        if (_events == null)
        {
            _events = new Events();
            _events.EventPlays = new List<PlayerEvent_Model>();
            _events.EventPlays.Add(new PlayerEvent_Model
            {
                Id = id,
                Plays = 1,
                End = end
            });
            Debug.Log("new event " + id);
        }
        else
        {
            var ev = _events.EventPlays.Where(x => x.Id == id).FirstOrDefault();
            if (ev != null)
            {
                ev.Plays++;
                ev.End = end;
                Debug.Log("updated event " + id);
            }
            else
            {
                _events.EventPlays.Add(new PlayerEvent_Model
                {
                    Id = id,
                    Plays = 1,
                    End = end
                });
                Debug.Log("new event " + id);
            }
        }
        SyncEventToServer();
    }

    /// <summary>
    /// Saves with the plain SetPlayerData overload, without the true flag the mission and hammer
    /// saves pass.
    /// </summary>
    private static void SyncEventToServer()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("events", JsonUtility.ToJson(_events));
        PFPlayerData.SetPlayerData(data);
    }

    #endregion

    public static int GetPlayerHealth()
    {
        var level = Singleton<PFUserLevelController>.Instance.CurrentLevel;
        var tiers = JsonUtility.FromJson<LevelsData>(PFGameData.GetFromTitleData("level_tiers"));
        // The player level starts at 1 and the list starts at 0, so level 1 reads Levels[0]; for
        // example, level 5 reads Levels[4].
        return tiers.Levels[level - 1].PlayerLife;
    }

    #region OFFERS
    /// <summary>
    /// Reports the first segment not named "All", or an empty string when there is none or the
    /// request fails, so the callback is called once on every path.
    /// </summary>
    public static void GetPlayerSegment(Action<string> callback)
    {
        var request = new GetPlayerSegmentsRequest();
        PlayFabClientAPI.GetPlayerSegments(request,
            result =>
        {
            var segment = result.Segments.Where(s => s.Name != "All").FirstOrDefault();
            if (segment != null)
            {
                callback.Invoke(segment.Name);
            }
            else
            {
                callback.Invoke(string.Empty);
            }
        }, 
        error =>
        {
            callback.Invoke(string.Empty);
        });
    }
    
    /// <summary>
    /// The segment, which may be empty, is sent to the cloud function, and the returned Data is
    /// parsed as an int offer id. Failures are ignored, so callbackOfferId is not called when the
    /// request fails.
    /// </summary>
    public static void GetOfferId(Action<int> callbackOfferId)
    {
        GetPlayerSegment(segment =>
        {
            var args = new SetOfferForPlayerCSArgs(segment);
            ExecuteCloudScript("getOfferForPlayer",
                args,
                result =>
                {
                    callbackOfferId.Invoke(int.Parse(result.Data));
                },
                error => { },
                false
            );
        });
    }

    #endregion
}
