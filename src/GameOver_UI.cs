/*
 * Drives the end-of-level screen. ConfigGameOverUI fills the labels, shows the won or lost panel,
 * and on a win reads the chest reward from the server response. Once the panel has fully shown,
 * the level bar animates, and the chest button then records any won parts and opens ChestOpen over
 * this panel. ChestOpen's PrizeOpened event brings control back to PrizeOpened, which may offer a
 * bonus chest through ChestFoundPopup before Continue loads the map scene. OnEnable wires the
 * handlers and caches the controller and PanelAnimator that OnDisable needs.
 */
using System.Collections;
using System.Collections.Generic;
using Midelio;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOver_UI : MonoBehaviour
{
    public string ClickSound = "boton";
    public Image Profile;
    public TextMeshProUGUI NameLabel;
    public TextMeshProUGUI NameLabel2;
    public Image ProgressBar;
    public Image ProgressBar2;
    public TextMeshProUGUI WorldNameLabel;
    public TextMeshProUGUI WorldNameLabel2;

    [Space]
    public GameObject WonPanel;
    public GameObject LostPanel;
    public GameObject ReplayButton;
    public GameObject MainMenuButton;

    [Space]
    public Image[] ChestsImages;

    private BaseLevelDTO _levelDto;
    private MRewardResult _chestReward;
    private PFUserLevelController _controller;
    private bool _gameWon;
    private PanelAnimator _panel;
    private bool _shouldOpenLater;
    private Chest_Model _baseChest;

    void OnEnable()
    {
        UI_Events.OnPrizeOpened += PrizeOpened;
        // Must run before ConfigGameOverUI, which reads the controller's percentages.
        _controller = PFUserLevelController.Instance;
        _panel = GetComponent<PanelAnimator>();
        _panel.OnPanelFullyShown += PanelFullyShown;
    }

    void OnDisable()
    {
        UI_Events.OnPrizeOpened -= PrizeOpened;
        _panel.OnPanelFullyShown -= PanelFullyShown;
    }

    public void ConfigGameOverUI(string chestName, bool gameWon, BaseLevelDTO levelDto, PFBaseResponse response, bool addReward)
    {
        _levelDto = levelDto;
        _gameWon = gameWon;
        WorldNameLabel.text = Localization.Get(string.Format("world_{0}_name", levelDto.WorldId));
        WorldNameLabel2.text = Localization.Get(string.Format("world_{0}_name", levelDto.WorldId));

        NameLabel.text = PFPlayerData.GetPlayersDisplayname();
        NameLabel2.text = PFPlayerData.GetPlayersDisplayname();

        if (gameWon)
        {
            WonPanel.SetActive(true);
            LostPanel.SetActive(false);
            CatalogItem catalogItem = PFGameData.GetItemFromCatalog("Chests", _levelDto.ChestRewardId.ToString());
            _baseChest = JsonUtility.FromJson<Chest_Model>(catalogItem.CustomData);
            var iconName = _baseChest.Name;
            for (int i = 0; i < ChestsImages.Length; i++)
            {
                ChestsImages[i].sprite = SAssetBundles.LoadChestIcon(iconName);
            }
            // After a level-up the bar is set straight to the current value; otherwise it starts
            // at the last shown value and PanelFullyShown animates it up, for example from 0.4 to
            // 0.6.
            if (PFUserLevelController.Instance.LeveledUp())
            {
                ProgressBar.fillAmount = _controller.CurrentPercentage;
            }
            else
            {
                ProgressBar.fillAmount = _controller.LastPercentage;
            }
            // The response data is the chest reward as JSON; addReward decides whether it is
            // reported and added to local balances here.
            _chestReward = JsonWrapper.DeserializeObject<MRewardResult>(response.Data);

            if(addReward)
            {
                GameEvents.GameWonReward(chestName, _chestReward);
                SPlayfab.AddRewardLocal(_chestReward);
            }
        }
        else
        {
            ProgressBar2.fillAmount = _controller.CurrentPercentage;
            WonPanel.SetActive(false);
            LostPanel.SetActive(true);
            // While the FTUE tutorial is unfinished, a lost game offers only a replay and hides
            // the main menu button.
            if (!MidelioTutorial.Instance.IsCompleted("FTUE"))
            {
                MainMenuButton.SetActive(false);
                ReplayButton.SetActive(true);
            }
        }
        _shouldOpenLater = false;
    }

    private void PanelFullyShown()
    {
        // Only wins without a level-up animate, because after a level-up the bar was already set
        // to the current value.
        if (!PFUserLevelController.Instance.LeveledUp() && _gameWon)
        {
            AnimateLevelBar();
        }
    }

    private void AnimateLevelBar()
    {
        ProgressBar.DOFillAmount(_controller.CurrentPercentage, 0.25f).OnComplete(() =>
        {
            // Storing the current value as the last one makes the next game's bar start where this
            // one ended.
            _controller.LastPercentage = _controller.CurrentPercentage;
        });
    }

    void GiveChest()
    {
    }

    void OnChestFailed(string error)
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, x =>
        {
            x.GetComponent<SmartDialog>().Config(error, string.Empty, null, null, true);
        });
    }

    void OnChestGiven(Chest_Instance chestWon)
    {
    }

    void OnRewardFailed(string error)
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, x =>
        {
            x.GetComponent<SmartDialog>().Config("error_title", error, null, null, true);
        });
    }

    public void OpenChest(int chestId)
    {
        MasterAudio.PlaySound(ClickSound);

        // The NoChestsAtAll preference set to 1, or a lost game, skips the chest and goes straight
        // to the map.
        if (PlayerPrefs.GetInt("NoChestsAtAll", -1) == 1 || !_gameWon)
        {
            Continue();
            return;
        }

        if (_chestReward == null)
        {
            Debug.Log("null");
        }
        // A missing reward shows an error dialog with an empty message instead of opening.
        if (_chestReward != null)
        {
            OpenChest();
        }
        else
        {
            OnRewardFailed(string.Empty);
        }
    }

    void OpenChest()
    {
        if (_chestReward.P != null)
        {
            int parts = 0;
            // Sums the amounts of all parts and adds them to a per-world unseen counter: parts of
            // 3 and 2 with 4 already stored give 9 under WORLD_<id>_PARTSWONUNSEEN.
            foreach (var item in _chestReward.P)
            {
                parts += item.A;
            }
            var key = string.Format("WORLD_{0}_PARTSWONUNSEEN", _levelDto.WorldId);
            var oldParts = PlayerPrefs.GetInt(key, 0);
            PlayerPrefs.SetInt(key, oldParts + parts);
        }

        if (_chestReward == null)
        {
            BFHelpers.ShowSpinner();
            _shouldOpenLater = true;
            Continue();
        }
        else
        {
            // Keeps this panel under ChestOpen and passes no callback, so the flow resumes through
            // the PrizeOpened event instead.
            BFEventsGameFlow.ShowPanelAndKeepPrevious(IXTERELPanelNames.ChestOpenUI, x =>
            {
                x.GetComponent<ChestOpen>().ConfigChestOpen(_chestReward, true, _baseChest);
            });
        }

    }

    public void ButtonMainMenu()
    {
        MasterAudio.PlaySound(ClickSound);
        Continue();
    }

    public void ButtonReplay()
    {
        MasterAudio.PlaySound(ClickSound);
        SPlayfab.PlayLevel(_levelDto);
    }

    void OnRewardWasGiven(MRewardResult reward)
    {
        // Stores the reward, then reuses OpenChest to record parts and show it.
        _chestReward = reward;

        BFHelpers.HideSpinner();
        OpenChest();
    }

    private void GiveXpError(string errorMessage)
    {

    }

    void HandleEventResult(int hard, int soft)
    {
        StartCoroutine(UpdateCounters(hard, soft));
    }

    IEnumerator UpdateCounters(int hard, int soft)
    {
        // HA is updated only for positive amounts, SO is sent whatever its value, and both result
        // callbacks do nothing.
        if (hard > 0)
            PFPlayerData.UpdateCurrency("HA", hard, (result) =>
            {

            });
        PFPlayerData.UpdateCurrency("SO", soft, (result) =>
        {

        });
        yield return null;
    }

    public void PrizeOpened()
    {
        // After the tutorial, a bonus chest is rolled, and the ForceChestFound preference set to 1
        // rolls again with argument 1. NONE, or an unfinished tutorial, goes straight to the map.
        if (MidelioTutorial.Instance.IsCompleted())
        {
            var wonChest = SPlayfab.GetChestReward();
            bool forceChest = PlayerPrefs.GetInt("ForceChestFound", 0) == 1;
            if (forceChest)
            {
                wonChest = SPlayfab.GetChestReward(1);
            }
            if (wonChest != Enum_ChestTypes.NONE)
            {
                BFEventsGameFlow.ShowPanelAndRemovePrevious(IXTERELPanelNames.ChestFound, go =>
                {
                    // false selects the storable layout, and Continue is the callback run once the
                    // popup's flow ends.
                    go.GetComponent<ChestFoundPopup>().ConfigChestPopup(wonChest, Continue, false);
                });
            }
            else
            {
                Continue();
            }
        }
        else
        {
            Continue();
        }
    }

    void Continue()
    {
        // Notifies SPlayfab before loading the scene named 02 Map.
        SPlayfab.GoingToMap();
        Midelio.BFHelpers.Instance.LoadLevel("02 Map");
    }
}
