// Stand-in for the PlayFab title's server side: every player's account, user data, inventory,
// virtual currencies, statistics and tags, kept in one JSON file in the folder that the setting
// PLAYFAB_DATA_PATH names (default: <temp>/PlayFabStandIn), loaded lazily and saved after each
// change, so that a second start is the returning player; and the title's content (catalogs,
// title data, server settings) read from the JSON files embedded from stubs/PlayFab/Content/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.Internal
{
    public class PlayerState
    {
        public string PlayFabId;
        public DateTime Created;
        /// <summary>Start of the player's last session; the first session of a new day renews the daily missions.</summary>
        public DateTime LastLogin;
        public string DisplayName;
        public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public Dictionary<string, int> Currencies = new Dictionary<string, int>();
        /// <summary>Start of the current recharge period of each rechargeable currency.</summary>
        public Dictionary<string, DateTime> RechargeFrom = new Dictionary<string, DateTime>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public List<string> Tags = new List<string>();
    }

    public class ServerState
    {
        public Dictionary<string, string> Devices = new Dictionary<string, string>();
        public Dictionary<string, PlayerState> Players = new Dictionary<string, PlayerState>();
    }

    /// <summary>A refusal: answered as a PlayFabError by the client API, as {Error} by cloud script.</summary>
    public class PlayFabException : Exception
    {
        public readonly PlayFabErrorCode Code;

        public PlayFabException(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    public static class PlayFabServer
    {
        private static ServerState s_State;
        private static string s_LoggedIn;
        private static Random s_Random = new Random(0);

        /// <summary>Tests may move the server's clock forward (chest timers, energy recharge).</summary>
        public static TimeSpan ClockOffset = TimeSpan.Zero;

        public static DateTime Now => DateTime.UtcNow + ClockOffset;

        /// <summary>Drops the in-memory state and the session; the next call reloads from the current PLAYFAB_DATA_PATH.</summary>
        public static void Reset()
        {
            s_State = null;
            s_LoggedIn = null;
            ClockOffset = TimeSpan.Zero;
            s_Random = new Random(0);
        }

        public static string DataFolder
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLAYFAB_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "PlayFabStandIn") : path;
            }
        }

        private static string StateFile => Path.Combine(DataFolder, "playfab_state.json");

        internal static ServerState State
        {
            get
            {
                if (s_State == null)
                    s_State = File.Exists(StateFile)
                        ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(StateFile), JsonWrapper.Settings)
                        : new ServerState();
                return s_State;
            }
        }

        internal static void Save()
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(StateFile, JsonConvert.SerializeObject(State, Formatting.Indented, JsonWrapper.Settings));
        }

        /// <summary>Forgets unsaved changes (after a refusal) by reloading from the file.</summary>
        internal static void Discard()
        {
            s_State = null;
        }

        internal static bool IsLoggedIn => s_LoggedIn != null;

        internal static PlayerState Player
        {
            get
            {
                if (s_LoggedIn == null || !State.Players.TryGetValue(s_LoggedIn, out var player))
                    throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                return player;
            }
        }

        internal static LoginResult LoginWithDevice(string deviceId, bool create)
        {
            if (string.IsNullOrEmpty(deviceId))
                throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Invalid input parameters: device id is required");
            var created = false;
            if (!State.Devices.TryGetValue(deviceId, out var id))
            {
                if (!create) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
                id = NewId();
                State.Devices[deviceId] = id;
                State.Players[id] = NewPlayer(id);
                created = true;
            }
            s_LoggedIn = id;
            // Here the login itself runs resetDailyData when the last login fell on an earlier UTC
            // date of the server clock.
            if (Player.LastLogin.Date < Now.Date) CloudScript.Execute(Player, "resetDailyData", null);
            Player.LastLogin = Now;
            return new LoginResult { PlayFabId = id, NewlyCreated = created };
        }

        /// <summary>A new account: the currencies' initial deposits and the starter items from Server.json.</summary>
        private static PlayerState NewPlayer(string id)
        {
            var player = new PlayerState { PlayFabId = id, Created = Now, LastLogin = Now };
            foreach (var pair in (JObject)Server["Currencies"])
                player.Currencies[pair.Key] = (int)pair.Value["Initial"];
            foreach (var itemId in Server["StarterItems"].ToObject<string[]>())
                GrantItem(player, "Hammers", itemId);
            return player;
        }

        internal static string NewId()
        {
            // Ids come from a Random seeded with 0, so each process start and each Reset gives the
            // same sequence of ids, unlike PlayFab's.
            lock (s_Random) return s_Random.Next().ToString("X8") + s_Random.Next().ToString("X8");
        }

        internal static int Range(int min, int maxInclusive)
        {
            lock (s_Random) return s_Random.Next(min, maxInclusive + 1);
        }

        internal static double Roll()
        {
            lock (s_Random) return s_Random.NextDouble();
        }

        // ---- currencies -------------------------------------------------------------------

        /// <summary>Brings rechargeable currencies up to date: one unit per energy_recharge_rate seconds up to RechargeMax.</summary>
        internal static void Recharge(PlayerState player)
        {
            var now = Now;
            foreach (var pair in (JObject)Server["Currencies"])
            {
                var max = (int?)pair.Value["RechargeMax"];
                if (max == null) continue;
                // One rate, energy_recharge_rate from title data in seconds per unit, serves every
                // rechargeable currency; PlayFab instead sets a per-day RechargeRate on each
                // currency.
                var rate = RechargeSeconds;
                player.Currencies.TryGetValue(pair.Key, out var balance);
                if (!player.RechargeFrom.TryGetValue(pair.Key, out var from) || balance >= max)
                {
                    player.RechargeFrom[pair.Key] = now;
                    continue;
                }
                var ticks = (int)((now - from).TotalSeconds / rate);
                if (ticks <= 0) continue;
                player.Currencies[pair.Key] = Math.Min(max.Value, balance + ticks);
                player.RechargeFrom[pair.Key] = player.Currencies[pair.Key] >= max ? now : from.AddSeconds(ticks * rate);
            }
        }

        internal static int RechargeSeconds => int.Parse(TitleData["energy_recharge_rate"]);

        internal static Dictionary<string, VirtualCurrencyRechargeTime> RechargeTimes(PlayerState player)
        {
            var times = new Dictionary<string, VirtualCurrencyRechargeTime>();
            foreach (var pair in (JObject)Server["Currencies"])
            {
                var max = (int?)pair.Value["RechargeMax"];
                if (max == null) continue;
                var next = player.Currencies[pair.Key] >= max ? Now : player.RechargeFrom[pair.Key].AddSeconds(RechargeSeconds);
                times[pair.Key] = new VirtualCurrencyRechargeTime
                {
                    RechargeMax = max.Value,
                    SecondsToRecharge = Math.Max(0, (int)Math.Ceiling((next - Now).TotalSeconds))
                };
            }
            return times;
        }

        internal static int AddCurrency(PlayerState player, string code, int amount)
        {
            if (!player.Currencies.ContainsKey(code))
                throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Unknown virtual currency " + code);
            Recharge(player);
            if (player.Currencies[code] + amount < 0)
                throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: not enough " + code);
            return player.Currencies[code] += amount;
        }

        // ---- inventory ----------------------------------------------------------------------

        internal static CatalogItem CatalogItem(string version, string itemId)
        {
            var item = Catalog(version).FirstOrDefault(i => i.ItemId == itemId);
            if (item == null)
                throw new PlayFabException(PlayFabErrorCode.ItemNotFound, $"Item {itemId} not found in catalog {version}");
            return item;
        }

        /// <summary>Grants a catalog item: hammers stack (RemainingUses); other items get their own instance.</summary>
        internal static ItemInstance GrantItem(PlayerState player, string version, string itemId, Dictionary<string, string> customData = null)
        {
            var item = CatalogItem(version, itemId);
            // Only ItemClass "hammer" stacks, with one use per grant; PlayFab decides stacking and
            // uses from the catalog item's stackable and consumable settings instead.
            var stacked = item.ItemClass == "hammer"
                ? player.Inventory.FirstOrDefault(i => i.ItemId == itemId && i.ItemClass == item.ItemClass)
                : null;
            if (stacked != null)
            {
                stacked.RemainingUses += 1;
                stacked.UsesIncrementedBy = 1;
                return stacked;
            }
            var instance = new ItemInstance
            {
                ItemId = itemId,
                ItemInstanceId = NewId(),
                ItemClass = item.ItemClass,
                CatalogVersion = version,
                DisplayName = item.DisplayName,
                PurchaseDate = Now,
                RemainingUses = item.ItemClass == "hammer" ? 1 : (int?)null,
                UsesIncrementedBy = item.ItemClass == "hammer" ? 1 : (int?)null,
                CustomData = customData ?? new Dictionary<string, string>()
            };
            player.Inventory.Add(instance);
            return instance;
        }

        // ---- user data ------------------------------------------------------------------------

        internal static string GetData(PlayerState player, string key)
        {
            return player.Data.TryGetValue(key, out var record) ? record.Value : null;
        }

        internal static void SetData(PlayerState player, string key, string value)
        {
            if (value == null)
            {
                player.Data.Remove(key);
                return;
            }
            if (!player.Data.TryGetValue(key, out var record))
                player.Data[key] = record = new UserDataRecord { Permission = UserDataPermission.Private };
            record.Value = value;
        }

        // ---- title content --------------------------------------------------------------------

        private static Dictionary<string, string> s_TitleData;
        private static JObject s_Server;
        private static readonly Dictionary<string, List<CatalogItem>> s_Catalogs = new Dictionary<string, List<CatalogItem>>();

        private static JToken Content(string name)
        {
            var assembly = typeof(PlayFabServer).Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name + ".json"));
            if (resource == null) return null;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                return JToken.Parse(reader.ReadToEnd());
        }

        /// <summary>Content JSON may hold a nested object where PlayFab holds JSON text; this gives the text.</summary>
        private static string Text(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null
                : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        /// <summary>Title data (Content/TitleData.json): every value as PlayFab holds it, a string.</summary>
        internal static Dictionary<string, string> TitleData
        {
            get
            {
                if (s_TitleData == null)
                    s_TitleData = ((JObject)Content("TitleData")).Properties().ToDictionary(p => p.Name, p => Text(p.Value));
                return s_TitleData;
            }
        }

        /// <summary>Server-only settings (Content/Server.json): currencies, starter items, daily missions.</summary>
        internal static JObject Server => s_Server ?? (s_Server = (JObject)Content("Server"));

        /// <summary>A catalog version (Content/Catalog_VERSION.json); unknown versions are refused.</summary>
        internal static List<CatalogItem> Catalog(string version)
        {
            if (!s_Catalogs.TryGetValue(version ?? string.Empty, out var items))
            {
                var content = Content("Catalog_" + version) as JArray;
                if (content == null)
                    throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Unknown catalog version " + version);
                items = content.Select(t =>
                {
                    var item = new CatalogItem
                    {
                        ItemId = (string)t["ItemId"],
                        ItemClass = (string)t["ItemClass"],
                        CatalogVersion = version,
                        DisplayName = (string)t["DisplayName"],
                        VirtualCurrencyPrices = t["VirtualCurrencyPrices"]?.ToObject<Dictionary<string, uint>>(),
                        CustomData = Text(t["CustomData"])
                    };
                    return item;
                }).ToList();
                s_Catalogs[version] = items;
            }
            return items;
        }

        /// <summary>A deep copy, so that the game never holds the server's own objects.</summary>
        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, JsonWrapper.Settings), JsonWrapper.Settings);
        }
    }
}
