/*
 * Keeps one static, in-memory copy of the signed-in player's PlayFab state: currency balances and
 * recharge times, inventory items, key/value player data, account info, and a dictionary of string
 * counters. Each Load method fetches its part from PlayFab when online, replaces the cached field,
 * mirrors it to a local file when offline use is enabled, and raises the matching static event;
 * when offline it reads that local file instead. Mutating helpers edit the cache directly, and
 * some of them also send the change to PlayFab. Counters are stored inside player data under the
 * "counters" key and are uploaded through a pending-upload count that chains each upload after the
 * previous one's callback. The inventory, currency and player-data accessors dereference fields
 * that stay null until the matching load has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.Json;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Every member is static, so all callers share the same player state.
/// </summary>
public class PFPlayerData : Loggable {
	/// <summary>
	/// Each event is null-checked before it is raised, so subscribing is optional.
	/// OnPlayerDataChanged fires once per key at the start of SetPlayerData, before the local cache
	/// or the server is touched.
	/// </summary>
	public static Action OnCurrencyBalanceChanged;
	public static Action OnInventoryLoaded;
	public static Action OnPlayerDataLoaded;
	public static Action<string> OnPlayerDataChanged;
	public static Action OnAccountInfoLoaded;
	private static string _playerId = string.Empty;
	/// <summary>
	/// Keyed by currency code. The indexer throws KeyNotFoundException for a code that was not in
	/// the last loaded inventory.
	/// </summary>
	private static Dictionary<string, int> _virtualCurrencies;
	private static Dictionary<string, VirtualCurrencyRechargeTime> _virtualCurrencyRechargeTimes;
	private static List<ItemInstance>                              _playerInventory;
	private static Dictionary<string, UserDataRecord>              _playerData;
	private static UserAccountInfo _accountInfo;
	/// <summary>
	/// Lazily filled from the "counters" player-data entry by the first SetCounter, SetCounters or
	/// DeleteCounter call. Values are integer text whenever ShouldAdd arithmetic is used on them.
	/// </summary>
	public static  Dictionary<string, string> _counters;

	public static void SetPlayerId(string playerId) {
		_playerId = playerId;
	}

	public static string GetPlayerId() {
		return _playerId;
	}

	public static Dictionary<string, UserDataRecord> GetPlayerData() {
		return _playerData;
	}

	/// <summary>
	/// Returns null when no item has that instance id.
	/// </summary>
	public static ItemInstance GetFromInventoryByInstanceId(string instanceId) {
		return _playerInventory.Where(item => item.ItemInstanceId == instanceId).FirstOrDefault();
	}

	public static List<ItemInstance> GetFromInventoryByItemId(string itemId) {
		return _playerInventory.Where(item => item.ItemId == itemId).ToList();
	}
	
	public static List<ItemInstance> GetFromInventoryByItemIdAndItemClass(string itemId, string itemClass) {
		return _playerInventory.Where(item => item.ItemId == itemId && item.ItemClass == itemClass).ToList();
	}

	/// <summary>
	/// Looks only at items of class "sheep" whose ItemId is the affinity's enum name followed by
	/// "_low", "_mid" or "_high". A missing item leaves that field at its default, and a null
	/// RemainingUses reads as 0. The deferred sheepItems query is enumerated once for each tier.
	/// </summary>
	public static AwakenMaterials GetAwakenMaterials(Enum_Affinity affinity) {
		AwakenMaterials materials   = new AwakenMaterials();
		var             sheepItems = _playerInventory.Where(item => item.ItemClass == "sheep");

		var lowItem = sheepItems.Where(x => x.ItemId == affinity + "_low").FirstOrDefault();
		if (lowItem != null) materials.S_low   = lowItem.RemainingUses == null ? 0 : (int) lowItem.RemainingUses;
		var midItem = sheepItems.Where(x => x.ItemId == affinity + "_mid").FirstOrDefault();
		if (midItem != null) materials.S_mid    = midItem.RemainingUses == null ? 0 : (int) midItem.RemainingUses;
		var highItem = sheepItems.Where(x => x.ItemId == affinity + "_high").FirstOrDefault();
		if (highItem != null) materials.S_high    = highItem.RemainingUses == null ? 0 : (int) highItem.RemainingUses;
		return materials;
	}

	public static List<ItemInstance> GetAllItemsOfClass(string classId) {
		return _playerInventory.Where(item => item.ItemClass == classId).ToList();
	}

	/// <summary>
	/// Throws if the currency code is not in the cache; the two recharge getters below behave the
	/// same way.
	/// </summary>
	public static int GetCurrencyBalance(string currencyId) {
		return _virtualCurrencies[currencyId];
	}

	public static int GetCurrencySecondsUntilRecharge(string currencyId) {
		return _virtualCurrencyRechargeTimes[currencyId].SecondsToRecharge;
	}

	public static int GetCurrencyMax(string currencyId) {
		return _virtualCurrencyRechargeTimes[currencyId].RechargeMax;
	}

	/// <summary>
	/// Changes only the cache and raises the balance event. It sends nothing to the server and
	/// writes no offline file.
	/// </summary>
	public static void AddLocalCurrency(string currencyId, int amountToAdd) {
		_virtualCurrencies[currencyId] += amountToAdd;
		if ( OnCurrencyBalanceChanged != null ) {
			OnCurrencyBalanceChanged();
		}
	}

	/// <summary>
	/// The cached balance changes immediately in both branches, and OnCurrencyBalanceChanged fires
	/// before any server reply arrives. A negative amount becomes a subtract request with its
	/// magnitude, so -5 sends Amount 5; zero goes to the add branch. On a failed request
	/// UpdateCurrencyError only reports false, and the cache keeps the change.
	/// </summary>
	public static void UpdateCurrency(string currencyCode, int amount, Action<bool> callback = null) {
		if ( PlayFabClientAPI.IsClientLoggedIn() && PFHelpers.AreWeOnline ) {
			_virtualCurrencies[currencyCode] += amount;

			if ( amount < 0 ) {
				var updateRequest = new SubtractUserVirtualCurrencyRequest {
					VirtualCurrency = currencyCode,
					Amount          = amount*-1
				};
				PlayFabClientAPI.SubtractUserVirtualCurrency(updateRequest, result => UpdateCurrencySuccess(result, callback), error => UpdateCurrencyError(error, callback));
			}
			else {
				var updateRequest = new AddUserVirtualCurrencyRequest {
					VirtualCurrency = currencyCode,
					Amount          = amount
				};
				PlayFabClientAPI.AddUserVirtualCurrency(updateRequest, result => UpdateCurrencySuccess(result, callback), error => UpdateCurrencyError(error, callback));
			}
		}
		else {
			_virtualCurrencies[currencyCode] += amount;
			SaveOfflineInventory();
			if ( callback != null ) {
				callback(true);
			}
		}
		
		if ( OnCurrencyBalanceChanged != null ) {
			OnCurrencyBalanceChanged();
		}
	}

	/// <summary>
	/// On success all three currency and inventory fields are replaced, then saved offline, then
	/// the inventory event, the balance event and the callback run in that order. On error, or on
	/// the offline path, the callback is never invoked, and the offline path does not restore
	/// recharge times.
	/// </summary>
	public static void LoadUserInventory(Action callback = null) {
		Log(ELogType.Info, "LoadUserInventory", "Loading UserInventory....");
		if ( PFHelpers.AreWeOnline ) {
			var request = new GetUserInventoryRequest();
			PlayFabClientAPI.GetUserInventory(request, result => {
				Log(ELogType.Info, "LoadUserInventory", "UserInventory Loaded from Playfab");
				_virtualCurrencies = result.VirtualCurrency;
				_playerInventory = result.Inventory;
				_virtualCurrencyRechargeTimes = result.VirtualCurrencyRechargeTimes;
				SaveOfflineInventory();
				if ( OnInventoryLoaded != null ) {
					OnInventoryLoaded();
				}

				if ( OnCurrencyBalanceChanged != null ) {
					OnCurrencyBalanceChanged();
				}

				if ( callback != null ) {
					callback();
				}
			}, error => {
				Midelio.Singleton<CNoConnection>.Instance.Show();
				Log(ELogType.Error, "LoadUserInventory", error.ErrorMessage);
			});
		}
		else {
			GetOfflineInventory();
		}
	}

	/// <summary>
	/// Keys is null, which asks PlayFab for every key. The whole cache is then replaced by the
	/// result.
	/// </summary>
	public static void LoadPlayerData() {
		Log(ELogType.Info, "LoadPlayerData", "Loading PlayerData....");
		if ( PFHelpers.AreWeOnline ) {
			var request = new GetUserDataRequest() {
				PlayFabId = _playerId,
				Keys = null
			};
			PlayFabClientAPI.GetUserData(request, result => {
				Log(ELogType.Info, "LoadPlayerData", "PlayerData loaded from Playfab");
				_playerData = result.Data;
				SaveOfflinePlayerData();
				if ( OnPlayerDataLoaded != null ) {
					OnPlayerDataLoaded();
				}
			}, error => {
				Midelio.Singleton<CNoConnection>.Instance.Show();
				Log(ELogType.Error, "LoadPlayerData", "Error: " + error.ErrorMessage);
			});
		}
		else {
			GetOfflinePlayerData();
		}
	}

	/// <summary>
	/// Serializes the value to JSON and sends it as a single-key update through the dictionary
	/// overload.
	/// </summary>
	public static void SetPlayerData<T>(string key, T data, bool setLocal = false, Action callback = null) {
		var request = new Dictionary<string, string>();
		string serializedData = PlayFab.Json.JsonWrapper.SerializeObject(data);
		request.Add(key, serializedData);
		SetPlayerData(request, setLocal, callback);
	}

	/// <summary>
	/// The request is sent whether or not the client is online. The callback runs on both success
	/// and error, so callers cannot tell the two apart; the counter upload chain relies on that and
	/// advances either way. setLocal requires _playerData to be loaded already.
	/// </summary>
	public static void SetPlayerData(Dictionary<string, string> data, bool setLocal = false, Action callback = null) {
		if ( OnPlayerDataChanged != null ) {
			foreach ( string key in data.Keys ) {
				OnPlayerDataChanged(key);
			}
		}
		if ( setLocal ) {
			foreach ( KeyValuePair<string,string> item in data ) {
				if ( _playerData.ContainsKey(item.Key) ) {
					_playerData[item.Key].Value = item.Value;
				}
				else {
					_playerData.Add(item.Key, new UserDataRecord() {Value = item.Value});
				}
			}
		}
		var request = new UpdateUserDataRequest {
			Data = data
		};
		PlayFabClientAPI.UpdateUserData(request, result => {
			Log(ELogType.Info, "UpdateUserData", "User data updated");
			if ( callback != null ) callback.Invoke();
		}, error => {
			Midelio.Singleton<CNoConnection>.Instance.Show();
			Log(ELogType.Error, "UpdateUserData", ("Error: " + error.ErrorMessage + ", Details: " + error.ErrorDetails));
			if ( callback != null ) callback.Invoke();
		});
	}

	public static void SetPlayerDataLocal<T>(string key, T data) {
		Dictionary<string,string> local = new Dictionary<string, string>();
		local.Add(key, JsonWrapper.SerializeObject(data));
		SetPlayerDataLocal(local);
	}
	
	/// <summary>
	/// Updates only the cache: no change event and no server call.
	/// </summary>
	public static void SetPlayerDataLocal(Dictionary<string,string> data) {
		foreach ( string key in data.Keys ) {
			if ( _playerData.ContainsKey(key) ) {
				_playerData[key].Value = data[key];
			}
			else {
				_playerData.Add(key, new UserDataRecord() {Value = data[key]});
			}
		}
	}

	/// <summary>
	/// The key must already exist and hold integer text, otherwise the dictionary lookup or
	/// int.Parse throws. For example, "7" with amount 3 becomes "10" in the cache, and the same
	/// value is then sent without setLocal because the cache is already updated.
	/// </summary>
	public static void AddToPlayerData(string key, int amount) {
		var current = int.Parse(_playerData[key].Value);
		var final   = current + amount;
		_playerData[key].Value = final.ToString();
		var request = new Dictionary<string, string>();
		request.Add(key, final.ToString());
		SetPlayerData(request);
	}

	public static string GetFromPlayerData(string playerDataKey) {
		if ( _playerData.ContainsKey(playerDataKey) ) {
			return _playerData[playerDataKey].Value;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns default(T) when the key is missing or its value is empty. For dictionaries that is
	/// null, which the counter methods replace through "??".
	/// </summary>
	public static T GetFromPlayerData<T>(string playerDataKey) {
		var playerData = GetFromPlayerData(playerDataKey);
		if (!string.IsNullOrEmpty(playerData)) {
			return JsonWrapper.DeserializeObject<T>(playerData);
		}
		return default(T);
	}

	/// <summary>
	/// Offline, GetOfflineAccountInfo leaves _accountInfo as it was and raises no event.
	/// </summary>
	public static void LoadAccountInfo() {
		Log(ELogType.Info, "AccountInfo", "Loading AccountInfo....");
		if ( PFHelpers.AreWeOnline ) {
			var request = new GetAccountInfoRequest();
			PlayFabClientAPI.GetAccountInfo(request, result => {
				Log(ELogType.Info, "AccountInfo", "AccountInfo Loaded from Playfab");
				_accountInfo = result.AccountInfo;
				SaveOfflineAccountInfo();
				if ( OnAccountInfoLoaded != null ) {
					OnAccountInfoLoaded();
				}
			}, error => {
				Midelio.Singleton<CNoConnection>.Instance.Show();
				Log(ELogType.Error, "AccountInfo", error.ErrorMessage);
			});
		}
		else {
			GetOfflineAccountInfo();
		}
	}

	/// <summary>
	/// Counts whole days between server UTC time and account creation, truncating, so 3.9 days
	/// becomes 3. It requires LoadAccountInfo to have succeeded, because _accountInfo is
	/// dereferenced directly.
	/// </summary>
	public static void UpdateUserAge() {
		int days = (int)(SPlayfab.GetServerUtcTime() - _accountInfo.Created).TotalDays;
		var counter = new MCounter {
			Type = "player_age",
			Amount = days.ToString()
		};
		PFPlayerData.SetCounter(counter);
	}

	/// <summary>
	/// Falls back to the localized "player" text plus the first six characters of the PlayFab id.
	/// Substring throws if that id is shorter than six characters.
	/// </summary>
	public static string GetPlayersDisplayname() {
		if (_accountInfo == null) {
			Log(ELogType.Error, "GetPlayersDisplayname", "Please call LoadAccountInfo before trying to fetch the DisplayName");
			return string.Empty;
		}
		string result = _accountInfo.TitleInfo.DisplayName;
		if (string.IsNullOrEmpty(result)){
			result = string.Format("{0} {1}", Localization.Get("player"), PFPlayerData._accountInfo.PlayFabId.Substring(0, 6));
		}

		return result;
	}

	/// <summary>
	/// The cached display name changes only after PlayFab accepts the new name.
	/// </summary>
	public static void SetPlayerDisplayName(string name, Action callbackSuccess, Action callbackError) {
		UpdateUserTitleDisplayNameRequest req = new UpdateUserTitleDisplayNameRequest();
		req.DisplayName = name;
		PlayFabClientAPI.UpdateUserTitleDisplayName(req, result => {
			_accountInfo.TitleInfo.DisplayName = name;
			if ( callbackSuccess != null ) {
				callbackSuccess();
			}
		}, error => {
			Midelio.Singleton<CNoConnection>.Instance.Show();
			if ( callbackError != null ) {
				callbackError();
			}
		});
	}
		
	/// <summary>
	/// Local only. Unless forceAdd is set, the amount is merged into the first item with the same
	/// ItemId and ItemClass, so 2 remaining uses plus 3 gives 5. If that item's RemainingUses is
	/// null, the lifted addition leaves it null.
	/// </summary>
	public static void AddItemToPlayerInventory(string itemId, string itemInstanceId = "", string itemClass = "", int amount = 1, Dictionary<string,string> dict = null, bool forceAdd = false) {
		var existingItem = _playerInventory.Where(it => it.ItemId == itemId && it.ItemClass == itemClass).FirstOrDefault();
		if (existingItem != null && !forceAdd) {
			existingItem.RemainingUses += amount;
		}
		else {
			var newItem = new ItemInstance {ItemId = itemId, RemainingUses = amount, ItemClass = itemClass, ItemInstanceId = itemInstanceId};
			if ( dict != null ) {
				newItem.CustomData = dict;
			}
			_playerInventory.Add(newItem);
		}
	}

	/// <summary>
	/// With the default forceAdd true, the instance is always appended, even next to a matching
	/// item. With false, the first item matching ItemId and ItemClass is removed before the append.
	/// </summary>
	public static void AddItemToPlayerInventory(ItemInstance instance, bool forceAdd = true) {
		var existingItem = _playerInventory.Where(it => it.ItemId == instance.ItemId && it.ItemClass == instance.ItemClass).FirstOrDefault();
		if ( existingItem != null && !forceAdd ) {
			_playerInventory.Remove(existingItem);
		}
		_playerInventory.Add(instance);
	}

	private static void PrintInventory() {
		Debug.Log("Inventory");
		for ( int i = 0; i < _playerInventory.Count; i++ ) {
			var customData = JsonWrapper.SerializeObject(_playerInventory[i].CustomData);
			Debug.Log(_playerInventory[i].ItemId + " " + _playerInventory[i].ItemInstanceId + " " + customData);
		}
	}

	/// <summary>
	/// Removes every item with that instance id, not just the first one.
	/// </summary>
	public static void DeleteItemFromPlayerInventory(string instanceId) {
		_playerInventory.RemoveAll(x => x.ItemInstanceId == instanceId);
	}

	public static void DeleteItemFromPlayerInventory(string[] instanceIds) {
		_playerInventory.RemoveAll(x => instanceIds.Contains(x.ItemInstanceId));
	}

	/// <summary>
	/// Does nothing unless offline use is enabled. If no file exists, the cached fields keep their
	/// old values, but OnInventoryLoaded is still raised. Recharge times are not restored, so the
	/// recharge getters depend on an earlier online load.
	/// </summary>
	private static void GetOfflineInventory() {
		if ( PFConfig.UseOffline ) {
			var localInventory = PFHelpers.GetFile<LocalInventory>("inventory");
			if ( localInventory != null ) {
				_virtualCurrencies = localInventory.Currencies;
				_playerInventory = new List<ItemInstance>();
				foreach ( var item in localInventory.Items ) {
					_playerInventory.Add(item.GetItemInstance());
				}
			}
			if ( OnInventoryLoaded != null ) {
				OnInventoryLoaded();
			}
			Log(ELogType.Info, "LoadUserInventory", "UserInventory Loaded from local");
		}
	}

	/// <summary>
	/// Recharge times are not written, only balances and items.
	/// </summary>
	private static void SaveOfflineInventory() {
		if ( PFConfig.UseOffline ) {
			PFHelpers.SaveForOffline("inventory", new LocalInventory(_virtualCurrencies, _playerInventory));
		}
	}

	/// <summary>
	/// Fire-and-forget cloud script call: success is ignored, and an error shows only the
	/// no-connection screen; RemovePlayerTag below works the same way.
	/// </summary>
	public static void SetPlayerTag(string tag) {
		var functionName = "setPlayerTag";
		var parameters = new F_Param<string>(tag);
		PFCloudScript.ExecuteCloudScript(functionName, parameters, success => {}, error => {
			Midelio.Singleton<CNoConnection>.Instance.Show();
		});
	}

	public static void RemovePlayerTag(string tag) {
		var functionName = "removePlayerTag";
		var parameters = new F_Param<string>(tag);
		PFCloudScript.ExecuteCloudScript(functionName, parameters, success => {}, error => {
			Midelio.Singleton<CNoConnection>.Instance.Show();
		});
	}

	/// <summary>
	/// A missing file yields an empty dictionary, so later lookups and local writes find a non-null
	/// cache.
	/// </summary>
	private static void GetOfflinePlayerData() {
		if ( PFConfig.UseOffline ) {
			Log(ELogType.Info, "LoadPlayerData", "PlayerData Loaded from local");
			var localPlayerData = PFHelpers.GetFile<LocalPlayerData>("playerData");
			_playerData = localPlayerData != null ? JsonWrapper.DeserializeObject<Dictionary<string, UserDataRecord>>(localPlayerData.PlayerData) : new Dictionary<string, UserDataRecord>();
			if ( OnPlayerDataLoaded != null ) {
				OnPlayerDataLoaded();
			}
		}
	}

	private static void SaveOfflinePlayerData() {
		if ( PFConfig.UseOffline ) {
			PFHelpers.SaveForOffline("playerData", new LocalPlayerData() {PlayerData = JsonWrapper.SerializeObject(_playerData)});
		}
	}

	private static void GetOfflineAccountInfo() {
	}

	private static void SaveOfflineAccountInfo() {
	}

	/// <summary>
	/// Logs the server's balance but does not copy it into the cache, which keeps the value
	/// computed in UpdateCurrency.
	/// </summary>
	private static void UpdateCurrencySuccess(ModifyUserVirtualCurrencyResult result, Action<bool> callback) {
		Log(ELogType.Info, "SubstractCurrency", "Currency now: " + result.Balance);
		SaveOfflineInventory();
		if ( callback != null ) {
			callback(true);
		}
	}

	private static void UpdateCurrencyError(PlayFabError error, Action<bool> callback) {
		Midelio.Singleton<CNoConnection>.Instance.Show();
		if ( callback != null ) {
			callback(false);
		}
		Log(ELogType.Error, "SubstractCurrency", error.ErrorMessage);
	}
	
	/// <summary>
	/// _pushesNeeded counts counter uploads requested but not yet completed; _isPushingCounters
	/// marks that an upload has been started.
	/// </summary>
	private static int   _pushesNeeded       = 0;
	private static bool  _isPushingCounters  = false;

	private static void AddCountersToQueue() {
		_pushesNeeded++;
		CheckIfNeedToPushAgain();
	}

	/// <summary>
	/// Each upload serializes the whole _counters dictionary at send time and stores it locally
	/// too, via setLocal. The completion callback decrements the count and calls back in, so two
	/// queued requests give two uploads in sequence. When the count reaches zero, the else branch
	/// clears the flag.
	/// </summary>
	private static void CheckIfNeedToPushAgain() {
		if ( _pushesNeeded > 0 && !_isPushingCounters ) {
			_isPushingCounters = true;
			var countersData = new Dictionary<string,string>();
			countersData.Add("counters", JsonWrapper.SerializeObject(_counters));
			SetPlayerData(countersData, true, () => {
				_pushesNeeded--;
				CheckIfNeedToPushAgain();
			});
		}
		else {
			_isPushingCounters = false;
		}
	}
	
	/// <summary>
	/// An existing key is overwritten, or summed when ShouldAdd is set: "4" plus "2" gives "6", and
	/// both strings must parse as int. A new key stores Amount as given, even when ShouldAdd is
	/// set. The whole list queues a single upload, and onlyLocal skips it.
	/// </summary>
	public static void SetCounters(List<MCounter> counters, bool onlyLocal = false) {
		if ( _counters == null ) {
			_counters = GetFromPlayerData<Dictionary<string, string>>("counters") ?? new Dictionary<string, string>();
		}
		for ( int i = 0; i < counters.Count; i++ ) {
			var newCounter = counters[i];
			if ( _counters.ContainsKey(newCounter.Type) ) {
				if ( !newCounter.ShouldAdd ) {
					_counters[newCounter.Type] = newCounter.Amount;
				}
				else {
					_counters[newCounter.Type] = (int.Parse(_counters[newCounter.Type]) + int.Parse(newCounter.Amount)).ToString();
				}
			}
			else {
				_counters.Add(newCounter.Type, newCounter.Amount);
			}
		}
		if ( !onlyLocal ) AddCountersToQueue();
	}


	/// <summary>
	/// Same rules as SetCounters for a single counter.
	/// </summary>
	public static void SetCounter(MCounter counter, bool onlyLocal = false) {
		if ( _counters == null ) {
			_counters = GetFromPlayerData<Dictionary<string, string>>("counters") ?? new Dictionary<string, string>();
		}
		if ( _counters.ContainsKey(counter.Type) ) {
			if ( !counter.ShouldAdd ) {
				_counters[counter.Type] = counter.Amount;
			}
			else {
				_counters[counter.Type] = (int.Parse(_counters[counter.Type]) + int.Parse(counter.Amount)).ToString();
			}
		}
		else {
			_counters.Add(counter.Type, counter.Amount);
		}
		if ( !onlyLocal ) AddCountersToQueue();
	}

	/// <summary>
	/// Removing an absent key is harmless. The upload goes straight to SetPlayerData rather than
	/// through the pending-upload count.
	/// </summary>
	public static void DeleteCounter(string key, bool onlyLocal = false) {
		if ( _counters == null ) {
			_counters = GetFromPlayerData<Dictionary<string, string>>("counters") ?? new Dictionary<string, string>();
		}
		if ( _counters.ContainsKey(key) ) {
			_counters.Remove(key);
		}
		if ( !onlyLocal ) {
			var countersData = new Dictionary<string,string>();
			countersData.Add("counters", JsonWrapper.SerializeObject(_counters));
			SetPlayerData(countersData, true);
		}
	}

	/// <summary>
	/// Null until one of the counter-writing methods has run.
	/// </summary>
	public static Dictionary<string,string> GetCounters() {
		return _counters;
	}

	/// <summary>
	/// Does not load counters lazily. It returns an empty string both before the dictionary is
	/// initialized and for an unknown key.
	/// </summary>
	public static string GetCounter(string key) {
		if (_counters == null || !_counters.ContainsKey(key))
			return string.Empty;
		return _counters[key];
	}
}
