/*
 * Shows one chest slot in one of several modes: empty, not started, counting down, or ready to
 * open. Exactly one of the four action buttons is active at a time because every switch goes
 * through DeactivateAll first. Button handlers route to SPlayfab calls and to confirmation,
 * speed-up or reward panels. When the countdown ends, EndOpenTimer switches the slot to the open
 * button.
 */
using UnityEngine;
using TMPro;
using PlayFab.ClientModels;
using DarkTonic.MasterAudio;
using Midelio;
using UnityEngine.UI;
using System;

public class ChestSlotUI : MonoBehaviour
{
	public string ClickSound = "boton";
	public TextMeshProUGUI ChestName;
	public TextMeshProUGUI HardAmount;
	public TextMeshProUGUI SoftAmount;
	public TextMeshProUGUI MaterialsAmount;
	public TextMeshProUGUI HammersAmount;
	public Image ChestIcon;
	public GameObject NoChest;
	public GameObject ButtonOpen;
	public GameObject ButtonTimer;
	public GameObject ButtonStart;
	public GameObject ButtonNone;
	public Timer TimerObject;
	public TextMeshProUGUI Price;
	private Chest_Instance _chest;
	/// <summary>
	/// Set while a start request is in flight and reset on failure or when the slot is configured
	/// again.
	/// </summary>
	private bool _isTryingToOpen = false;

	private GameObject _chestGO;

	void DeactivateAll()
	{
		ButtonOpen.SetActive(false);
		ButtonTimer.SetActive(false);
		ButtonStart.SetActive(false);
		ButtonNone.SetActive(false);
	}

	void EndOpenTimer()
	{
		DeactivateAll();
		ButtonOpen.SetActive(true);
	}

	public void ConfigChestSlotUIEmpty()
	{
		ChestName.text = Localization.Get("empty_slot");
		HardAmount.text = string.Empty;
		SoftAmount.text = string.Empty;
		MaterialsAmount.text = string.Empty;
		HammersAmount.text = string.Empty;
		TimerObject.StopTimer();
		_chest = null;
		ChestIcon.gameObject.SetActive(false);
		NoChest.gameObject.SetActive(true);
		DeactivateAll();
		ButtonNone.SetActive(true);
	}

