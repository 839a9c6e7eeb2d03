// Stand-in for the title's cloud script (the server functions that ExecuteCloudScript runs by
// name): one plain C# function per name that the game calls, each changing the player's state on
// the in-process server as the game's client code expects, and answering FunctionResult as the
// JSON object {Error, Data} that the game's PFBaseResponse reads (Data is JSON text); a refusal
// answers a non-empty Error and leaves the state unchanged. Game constants used here: GameMode
// CLASSIC = 1 and BOSS = 4, LevelDifficulty NORMAL = 1, world progress State 1 = open.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.Internal
{
    public static class CloudScript
    {
        private delegate object Function(PlayerState player, JObject args);

        private static readonly Dictionary<string, Function> Functions = new Dictionary<string, Function>
        {
            { "getUtcTime", (p, a) => Stamp(PlayFabServer.Now) },
            { "newPlayer", NewPlayer },
            { "resetDailyData", (p, a) => SetData(p, "daily_missions", FreshDailyMissions()) },
            { "rechargeEnergy", RechargeEnergy },
            { "completeOfferPurchase", (p, a) => { ApplyCounters(p, Arg<JArray>(a, "Counters")); return RequestReward(p, Arg<JObject>(a, "Request"), null); } },
            { "giveReward", (p, a) => RequestReward(p, Arg<JObject>(a, "Request"), null) },
            { "grantItem", GrantItem },
            { "grantHammer", (p, a) => Copy(PlayFabServer.GrantItem(p, "Hammers", Arg<string>(a, "HammerId"))) },
            { "grantRandomHammer", (p, a) => Copy(PlayFabServer.GrantItem(p, "Hammers", Pick(PlayFabServer.Catalog("Hammers").Where(i => i.ItemClass == "hammer").Select(i => i.ItemId)))) },
            { "unlockLevel", UnlockLevel },
            { "unlockWorld", UnlockWorld },
            { "getTierReward", GetTierReward },
            { "updateCurrentParts", UpdateCurrentParts },
            { "levelStarted", LevelStarted },
            { "handleGameOver", HandleGameOver },
            { "grantChest", (p, a) => Copy(GrantChest(p, Arg<int>(a, "Type"), Arg<int>(a, "Order"), false)) },
            { "grantAndStartOpeningChest", (p, a) => Copy(GrantChest(p, Arg<int>(a, "Type"), Arg<int>(a, "Order"), true)) },
            { "startOpeningChest", StartOpeningChest },
            { "openChest", OpenChest },
            { "speedupChest", (p, a) => SpeedupChest(p, a) },
            { "grantAndSpeedupChest", (p, a) => { Pay(p, Arg<JObject>(a, "Cost")); return ChestReward(p, CatalogChest(Arg<JObject>(a, "Chest")), null, 0); } },
            { "speedupChestAndGrantChest", SpeedupChestAndGrantChest },
            { "updateLeaderboard", UpdateLeaderboard },
            { "collectReward", CollectReward },
            { "getOfferForPlayer", GetOfferForPlayer },
            { "setPlayerTag", (p, a) => { var tag = TagArg(a); if (!p.Tags.Contains(tag)) p.Tags.Add(tag); return string.Empty; } },
            { "removePlayerTag", (p, a) => { p.Tags.Remove(TagArg(a)); return string.Empty; } },
        };

        internal static ExecuteCloudScriptResult Execute(PlayerState player, string name, object parameter)
        {
            var answer = new ExecuteCloudScriptResult();
            if (name == null || !Functions.TryGetValue(name, out var function))
            {
                answer.Error = new ScriptExecutionError { Message = "CloudScriptNotFound: no function named " + name + " was found to execute" };
                return answer;
            }
            var args = parameter == null ? new JObject() : JToken.Parse(JsonWrapper.SerializeObject(parameter)) as JObject ?? new JObject();
            JsonObject result;
            try
            {
                var data = function(player, args);
                result = data as JsonObject ?? new JsonObject { { "Data", data as string ?? JsonWrapper.SerializeObject(data) } };
                if (!result.ContainsKey("Error")) result["Error"] = null;
            }
            catch (PlayFabException e)
            {
                PlayFabServer.Discard();
                result = new JsonObject { { "Error", e.Message }, { "Data", null } };
            }
            catch (Exception e)
            {
                // A function that throws (bad arguments) answers as PlayFab does: no FunctionResult, an Error.
                PlayFabServer.Discard();
                answer.Error = new ScriptExecutionError { Message = "JavascriptException: " + e.Message };
                return answer;
            }
            answer.FunctionResult = result;
            return answer;
        }

        // ---- helpers --------------------------------------------------------------------------

        private static PlayFabException Refuse(string message) => new PlayFabException(PlayFabErrorCode.InvalidParams, message);

        /// <summary>An argument by its field name in the game's *CSArgs class; the default when absent.</summary>
        private static T Arg<T>(JObject args, string name)
        {
            var token = args[name];
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
        }

        /// <summary>The tag of setPlayerTag/removePlayerTag (F_Param&lt;string&gt;.Value).</summary>
        private static string TagArg(JObject args)
        {
            var tag = Arg<string>(args, "Value");
            if (string.IsNullOrEmpty(tag)) throw Refuse("No tag given");
            return tag;
        }

        private static string Stamp(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss.fff");

        private static T Copy<T>(T value) => PlayFabServer.Copy(value);

        private static string Pick(IEnumerable<string> options)
        {
            var list = options.Where(o => !string.IsNullOrEmpty(o)).ToList();
            return list.Count == 0 ? null : list[PlayFabServer.Range(0, list.Count - 1)];
        }

        private static string SetData(PlayerState player, string key, object value)
        {
            var text = value as string ?? JsonWrapper.SerializeObject(value);
            PlayFabServer.SetData(player, key, text);
            return text;
        }

        private static JToken Data(PlayerState player, string key)
        {
            var text = PlayFabServer.GetData(player, key);
            return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
        }

        private static JArray Worlds => (JArray)JObject.Parse(PlayFabServer.TitleData["worlds_info"])["Worlds"];

        private static JObject WorldDef(int worldId)
        {
            return (JObject)Worlds.FirstOrDefault(w => (int)w["WorldId"] == worldId) ?? throw Refuse("Unknown world " + worldId);
        }

        private static JObject Progress(PlayerState player)
        {
            return Data(player, "progress") as JObject ?? throw Refuse("The player has no progress");
        }

        private static JObject WorldProgress(JObject progress, int worldId)
        {
            return (JObject)progress["WorldProgresses"]?.FirstOrDefault(w => (int)w["WorldId"] == worldId);
        }

        private static JArray Array(JObject obj, string key)
        {
            if (!(obj[key] is JArray array)) obj[key] = array = new JArray();
            return array;
        }

        /// <summary>Adds to a part ("parts": [{K, A}]); a negative amount beyond what is held is refused.</summary>
        private static void AddParts(PlayerState player, string part, int amount)
        {
            var parts = Data(player, "parts") as JArray ?? new JArray();
            var entry = parts.FirstOrDefault(x => (string)x["K"] == part);
            if (entry == null) parts.Add(entry = new JObject { ["K"] = part, ["A"] = 0 });
            if ((int)entry["A"] + amount < 0) throw Refuse("Not enough " + part);
            entry["A"] = (int)entry["A"] + amount;
            SetData(player, "parts", parts.ToString(Formatting.None));
        }

        /// <summary>Takes an MCost {HA, SO, P: [{K, A}]}; refused when the player can't pay it all.</summary>
        private static void Pay(PlayerState player, JObject cost)
        {
            if (cost == null) return;
            foreach (var code in new[] { "HA", "SO" })
                if ((int?)cost[code] > 0) PlayFabServer.AddCurrency(player, code, -(int)cost[code]);
            if (cost["P"] is JArray parts)
                foreach (var part in parts)
                    if ((int)part["A"] > 0) AddParts(player, (string)part["K"], -(int)part["A"]);
        }

        /// <summary>Applies MCounters [{Type, Amount, ShouldAdd}] to the "counters" user data as the client does.</summary>
        private static void ApplyCounters(PlayerState player, JArray counters)
        {
            if (counters == null) return;
            var all = Data(player, "counters") as JObject ?? new JObject();
            foreach (var counter in counters)
            {
                var type = (string)counter["Type"];
                var amount = (string)counter["Amount"];
                if (all[type] != null && (bool?)counter["ShouldAdd"] == true)
                    amount = (int.Parse((string)all[type]) + int.Parse(amount)).ToString();
                all[type] = amount;
            }
            SetData(player, "counters", all.ToString(Formatting.None));
        }

        // ---- rewards (MRewardResult {HA, SO, P: [{K, A}], H: [ItemInstance]}) ---------------------

        private static JObject NewReward() => new JObject { ["HA"] = 0, ["SO"] = 0, ["P"] = new JArray(), ["H"] = new JArray() };

        private static void GiveCurrency(PlayerState player, JObject reward, string code, int amount)
        {
            if (amount <= 0) return;
            PlayFabServer.AddCurrency(player, code, amount);
            reward[code] = (int)reward[code] + amount;
        }

        private static void GivePart(PlayerState player, JObject reward, string part, int amount)
        {
            if (amount <= 0 || part == null) return;
            AddParts(player, part, amount);
            ((JArray)reward["P"]).Add(new JObject { ["K"] = part, ["A"] = amount });
        }

        /// <summary>
        /// Parts from a spec "NAMExAMOUNT" (e.g. "partsx10"): NAME is a world's part, else the parts go to
        /// the given world, else to a random open world (parts count only for open worlds).
        /// </summary>
        private static void GiveParts(PlayerState player, JObject reward, string spec, int? worldId)
        {
            if (string.IsNullOrEmpty(spec)) return;
            var cut = spec.LastIndexOf('x');
            if (cut < 0 || !int.TryParse(spec.Substring(cut + 1), out var amount)) throw Refuse("Bad parts spec " + spec);
            var name = spec.Substring(0, cut);
            var part = Worlds.Select(w => (string)w["Part"]).FirstOrDefault(k => k == name);
            if (part == null)
            {
                var progress = Data(player, "progress");
                var open = Worlds.Where(w => (int?)progress?["WorldProgresses"]?.FirstOrDefault(x => (int)x["WorldId"] == (int)w["WorldId"])?["State"] == 1).ToList();
                var world = open.FirstOrDefault(w => (int)w["WorldId"] == worldId) ?? (open.Count > 0 ? open[PlayFabServer.Range(0, open.Count - 1)] : null);
                part = (string)world?["Part"];
            }
            GivePart(player, reward, part, amount);
        }

        /// <summary>With probability `chance`, one hammer picked from the comma list `ids`.</summary>
        private static void GiveHammer(PlayerState player, JObject reward, string ids, double chance)
        {
            var id = Pick((ids ?? string.Empty).Split(','));
            if (id == null || PlayFabServer.Roll() >= chance) return;
            ((JArray)reward["H"]).Add(JToken.FromObject(Copy(PlayFabServer.GrantItem(player, "Hammers", id))));
        }

        /// <summary>Opens a Chest_Model: HA in [MinHC, MaxHC], SO in [MinSO, MaxSO] (plus the set bonus), parts, maybe a hammer.</summary>
        private static JObject ChestReward(PlayerState player, JObject chest, int? worldId, double soBonus)
        {
            var reward = NewReward();
            GiveCurrency(player, reward, "HA", PlayFabServer.Range((int)chest["MinHC"], (int)chest["MaxHC"]));
            var so = PlayFabServer.Range((int)chest["MinSO"], (int)chest["MaxSO"]);
            GiveCurrency(player, reward, "SO", so + (int)Math.Floor(so * soBonus));
            GiveParts(player, reward, (string)chest["PartsItemId"], worldId);
            GiveHammer(player, reward, (string)chest["HammersItemId"], (double?)chest["HammersProb"] ?? 0);
            return reward;
        }

        /// <summary>Grants an MRewardRequest {HA, SO, P: parts spec, H: hammer ids, HP: hammer chance}.</summary>
        private static JObject RequestReward(PlayerState player, JObject request, int? worldId)
        {
            if (request == null) throw Refuse("No reward given");
            var reward = NewReward();
            GiveCurrency(player, reward, "HA", (int?)request["HA"] ?? 0);
            GiveCurrency(player, reward, "SO", (int?)request["SO"] ?? 0);
            GiveParts(player, reward, (string)request["P"], worldId);
            GiveHammer(player, reward, (string)request["H"], (double?)request["HP"] ?? 0);
            return reward;
        }

        /// <summary>A reward wrapped as PFBaseResponse, as handleGameOver and unlockLevel nest them.</summary>
        private static JObject Wrapped(JObject reward) => new JObject { ["Error"] = null, ["Data"] = reward.ToString(Formatting.None) };

        // ---- player ---------------------------------------------------------------------------

        /// <summary>A new player's user data: progress (first world open), counters, parts, chest info, daily missions, selected hammer.</summary>
        private static object NewPlayer(PlayerState player, JObject args)
        {
            var first = true;
            var progress = new JObject
            {
                ["QueuedAttacks"] = 0,
                ["LastAttack"] = Stamp(PlayFabServer.Now),
                ["WorldProgresses"] = new JArray(Worlds.Select(w =>
                {
                    var state = first ? 1 : 0;
                    first = false;
                    return new JObject
                    {
                        ["WorldId"] = w["WorldId"], ["State"] = state, ["PartName"] = w["Part"], ["CurrentTier"] = 0,
                        ["CurrentParts"] = 0, ["NBLevels"] = 0, ["SetCompleted"] = false, ["LockedLevels"] = null,
                        ["AttackedLevels"] = null, ["UnlockedLevels"] = null, ["PlayedLevels"] = 0
                    };
                }))
            };
            var data = new Dictionary<string, string>
            {
                ["progress"] = progress.ToString(Formatting.None),
                ["counters"] = new JObject { ["lvl"] = "1", ["xp"] = "0" }.ToString(Formatting.None),
                ["parts"] = new JArray(Worlds.Select(w => new JObject { ["K"] = w["Part"], ["A"] = 0 })).ToString(Formatting.None),
                ["chest_info"] = new JObject { ["TCR"] = 0, ["LCR"] = 0, ["MCR"] = 0 }.ToString(Formatting.None),
                ["daily_missions"] = FreshDailyMissions()
            };
            var hammer = player.Inventory.FirstOrDefault(i => i.ItemClass == "hammer");
            if (hammer != null) data["selected_hammer"] = hammer.ItemInstanceId;
            foreach (var pair in data) PlayFabServer.SetData(player, pair.Key, pair.Value);
            return data;
        }

        /// <summary>DailyMissions {Missions: [{Id, Amount, Total, IsComplete, IsCollected, Reward}]} from Server.json.</summary>
        private static string FreshDailyMissions()
        {
            var missions = new JArray(PlayFabServer.Server["DailyMissions"].Select(m => new JObject
            {
                ["Id"] = m["Id"], ["Amount"] = 0, ["Total"] = m["Total"], ["IsComplete"] = false, ["IsCollected"] = false, ["Reward"] = m["Reward"]
            }));
            return new JObject { ["Missions"] = missions }.ToString(Formatting.None);
        }

        /// <summary>Fills energy (EN) to its maximum for energy_recharge_cost HA; answers {status} as EnergyPopUp reads it.</summary>
        private static object RechargeEnergy(PlayerState player, JObject args)
        {
            var cost = int.Parse(PlayFabServer.TitleData["energy_recharge_cost"]);
            PlayFabServer.Recharge(player);
            if (player.Currencies["HA"] < cost)
                return new JsonObject { { "status", false }, { "Error", "Not enough HA" }, { "Data", null } };
            PlayFabServer.AddCurrency(player, "HA", -cost);
            player.Currencies["EN"] = (int)PlayFabServer.Server["Currencies"]["EN"]["RechargeMax"];
            player.RechargeFrom["EN"] = PlayFabServer.Now;
            return new JsonObject { { "status", true }, { "Data", string.Empty } };
        }

        /// <summary>A shop item: one carrying a Reward (MShopItem) grants its currencies and answers them as giveReward does; any other item goes to the inventory.</summary>
        internal static object GrantItem(PlayerState player, JObject args)
        {
            var version = Arg<string>(args, "CatalogVersion");
            var itemId = Arg<string>(args, "ItemId");
            var item = PlayFabServer.CatalogItem(version, itemId);
            var granted = new List<ItemInstance>();
            var data = item.CustomData != null && item.CustomData.TrimStart().StartsWith("{") ? JObject.Parse(item.CustomData) : null;
            if (data?["Reward"] is JObject reward)
            {
                var result = NewReward();
                GiveCurrency(player, result, "HA", (int?)reward["HA"] ?? 0);
                GiveCurrency(player, result, "SO", (int?)reward["SO"] ?? 0);
                return result;
            }
            else
            {
                var instance = PlayFabServer.GrantItem(player, version, itemId);
                instance.Annotation = Arg<string>(args, "Annotation");
                granted.Add(Copy(instance));
            }
            return granted;
        }

        // ---- map progress ---------------------------------------------------------------------

        /// <summary>Buys a locked cell: pays, unlocks it as a CLASSIC level (or, past NBLevels, a BOSS one by chance), opens its map chest.</summary>
        private static object UnlockLevel(PlayerState player, JObject args)
        {
            var worldId = Arg<int>(args, "WorldId");
            var index = Arg<int>(args, "LevelIndex");
            var progress = Progress(player);
            var world = WorldProgress(progress, worldId) ?? throw Refuse("Unknown world " + worldId);
            var locked = Array(world, "LockedLevels");
            var cell = locked.FirstOrDefault(l => (int)l == index) ?? throw Refuse("Level " + index + " is not locked");
            Pay(player, Arg<JObject>(args, "Cost"));
            locked.Remove(cell);
            var mode = 1;
            if ((int)world["NBLevels"] >= Arg<int>(args, "NbLevels") && PlayFabServer.Roll() < Arg<double>(args, "BossProb"))
            {
                mode = 4;
                world["NBLevels"] = 0;
            }
            else world["NBLevels"] = (int)world["NBLevels"] + 1;
            var level = new JObject { ["I"] = index, ["D"] = 1, ["M"] = mode };
            Array(world, "UnlockedLevels").Add(level);
            SetData(player, "progress", progress.ToString(Formatting.None));
            var chest = Arg<JObject>(args, "ChestRewardData");
            return new JObject { ["Level"] = level, ["Reward"] = chest == null ? null : Wrapped(ChestReward(player, CatalogChest(chest), worldId, 0)) };
        }

        /// <summary>Buys a world (State 0 to 1) at its worlds_info cost, once the player's level reaches LevelNeeded.</summary>
        private static object UnlockWorld(PlayerState player, JObject args)
        {
            var worldId = Arg<int>(args, "WorldId");
            var def = WorldDef(worldId);
            var progress = Progress(player);
            var world = WorldProgress(progress, worldId) ?? throw Refuse("Unknown world " + worldId);
            if ((int)world["State"] != 0) throw Refuse("World " + worldId + " is already unlocked");
            var level = int.Parse((string)(Data(player, "counters")?["lvl"]) ?? "1");
            if (level < ((int?)def["LevelNeeded"] ?? 0)) throw Refuse("Level " + def["LevelNeeded"] + " is needed");
            Pay(player, def["Cost"] as JObject);
            world["State"] = 1;
            SetData(player, "progress", progress.ToString(Formatting.None));
            return string.Empty;
        }

        /// <summary>Pays the world's current tier in parts, grants the tier's reward and moves to the next tier.</summary>
        private static object GetTierReward(PlayerState player, JObject args)
        {
            var worldId = Arg<int>(args, "WorldId");
            var tiers = (JArray)WorldDef(worldId)["Tiers"];
            var progress = Progress(player);
            var world = WorldProgress(progress, worldId) ?? throw Refuse("Unknown world " + worldId);
            var tier = (int)world["CurrentTier"];
            Pay(player, tiers[tier]["Cost"] as JObject);
            var reward = RequestReward(player, tiers[tier]["Reward"] as JObject, worldId);
            if (tier < tiers.Count - 1) world["CurrentTier"] = tier + 1;
            world["CurrentParts"] = 0;
            SetData(player, "progress", progress.ToString(Formatting.None));
            return reward;
        }

        private static object UpdateCurrentParts(PlayerState player, JObject args)
        {
            var progress = Progress(player);
            var world = WorldProgress(progress, Arg<int>(args, "WorldId")) ?? throw Refuse("Unknown world");
            world["CurrentParts"] = Arg<int>(args, "CurrentParts");
            SetData(player, "progress", progress.ToString(Formatting.None));
            return string.Empty;
        }

        /// <summary>Takes the level's energy cost and, as the client does, takes the level off the attacked or unlocked cells.</summary>
        private static object LevelStarted(PlayerState player, JObject args)
        {
            var dto = Arg<JObject>(args, "Dto") ?? throw Refuse("No level given");
            var energy = (int?)dto["EnergyCost"] ?? 0;
            if (energy > 0) PlayFabServer.AddCurrency(player, "EN", -energy);
            var progress = Data(player, "progress") as JObject;
            // An event's level (an EventDTO, with its EventId) is no map cell.
            var world = progress == null || dto["EventId"] != null ? null : WorldProgress(progress, (int?)dto["WorldId"] ?? 0);
            if (world != null)
            {
                var index = (int?)dto["LevelIndex"] ?? 0;
                var attacked = Array(world, "AttackedLevels").FirstOrDefault(l => (int)l["I"] == index);
                if (attacked != null) attacked.Remove();
                else
                {
                    // As the game counts it: a cell is played once, as it leaves the open cells; a replay counts nothing.
                    var open = Array(world, "UnlockedLevels").Where(l => (int)l["I"] == index).ToList();
                    open.ForEach(l => l.Remove());
                    if (open.Count > 0) world["PlayedLevels"] = (int)world["PlayedLevels"] + 1;
                }
                SetData(player, "progress", progress.ToString(Formatting.None));
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores the level's counters (lvl, xp …); a won game opens the game-over chest (SO plus the set
        /// bonus), and a level gained opens the level-up chest: {gameOverReward, levelUpReward} as PFBaseResponses.
        /// </summary>
        private static object HandleGameOver(PlayerState player, JObject args)
        {
            var dto = Arg<JObject>(args, "Dto") ?? throw Refuse("No level given");
            var oldLevel = int.Parse((string)(Data(player, "counters")?["lvl"]) ?? "1");
            ApplyCounters(player, Arg<JArray>(args, "Counters"));
            var newLevel = int.Parse((string)(Data(player, "counters")?["lvl"]) ?? "1");
            var gameOverChest = Arg<JObject>(args, "GameOverChest");
            var levelUpChest = Arg<JObject>(args, "LevelUpChest");
            var gameOver = Arg<bool>(args, "Won") && gameOverChest != null
                ? ChestReward(player, CatalogChest(gameOverChest), (int?)dto["WorldId"], Arg<double>(args, "Bonus"))
                : NewReward();
            var levelUp = newLevel > oldLevel && levelUpChest != null
                ? Wrapped(ChestReward(player, CatalogChest(levelUpChest), (int?)dto["WorldId"], 0)) : null;
            return new JObject { ["gameOverReward"] = Wrapped(gameOver), ["levelUpReward"] = levelUp };
        }

        // ---- chests (ItemClass "shop_chest", CustomData {Order, TimeOpened: ms since 1970}) ----------

        private const string ChestClass = "shop_chest";

        /// <summary>The catalog's own Chest_Model for a chest the client names, so the client can't make up a chest.</summary>
        private static JObject CatalogChest(JObject chest)
        {
            var name = (string)chest?["Name"];
            var item = PlayFabServer.Catalog("Chests").FirstOrDefault(i => i.ItemClass == ChestClass
                && string.Equals((string)JObject.Parse(i.CustomData)["Name"], name, StringComparison.OrdinalIgnoreCase));
            return item == null ? throw Refuse("Unknown chest " + name) : JObject.Parse(item.CustomData);
        }

        private static ItemInstance Chest(PlayerState player, string instanceId)
        {
            return player.Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId && i.ItemClass == ChestClass)
                ?? throw Refuse("Chest " + instanceId + " not found");
        }

        private static JObject ChestModel(ItemInstance chest) => JObject.Parse(PlayFabServer.CatalogItem("Chests", chest.ItemId).CustomData);

        private static string Millis(DateTime time) => ((long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();

        private static void StartOpening(PlayerState player, ItemInstance chest)
        {
            if (player.Inventory.Any(i => i.ItemClass == ChestClass && i.CustomData != null
                                          && i.CustomData.TryGetValue("TimeOpened", out var t) && !string.IsNullOrEmpty(t)))
                throw Refuse("Another chest is already opening");
            chest.CustomData["TimeOpened"] = Millis(PlayFabServer.Now);
        }

        /// <summary>A chest of the type (its "Chests" ItemId) in the given slot, maybe already opening.</summary>
        private static ItemInstance GrantChest(PlayerState player, int type, int order, bool startOpening)
        {
            var chest = PlayFabServer.GrantItem(player, "Chests", type.ToString(), new Dictionary<string, string> { ["Order"] = order.ToString() });
            if (startOpening) StartOpening(player, chest);
            return chest;
        }

        private static object StartOpeningChest(PlayerState player, JObject args)
        {
            var chest = Chest(player, Arg<string>(args, "InstanceId"));
            if (chest.CustomData.ContainsKey("TimeOpened")) throw Refuse("The chest is already opening");
            StartOpening(player, chest);
            return Copy(chest);
        }

        /// <summary>Opens an owned chest whose time has run (5 s grace), or, with no instance id, the named chest itself.</summary>
        private static object OpenChest(PlayerState player, JObject args)
        {
            var instanceId = Arg<string>(args, "InstanceId");
            if (string.IsNullOrEmpty(instanceId)) return ChestReward(player, CatalogChest(Arg<JObject>(args, "Chest")), null, 0);
            var chest = Chest(player, instanceId);
            var model = ChestModel(chest);
            chest.CustomData.TryGetValue("TimeOpened", out var opened);
            if (string.IsNullOrEmpty(opened)) throw Refuse("The chest is not opening");
            var ready = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(double.Parse(opened)).AddMinutes((int)model["Time"]);
            if ((ready - PlayFabServer.Now).TotalSeconds >= 5) throw Refuse("The chest is not ready yet");
            player.Inventory.Remove(chest);
            return ChestReward(player, model, null, 0);
        }

        /// <summary>Pays the speed-up cost (HA), opens the chest at once.</summary>
        private static JObject SpeedupChest(PlayerState player, JObject args)
        {
            var chest = Chest(player, Arg<string>(args, "InstanceId"));
            Pay(player, Arg<JObject>(args, "Cost"));
            player.Inventory.Remove(chest);
            return ChestReward(player, ChestModel(chest), null, 0);
        }

        /// <summary>Speeds up and opens a chest and puts a new chest of the given type in its slot: SpeedUpAndGrant_Model {Reward, Granted}.</summary>
        private static object SpeedupChestAndGrantChest(PlayerState player, JObject args)
        {
            var reward = SpeedupChest(player, args);
            var granted = GrantChest(player, Arg<int>(args, "Type"), Arg<int>(args, "Order"), false);
            return new JObject { ["Reward"] = reward, ["Granted"] = JToken.FromObject(Copy(granted)) };
        }

        // ---- events, daily missions, offers ------------------------------------------------------

        /// <summary>Keeps the player's best score in the event's statistic (GetLeaderboard ranks by it).</summary>
        private static object UpdateLeaderboard(PlayerState player, JObject args)
        {
            var id = Arg<string>(args, "LeaderboardId");
            if (string.IsNullOrEmpty(id)) throw Refuse("No leaderboard given");
            var score = Arg<int>(args, "Score");
            player.Statistics[id] = player.Statistics.TryGetValue(id, out var best) ? Math.Max(best, score) : score;
            return string.Empty;
        }

        /// <summary>Grants a daily mission's reward, an MRewardResult as JSON text: currencies, parts and hammers by id.</summary>
        private static object CollectReward(PlayerState player, JObject args)
        {
            var json = Arg<string>(args, "Json");
            if (string.IsNullOrEmpty(json)) throw Refuse("No reward given");
            var asked = JObject.Parse(json);
            var reward = NewReward();
            GiveCurrency(player, reward, "HA", (int?)asked["HA"] ?? 0);
            GiveCurrency(player, reward, "SO", (int?)asked["SO"] ?? 0);
            foreach (var part in asked["P"] as JArray ?? new JArray())
                GivePart(player, reward, (string)part["K"], (int)part["A"]);
            foreach (var hammer in asked["H"] as JArray ?? new JArray())
                GiveHammer(player, reward, (string)hammer["ItemId"], 1);
            return reward;
        }

        /// <summary>The index in the "offers" title data of the offer for the player's segment (Server.json SegmentOffers, else 0).</summary>
        private static object GetOfferForPlayer(PlayerState player, JObject args)
        {
            var segment = Arg<string>(args, "Segment") ?? string.Empty;
            var offers = JArray.Parse(PlayFabServer.TitleData["offers"]);
            var index = (int?)PlayFabServer.Server["SegmentOffers"]?[segment] ?? 0;
            if (index >= offers.Count) throw Refuse("No offer for segment " + segment);
            return index.ToString();
        }
    }
}
