/*
 * Level-up screen. A caller first configures it with the chest reward and a continuation callback.
 * Once its PanelAnimator reports the panel fully shown, it pops in the level label, moves it from
 * the previous level to the current one, and fills the progress bar. The reward is deserialized,
 * reported and added locally during configuration. Opening the chest swaps to the chest-open
 * panel, which calls Continue to hand the stored values back to the caller. ConfigLevelUp must run
 * before the panel finishes showing, because the animation reads the controller it caches.
 */
using System;
using DarkTonic.MasterAudio;
using Midelio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using DG.Tweening;
using PlayFab.ClientModels;

public class LevelUpPanel : MonoBehaviour {
    public TextMeshProUGUI NameLabel;
    public TextMeshProUGUI LevelLabel;
    public Image ProgressBar;
    public Sprite BlueBar;
    public Sprite YellowBar;
    [Space]
    public GameObject PrizesPanel;
    public Image[] ChestsImages;

    public string ClickSound = "boton";

    private PFUserLevelController _controller;

    private Action<string, bool, PFBaseResponse, bool> _callback;
    private PFBaseResponse _response;
    private bool _won;
    private string _gameOverChestName;

    private int _currentLevel;
    private Chest_Model _baseChest;
    private MRewardResult _chestReward;
    private PanelAnimator _panel;

    private void OnEnable()
    {
        UI_Events.OnPrizeOpened += PrizeOpened;
        _panel = GetComponent<PanelAnimator>();
        _panel.OnPanelFullyShown += PanelFullyShown;
    }

    private void OnDisable()
    {
        UI_Events.OnPrizeOpened -= PrizeOpened;
        _panel.OnPanelFullyShown -= PanelFullyShown;
    }

    public void ConfigLevelUp(string chestName, PFBaseResponse reward, Action<string, bool, PFBaseResponse, bool> callback, string callbackString, bool callbackBool, PFBaseResponse callbackResponse)
    {
        // The last three arguments are only stored so that Continue can pass them back to
        // callback, adding true as the fourth argument.
        _callback = callback;
        _gameOverChestName = callbackString;
        _won = callbackBool;
        _response = callbackResponse;

        _controller = Singleton<PFUserLevelController>.Instance;
        _currentLevel = _controller.CurrentLevel;        

        ProgressBar.sprite = BlueBar;

        PrizesPanel.SetActive(true);
        // The chest comes from the tier two below the new level. With CurrentLevel 5 it reads
        // Levels[3], so CurrentLevel must be at least 2.
        CatalogItem item = PFGameData.GetItemFromCatalog("Chests", _controller.LevelTiers.Levels[_currentLevel - 2].ChestRewardId.ToString());

        _baseChest = JsonUtility.FromJson<Chest_Model>(item.CustomData);
        string chestIconName = _baseChest.Name;

        // Every chest slot gets the same icon, named by the chest data.
        for (int i = 0; i < ChestsImages.Length; i++)
        {
            ChestsImages[i].sprite = SAssetBundles.LoadChestIcon(chestIconName);
        }
        _chestReward = PlayFab.Json.JsonWrapper.DeserializeObject<MRewardResult>(reward.Data);

        GameEvents.LevelUpReward(chestName, _chestReward);
        // The reward is applied locally here, before the player opens the chest.
        SPlayfab.AddRewardLocal(_chestReward);

        NameLabel.text = PFPlayerData.GetPlayersDisplayname();

        // The label starts at zero scale and shows the previous level, so the animation can pop it
        // in and then switch to the new number.
        LevelLabel.transform.localScale = Vector3.zero;
        LevelLabel.text = (_controller.CurrentLevel - 1).ToString();
        ProgressBar.fillAmount = _controller.LastPercentage;
    }

    private void PanelFullyShown()
    {
        UpdateValues();
    }

    private void UpdateValues()
    {
        LevelLabel.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            ProgressBar.DOFillAmount(1f, 0.5f).OnComplete(() =>
            {
                LevelLabel.text = _controller.CurrentLevel.ToString();
                LevelLabel.transform.DOScale(1.2f, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    LevelLabel.transform.DOScale(1, 2);
                });
                ProgressBar.sprite = YellowBar;
            });
        });
        // This runs right after the tweens start, not when they finish, so LastPercentage is
        // already updated while the bar animates.
        _controller.LastPercentage = _controller.CurrentPercentage;
    }

    private void PrizeOpened()
    {
        PrizesPanel.SetActive(false);
    }

    public void Continue()
    {
        _callback.Invoke(_gameOverChestName, _won, _response, true);
    }

    private void OnRewardWasGiven()
    {
        BFEventsGameFlow.HidePanel("LevelUpUI");
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.ChestOpenUI, x => x.GetComponent<ChestOpen>().ConfigChestOpen(_chestReward, true, _baseChest, Continue));
    }

    private void OnRewardFailed()
    {
        BFEventsGameFlow.ShowPanel(IXTERELPanelNames.AreYouSure, x => x.GetComponent<SmartDialog>().Config("error_title", string.Empty, null, null, true));
    }

    public void OpenChest()
    {
        MasterAudio.PlaySound(ClickSound);
        // A null reward, which happens when deserialization produced nothing, shows the error
        // dialog instead of the chest.
        if (_chestReward != null)
        {
            OnRewardWasGiven();
        }
        else
        {
            OnRewardFailed();
        }
    }
}
