/*
 * Drives the in-game HUD from game and enemy events. When the level is configured, it reads the
 * game mode and objective from the level data and sets up the boss, points, kill or collect
 * displays. Subscriptions are added in OnEnable and removed in OnDisable, so handlers run only
 * while the object is enabled. Score, objective and health handlers all write to the same
 * PointsScore label and PlayerScore_Progress fill. Once a kill or collect objective exists, the
 * plain score label stops updating. A countdown coroutine writes the remaining seconds until time
 * runs out or the game-ended event sets a flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using Midelio;

public class GameUI : Singleton<GameUI>
{
    #region> Fields
    public TextMeshProUGUI PointsScore;
    public Image PlayerScore_Progress;

    public Image    PlayerIcon;
    public Sprite   HealthIcon;


    private float _playerScore;
    private float _pointObjective;

    private float _playerTotalLife;
    private float _playerCurrentLife;
    /// <summary>
    /// Each UpdatePlayerHealth call removes this amount, so three hits empty the bar. For example,
    /// health 90 gives 30 per hit.
    /// </summary>
    private float _playerThirdOfLife;
    
    [HideInInspector]
    public string PlayerObjective;
    [HideInInspector]
    public float PlayerObjective_Progress;


    private KillObjective _killObjective;
    private CollectObjective _collectObjective;

    private float _playerObjectiveAmount;
    private float _playerObjective;


    [HideInInspector]
    public Sprite ObjetiveSprite;

    [Header("Boss")]
    public TextMeshProUGUI  BossName;
    public Image            LifeLeft;
    public Image            BossImage;
    public Image            WhiteBossImage;

    /// <summary>
    /// Set by GameEnded. It stops the countdown loop on the next frame.
    /// </summary>
    private bool _gameEnded;
    private Coroutine _buffCoroutine;


    //Boss mode
    private bool _bossMode;


    [Header("Timer")]
    public TextMeshProUGUI  TimeLeft;
    private float _startTime;


    [Header("Counter")]
    public GameObject   Counter_Object;
    [HideInInspector]
    public string   Counter;
    [HideInInspector]
    public float    CounterProgress;
    private int     _counter;
    private int     _maxCounter;
    #endregion


    #region> Base
    private void OnEnable()
    {
        GameEvents.OnConfigureGameUI += ConfigureGame;
        GameEvents.OnGameEnded += GameEnded;
        GameEvents.OnGameStarted += StartTimer;
        GameEvents.OnPointsScored += PointScored;
        GameEvents.OnEnemyKilled += EnemyKilled;
        GameEvents.OnStartCounter += SetCounter;
        GameEvents.OnCounter += UpdateCounter;

        EnemyEvents.OnEnemyStatusChanged += EnemyHit;
        EnemyEvents.OnSheepCaptured += SheepCaptured;
    }



    private void OnDisable()
    {
        GameEvents.OnConfigureGameUI -= ConfigureGame;
        GameEvents.OnGameEnded -= GameEnded;
        GameEvents.OnGameStarted -= StartTimer;
        GameEvents.OnPointsScored -= PointScored;
        GameEvents.OnEnemyKilled -= EnemyKilled;
        GameEvents.OnStartCounter -= SetCounter;
        GameEvents.OnCounter -= UpdateCounter;

        EnemyEvents.OnEnemyStatusChanged -= EnemyHit;
        EnemyEvents.OnSheepCaptured -= SheepCaptured;
    }
    #endregion


    #region> Config
    private void ConfigureGame(BaseLevelDTO dto)
    {
        // The boss check and the objective checks are separate ifs, so a boss level still
        // configures its objective. In boss mode the score label is hidden and the progress image
        // shows health instead.
        if(dto.LevelGameMode == GameMode.BOSS)
        {
            ConfigBossUI(dto);
            _bossMode = true;

            _playerTotalLife = SPlayfab.GetPlayerHealth();
            _playerCurrentLife = _playerTotalLife;
            _playerThirdOfLife = _playerCurrentLife / 3f;
            
            PlayerIcon.sprite = HealthIcon;
            PlayerScore_Progress.fillAmount = 1f;

            PointsScore.gameObject.SetActive(false);
        }
        
        if(dto.LevelObjective == Objective.POINTS)
        {
            // If the data is empty, _pointObjective keeps its current value (0 on a fresh
            // instance) and the label is not refreshed until the first score event.
            if(!string.IsNullOrEmpty(dto.Objective_Data))
            {
                _pointObjective = JsonUtility.FromJson<PointsObjective>(dto.Objective_Data).Points;
                _playerScore = 0;
                UpdateScoreLabel();
            }
            else
            {
                _playerScore = 0;
            }
        }

        

        if(dto.LevelObjective == Objective.KILL)
        {
            // A non-null kill or collect objective makes UpdateScoreLabel do nothing, so score
            // events cannot overwrite the objective text that shares the PointsScore label.
            _killObjective = JsonUtility.FromJson<KillObjective>(dto.Objective_Data);
            _playerObjectiveAmount = 0;
            _playerObjective = _killObjective.Amount;
            ObjetiveSprite = SAssetBundles.LoadEnemyIcon(_killObjective.What);
            
            UpdateObjectiveLabel();
        }

        if(dto.LevelObjective == Objective.COLLECT)
        {
            _collectObjective = JsonUtility.FromJson<CollectObjective>(dto.Objective_Data);
            _playerObjectiveAmount = 0;
            _playerObjective = _collectObjective.Amount;
            ObjetiveSprite = SAssetBundles.LoadEnemyIcon(_collectObjective.What);

            UpdateObjectiveLabel();
        }
       

        if(dto.LevelObjective == Objective.MAX_POINTS)
        {
            _playerScore = 0;
        }


        BFHelpers.HideLoading(() => { });
    }

    private void ConfigBossUI(BaseLevelDTO dto)
    {
        // The boss name is the text before the first ':' of the first enemy entry, so "Ogre:3"
        // gives "Ogre". The same text is the icon key and is what EnemyHit compares status names
        // against.
        BossName.text = dto.Enemies[0].Split(':')[0];
        BossImage.sprite = SAssetBundles.LoadEnemyIcon(BossName.text);
        WhiteBossImage.sprite = BossImage.sprite;
        // The white overlay starts fully transparent, and EnemyHit flashes it.
        WhiteBossImage.color = new Color(1, 1, 1, 0);
        LifeLeft.fillAmount = 1f;

    }
    #endregion


    #region> Boss event
    private void EnemyHit(EnemyStatusDTO statusDto)
    {
        if(statusDto.Name == BossName.text)
        {
            // The ratio of current to total value becomes the target fill, which the bar tweens to
            // over 0.25 seconds.
            float value = statusDto.CurrentValue / statusDto.TotalValue;

            LifeLeft.DOFillAmount(value, 0.25f);

            // The overlay snaps to opaque white and then fades to transparent over half a second,
            // giving one flash per hit.
            WhiteBossImage.color = Color.white;
            WhiteBossImage.DOColor(new Color(1, 1, 1, 0), .5f);
        }
    }
    #endregion


    #region> Counter
    private void SetCounter(int amount)
    {
        // Current and max both start at the given amount, so 5 shows "5 / 5" with progress 1.
        _counter        = amount;
        _maxCounter     = amount;

        UpdateCounterLabel();
    }

    private void UpdateCounter(int amount)
    {
        // The signed amount is added without clamping, so the counter can go below zero or above
        // the max.
        _counter    += amount;

        UpdateCounterLabel();
    }

    public void UpdateCounterLabel()
    {
        Counter = $"{_counter} / {_maxCounter}";
        // The float cast keeps the fraction, so 3 of 5 gives 0.6 instead of 0. With a max of zero,
        // the float division gives infinity or NaN rather than throwing.
        CounterProgress = (float)_counter / _maxCounter;
    }
    #endregion


    #region> Timer
    private void StartTimer(BaseLevelDTO dto)
    {
        // The countdown runs only when the level has a positive time limit.
        if(GameController.Instance.LevelTime > 0)
        {
            StartCoroutine(CountdownTimer(GameController.Instance.LevelTime));
        }
    }

    private IEnumerator CountdownTimer(float timeStart)
    {
        float duration = timeStart;
        float startTime = Time.time;
 
        // The loop stops when the elapsed time reaches the duration or the game ends. The last
        // text written stays on the label.
        while (Time.time - startTime < duration && _gameEnded == false)
        {
            float tleft = duration - (Time.time - startTime);

            // The "##" format rounds to whole seconds, so 12.6 shows "13". Values that round to
            // zero show an empty string.
            TimeLeft.text = tleft.ToString("##");
 
            yield return new WaitForEndOfFrame();
        }

    }
    #endregion


    #region> Score
    private void PointScored(int playerId, int amountScored)
    {
        // Only player ids 0, 1 and -1 change the score, but every event refreshes the label. The
        // score is clamped at zero, so 5 plus -8 gives 0.
        if(playerId == 0 || playerId == 1 || playerId == -1)
        {
            _playerScore = Math.Max(0, _playerScore + amountScored);
        }

        UpdateScoreLabel();
    }

    public void UpdatePlayerHealth()
    {
        if(_bossMode)
        {
            // Starting from 90 total, successive calls leave 60, 30 and 0, giving fills of 0.667,
            // 0.333 and 0. There is no floor, so further calls go negative.
            _playerCurrentLife -= _playerThirdOfLife;
            PlayerScore_Progress.fillAmount = _playerCurrentLife / _playerTotalLife;
        } 
    }

    public void UpdateScoreLabel()
    {
        // The label is written only in plain points or max-points mode: not a boss level and no
        // kill or collect objective.
        if(!_bossMode && _killObjective == null && _collectObjective == null)
        {
            // With a target of 100 and a score of 40, the label shows "40/100" and the fill is
            // 0.4. Without a target, only the bare score shows and the fill stays empty.
            PointsScore.text = _pointObjective > 0 ? string.Format("{0}/{1}", _playerScore, _pointObjective) : _playerScore.ToString();

            PlayerScore_Progress.fillAmount = _pointObjective > 0 ? _playerScore / _pointObjective : 0f;
        }
    }
    #endregion


    #region> Kill Objective
    // Kill objective event
    private void EnemyKilled(Enemy en, bool wasHitByPlayer)
    {
        // A kill counts whenever the enemy name matches the target, whoever hit it. Collect, by
        // contrast, also requires a capture by the player.
        if(_killObjective != null && _killObjective.What == en.NameInPlayfab)
        {
            _playerObjectiveAmount++;
            UpdateObjectiveLabel();
        }
    }

    // Collect objective event
    private void SheepCaptured(Enemy en, bool wasCapturedByPlayer)
    {
        if(_collectObjective != null && wasCapturedByPlayer && _collectObjective.What == en.NameInPlayfab)
        {
            _playerObjectiveAmount++;
            UpdateObjectiveLabel();
        }
    }

    private void UpdateObjectiveLabel()
    {
        // Collecting 3 of 10 shows "3/10" with a fill of 0.3. Progress is not capped at 1, and a
        // target of 0 makes the division infinite or NaN.
        PlayerObjective = string.Format("{0}/{1}", _playerObjectiveAmount, _playerObjective);
        PlayerObjective_Progress = _playerObjectiveAmount / _playerObjective;
        PointsScore.text = PlayerObjective;
        PlayerScore_Progress.fillAmount = PlayerObjective_Progress;
    }
    #endregion


    #region> End Game
    private void GameEnded()
    {
        _gameEnded = true;
    }
    #endregion
}