	public void ConfigChestSlotUI(Chest_Instance chest, bool anyChestIsOpening)
	{
		// Stops any previous countdown so a reused slot does not fire EndOpenTimer for an old
		// chest.
		TimerObject.StopTimer();
		ChestIcon.gameObject.SetActive(true);
		NoChest.gameObject.SetActive(false);
		_isTryingToOpen = false;
		_chest = chest;

		if (chest != null)
		{
			HardAmount.text = string.Format("{0}-{1}", chest.BaseChest.MinHC, chest.BaseChest.MaxHC);
			SoftAmount.text = string.Format("{0}-{1}", chest.BaseChest.MinSO, chest.BaseChest.MaxSO);
			// A probability of 0.25 shows as "25 %".
			HammersAmount.text = string.Format("{0} %", (chest.BaseChest.HammersProb * 100));
		    MaterialsAmount.text = string.Format("{0}", GetNumbersFromString(chest.BaseChest.PartsItemId));
		    ChestIcon.sprite = SAssetBundles.LoadChestIcon(_chest.BaseChest.Name);
		    ChestIcon.SetNativeSize();

            ChestName.text = Localization.Get(string.Format("chest_{0}_name", _chest.BaseChest.Name.ToLower()));

            // An empty TimeOpened means the chest has not been started. Because _isTryingToOpen
            // was just reset, only TimeOpened decides this branch here.
            if (string.IsNullOrEmpty(_chest.TimeOpened) && !_isTryingToOpen)
			{
				DeactivateAll();
				ButtonStart.SetActive(true);
				if (anyChestIsOpening)
				{
					// While another chest is opening, the start button borrows the sprite of the
					// none button instead of the timer button.
					ButtonStart.GetComponent<Image>().sprite = ButtonNone.GetComponent<Image>().sprite;
				}
				else
				{
					ButtonStart.GetComponent<Image>().sprite = ButtonTimer.GetComponent<Image>().sprite;
				}
			}
			else
			{
				// A negative remaining time means the countdown has passed, so the chest is shown
				// as ready.
				if (_chest.GetRemainingTime().TotalSeconds < 0)
				{
					DeactivateAll();
					ButtonOpen.SetActive(true);
				}
				else
				{
					TimeSpan remainingTime = _chest.GetRemainingTime();

				    // A chest_ready notification is scheduled only when none is pending, with the
				    // remaining time truncated to whole seconds.
				    if (!Singleton<LocalNotificationsController>.Instance.HasPendingNotification("chest_ready"))
				    {
				        int timeToNotify = (int)remainingTime.TotalSeconds;
                        Singleton<LocalNotificationsController>.Instance.SchedulePersistantNotification("chest_ready", timeToNotify, true);
                    }

                    // The extra delegate refreshes the speed-up price from the chest's current
                    // cost, and EndOpenTimer swaps to the open button when the countdown ends.
                    TimerObject.StartTimer(remainingTime, EndOpenTimer, 0, delegate () {
						
						if (_chest != null)
						{
							Price.text = SPlayfab.GetChestSpeedupCost(_chest).ToString();
						}
					});
					DeactivateAll();
					ButtonTimer.SetActive(true);
				}
			}
		}
		else
		{
			ChestName.text = Localization.Get("empty_slot");
			HardAmount.text = string.Empty;
			SoftAmount.text = string.Empty;
			DeactivateAll();
			ButtonNone.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the first run of digits, so "parts_12_a" gives 12. When there are no digits or the
	/// number overflows, TryParse fails and writes 0, so 0 is returned rather than -1.
	/// </summary>
	private int GetNumbersFromString(string s)
    {
        string digits = System.Text.RegularExpressions.Regex.Match(s, @"\d+").Value;
        int number = -1;
        int.TryParse(digits, out number);
        return number;
    }

	public void StartOpeningChest()
	{
		MasterAudio.PlaySound(ClickSound, 1f, null, 0f, null, null, false, false);
		if (_chest != null)
		{
			// The start dialog appears only when no chest anywhere is opening; otherwise the
			// speed-up panel opens in its force-open mode.
			if (!SPlayfab.IsAnyChestOpenening())
			{
                if (string.IsNullOrEmpty(_chest.TimeOpened) && !_isTryingToOpen) {
					BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject x) {
						x.GetComponent<SmartDialog>().Config("start_chest_popup", "", StartChest);
					});
				}
			}
			else
			{
				BFEventsGameFlow.ShowPanel(IXTERELPanelNames.SpeedUpChestUI, delegate (GameObject x) {
					x.GetComponent<VSpeedUpChest>().ConfigVSpeedUpChestForceOpen(_chest);
				});
			}
		}
	}

	public void OpenChest()
	{
		MasterAudio.PlaySound(ClickSound, 1f, null, 0f, null, null, false, false);
		if (_chest == null)
		{
			return;
		}
		// BaseChest is captured before the async call so the reward panel shows this chest even if
		// the slot is reconfigured first.
		var baseChest = _chest.BaseChest;
		SPlayfab.OpenChest(_chest, "myChests", delegate (MRewardResult reward)
		{
			BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, delegate (GameObject x)
			{
				x.GetComponent<ChestOpen>().ConfigChestOpen(reward, true, baseChest);

			});
		}, delegate (string error) {
			BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject x) {
				x.GetComponent<SmartDialog>().Config(error, "", null, null, true);
			});
		});
	}

	public void SpeedUpChest()
	{
		MasterAudio.PlaySound(ClickSound, 1f, null, 0f, null, null, false, false);
		if (_chest == null)
		{
			return;
		}
		BFEventsGameFlow.ShowPanel(IXTERELPanelNames.SpeedUpChestUI, delegate (GameObject x) {
			x.GetComponent<VSpeedUpChest>().ConfigVSpeedUpChest(_chest);
		});
	}

	private void StartChest()
	{
		MasterAudio.PlaySound(ClickSound, 1f, null, 0f, null, null, false, false);
		if (_chest == null)
		{
			return;
		}
		SPlayfab.StartOpeningChest(_chest, OnStartChestSuccess, OnStartChestFailed);
		_isTryingToOpen = true;
	}

	private void OnChestGiven(ItemInstance chestWon)
	{
	}

	private void OnStartChestFailed(string error)
	{
		_isTryingToOpen = false;
		BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, delegate (GameObject x) {
			x.GetComponent<SmartDialog>().Config(error, "", null, null, true);
		});
	}

	private void OnStartChestSuccess(ItemInstance obj)
	{
		// Replaces the inventory entry with the same id by the updated instance, then raises
		// EconomyUpdated.
		PFPlayerData.DeleteItemFromPlayerInventory(obj.ItemInstanceId);
		PFPlayerData.AddItemToPlayerInventory(obj);
		GameEvents.EconomyUpdated();
	}
}
