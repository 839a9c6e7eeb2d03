/*
 * Shows a tutorial hand or hammer over enemies the player has not yet handled enough times.
 * ConfigInGameHelp must be called first. It subscribes to the events, loads per-enemy counts from
 * player data and builds the list of level enemies whose count is below HelpTimes. Kill, capture,
 * survive and link events raise those counts through UpdateKnownEnemies. Spawn events, and events
 * where the marked enemy is dealt with, call ShowUnknownHelp to pick the next unknown enemy on
 * screen. Only one hint runs at a time, guarded by _isHelpIsRunning, and the counts are written
 * back to player data when the game ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Spine.Unity;
using Newtonsoft.Json;

/// <summary>
/// Container serialized to and from player data under the "in_game_help" key.
/// </summary>
[Serializable]
public class InGameHelpEnemies
{
    public List<InGameHelpEnemy> Enemies;
}

[Serializable]
public class InGameHelpEnemy
{
    public string   Name;
    /// <summary>
    /// Number of times this enemy has been handled. UpdateKnownEnemies never raises it past
    /// HelpTimes.
    /// </summary>
    public int      Spawns;
}

public class InGameHelp : MonoBehaviour
{
    #region> Variables
    [SerializeField]
    private SkeletonAnimation _handAnimation;
    [SerializeField]
    private SkeletonAnimation _hammerAnimation;

    /// <summary>
    /// True while a hint is showing. While it is set, ShowUnknownHelp does nothing, so hints never
    /// overlap.
    /// </summary>
    private bool _isHelpIsRunning;

    /// <summary>
    /// An enemy counts as known once its saved count reaches this value.
    /// </summary>
    public int HelpTimes = 3;

    private Dictionary<string, int> _killedEnemies;
    /// <summary>
    /// The enemy the current hint points at. Handlers compare incoming enemies against it to know
    /// when the hint is finished.
    /// </summary>
    private Enemy _markedEnemy;

    private Dictionary<string, int> _wrongKilledEnemies;
    private InGameHelpEnemies _knownEnemies;
    private List<EnemyConfig> _levelEnemies;
    private List<string> _unknownEnemies;
    /// <summary>
    /// Set in ConfigInGameHelp, where the subscriptions are made. OnDisable unsubscribes only when
    /// this flag is set.
    /// </summary>
    private bool _hasHelp;
    #endregion


    #region> Base
    private void OnDisable()
    {
        if(_hasHelp)
        {
            Unsuscribe();
        }
        
    }

    private void Suscribe()
    {
        GameEvents.OnEnemySpawning += EnemySpawn;
        GameEvents.OnEnemySurvived += EnemySurvived;
        GameEvents.OnEnemyKilled += EnemyKilled;

        EnemyEvents.OnSheepCaptured += SheepCaptured;
        GameEvents.OnCameraMaskClean += StopSwipe;
        EnemyEvents.OnShowSplash += ShowSplashHelpOnEnemyKill;

        GameEvents.OnGameEnded += EndGame;


        EnemyEvents.OnLinkBroken += LinkBroken;
        EnemyEvents.OnLinkPartialBroken += NextLink;
        EnemyEvents.OnLinkSurvived += LinkSurvived;
    }

    private void Unsuscribe()
    {
        GameEvents.OnEnemySpawning -= EnemySpawn;
        GameEvents.OnEnemySurvived -= EnemySurvived;
        GameEvents.OnEnemyKilled -= EnemyKilled;

        EnemyEvents.OnSheepCaptured -= SheepCaptured;
        GameEvents.OnCameraMaskClean -= StopSwipe;
        EnemyEvents.OnShowSplash -= ShowSplashHelpOnEnemyKill;

        GameEvents.OnGameEnded -= EndGame;


        EnemyEvents.OnLinkBroken -= LinkBroken;
        EnemyEvents.OnLinkPartialBroken -= NextLink;
        EnemyEvents.OnLinkSurvived -= LinkSurvived;
    }
    #endregion


    #region> Inference
    public void ConfigInGameHelp(List<EnemyConfig> levelEnemies)
    {
        // Event handlers start receiving calls only from this point, so nothing reacts before the
        // level enemies and counts are loaded.
        _hasHelp = true;

        if(_hasHelp)
        {
        Suscribe();
        }

        // Scaling via main camera aspect ratio, so it also work with 18:9 resolutions.
        float aspectRatio = (16f/9f) * Camera.main.aspect;
        // The scale is multiplied into the existing one. At a 16:9 aspect the factor is about
        // 3.16, and repeated calls compound it.
        transform.localScale *= aspectRatio;

        _levelEnemies = levelEnemies;
        _wrongKilledEnemies = new Dictionary<string, int>();
        _killedEnemies      = new Dictionary<string, int>();

        // Returns the saved counts, or null when none are stored. A null result is replaced with
        // an empty list so later loops and the end-of-game save always have a list.
        _knownEnemies = PFPlayerData.GetFromPlayerData<InGameHelpEnemies>("in_game_help");

        if(_knownEnemies == null)
        {
            _knownEnemies = new InGameHelpEnemies()
            {
                Enemies = new List<InGameHelpEnemy>()
            };
        }

        _unknownEnemies = new List<string>();

        // A level enemy is unknown unless a saved entry with the same name has reached HelpTimes.
        // With HelpTimes 3, a saved count of 2 still marks it unknown. Duplicate names in the
        // level list produce duplicate entries.
        foreach(EnemyConfig enemyConfig in _levelEnemies)
        {
            bool known = false;
            
            foreach(InGameHelpEnemy inGameEnemy in _knownEnemies.Enemies)
            {
                if(enemyConfig.Name == inGameEnemy.Name && inGameEnemy.Spawns >= HelpTimes)
                {
                    known = true;
                }
            }

            if(!known)
            {
                _unknownEnemies.Add(enemyConfig.Name);  
            }
        }
    }

    private void EndGame()
    {
        _handAnimation.gameObject.SetActive(false);
        _hammerAnimation.gameObject.SetActive (false);
        // Counts are persisted only here, on the game-ended event.
        PFPlayerData.SetPlayerData("in_game_help", _knownEnemies);
    }

    private void UpdateKnownEnemies(string enemyName)
    {
        // This finds the entry by name and raises its count, capped at HelpTimes, or appends a new
        // entry with a count of 1. When the resulting count reaches HelpTimes, the name leaves the
        // unknown list. With HelpTimes 3, a count of 2 becomes 3 and the name is removed.
        bool enemyFound = false;
        int enemyIndex = 0;

        for(int i = 0; i < _knownEnemies.Enemies.Count; i++)
        {
            InGameHelpEnemy ige = _knownEnemies.Enemies[i];

            if(ige.Name == enemyName)
            {
                enemyIndex = i;
                enemyFound = true;

                if(ige.Spawns < HelpTimes)
                {
                    ige.Spawns ++;
                }

                break;
            }
        }

        if(!enemyFound)
        {
            enemyIndex = _knownEnemies.Enemies.Count;

            _knownEnemies.Enemies.Add(new InGameHelpEnemy()
            {
                Name = enemyName,
                Spawns = 1
            });
        }

        if(_knownEnemies.Enemies[enemyIndex].Spawns >= HelpTimes)
        {
            // List.Remove drops only the first matching entry and does nothing if the name is
            // absent.
            _unknownEnemies.Remove(enemyName);
        }
    }
    #endregion


    #region> Help
    private void EnemySpawn(bool isAppearing, int holeId)
    {
        // Every spawn tries to start a hint if none is running. The spawn arguments are not used.
        ShowUnknownHelp();
    }

    private void EnemyKilled(Enemy e, bool wasHitByPlayer)
    {
        // A kill counts toward learning only for enemies that are not GOOD and that cost points
        // when left alive.
        if(e.Config.Type != EnemyType.GOOD && e.Config.PointsLostIfNotKilled > 0)
        {
            UpdateKnownEnemies(e.Config.Name);

        }

        if(e == _markedEnemy)
        {
            // When the marked enemy is handled, both helpers are hidden and the next unknown enemy
            // on screen is picked.
            _handAnimation.gameObject.SetActive(false);
            _hammerAnimation.gameObject.SetActive(false);
            _isHelpIsRunning = false;

            ShowUnknownHelp();
        }
    }

    private void SheepCaptured(Enemy e, bool wasCapturedByPlayer)
    {
        // A capture counts for any enemy, whatever its type.
        UpdateKnownEnemies(e.Config.Name);

        if(e == _markedEnemy)
        {
            _handAnimation.gameObject.SetActive(false);
            _hammerAnimation.gameObject.SetActive(false);
            _isHelpIsRunning = false;

            ShowUnknownHelp();
        }
    }

    private void EnemySurvived(Enemy enemy)
    {
        // For GOOD enemies, surviving is what counts as handling them, so a survival raises their
        // count.
        if(enemy.Config.Type == EnemyType.GOOD)
        {
            UpdateKnownEnemies(enemy.Config.Name);
        }

        // SwipeAndSmash enemies are not released here. Their hint ends through the link events
        // instead.
        if(enemy == _markedEnemy && _markedEnemy.Config.AI_Behaviour != "SwipeAndSmash")
        {
            _handAnimation.gameObject.SetActive(false);
            _hammerAnimation.gameObject.SetActive(false);
            _isHelpIsRunning = false;

            ShowUnknownHelp();
        }
        
        
    }

    private void ShowUnknownHelp()
    {
        if(!_isHelpIsRunning)
        {
            bool helpFound = false;

            // On-screen enemies are scanned in order, and the first one that is unknown, not
            // already marked, costs points when left alive and is not named "LinkSibling" is
            // marked. The inner break and the helpFound flag exit both loops.
            foreach(Enemy enemyOnScreen in GameController.Instance._enemiesOnScreen)
            {
                
                foreach(string unknownEnemy in _unknownEnemies)
                {
                    if(enemyOnScreen.Config.Name == unknownEnemy &&
                    enemyOnScreen != _markedEnemy &&
                    enemyOnScreen.Config.PointsLostIfNotKilled > 0 &&
                    enemyOnScreen.Config.Name != "LinkSibling")
                    {
                        _markedEnemy = enemyOnScreen;
                        SetAnimation();
                        // The flag is set after SetAnimation, so the hint counts as running even
                        // for behaviours that show nothing.
                        _isHelpIsRunning = true;
                        helpFound = true;
                        break;
                    }
                }

                if(helpFound)
                {
                    break;
                } 
            }
        }
    }

    private void StopSwipe()
    {
        // Triggered by the camera mask clean event. It ends any hint and counts one "Worm"
        // encounter, whichever enemy was marked.
        SetAnimation(HelpingHandAnimation.NONE);
        _handAnimation.gameObject.SetActive(false);
        _hammerAnimation.gameObject.SetActive(false);
        _isHelpIsRunning = false;
        
        UpdateKnownEnemies("Worm");
    }

    private void ShowSplashHelpOnEnemyKill()
    {
        // This runs only while "Worm" is still unknown. It replaces any running hint, clearing the
        // marked enemy so the next ShowUnknownHelp can pick any candidate.
        if(_unknownEnemies.Contains("Worm"))
        {
            if(_isHelpIsRunning)
            {
                SetAnimation(HelpingHandAnimation.NONE);
                _markedEnemy = null;
            }
            else
            {
                _isHelpIsRunning = true;
            }

            // The hand is detached to the scene root and placed at the origin before swiping.
            _handAnimation.transform.SetParent(null, false);
            _handAnimation.transform.localPosition = Vector3.zero;
            SetAnimation(HelpingHandAnimation.SWIPE);
        }
    }
    #endregion


    #region> Animation helper functions
    private void SetAnimation()
    {
        // The hint is chosen by the marked enemy's AI_Behaviour. "Normal" shows the hammer 1.5
        // units to the right, "Hold" shows the hand 2.5 units to the right, and "SwipeAndSmash"
        // starts the link path coroutine. Any other behaviour leaves both helpers hidden.
        string currentAnim = _markedEnemy.Config.AI_Behaviour;
        _hammerAnimation.gameObject.SetActive(false);
        _handAnimation.gameObject.SetActive(false);

        switch(currentAnim)
        {
            case "Normal":
                _hammerAnimation.gameObject.SetActive(true);
                _hammerAnimation.state.SetAnimation(0, "spinner", true);
                // Parenting to the enemy's parent puts both in the same space, so the enemy's
                // local x can be offset directly while y is fixed.
                _hammerAnimation.transform.SetParent(_markedEnemy.transform.parent, false);
                _hammerAnimation.transform.localPosition = new Vector3(_markedEnemy.transform.localPosition.x + 1.5f, -0.5f, 0);
    break;

            case "Hold":
                _handAnimation.gameObject.SetActive(true);
                _handAnimation.state.SetAnimation(0, "Hold", true);
                _handAnimation.transform.SetParent(_markedEnemy.transform.parent, false);
                _handAnimation.transform.localPosition = new Vector3(_markedEnemy.transform.localPosition.x + 2.5f, -1.5f, 0);
    break;

            case "SwipeAndSmash":
                // This cast requires every SwipeAndSmash enemy to be a LinkEnemy. Any other type
                // throws InvalidCastException.
                _linkController = ((LinkEnemy)_markedEnemy)._linkController;
                _handAnimation.transform.SetParent(null, false);
                _linkSegment = 0;
                _linkCoroutine = StartCoroutine(LinkHelp());
    break;
        }
    }

    public void SetAnimation(HelpingHandAnimation animation)
    {
        // NONE or any other value falls to the default case, which hides only one helper: the hand
        // if it is active, otherwise the hammer.
        switch(animation)
        {
            case HelpingHandAnimation.HOLD:
                _handAnimation.gameObject.SetActive(true);
                _handAnimation.state.SetAnimation(0, "Hold", true);
            break;

            case HelpingHandAnimation.SWIPE:
                _handAnimation.gameObject.SetActive(true);
                _handAnimation.state.SetAnimation(0, "Swipe", true);
            break;

            case HelpingHandAnimation.SMASH:
                _hammerAnimation.gameObject.SetActive(true);
                _hammerAnimation.state.SetAnimation(0, "spinner", true);
            break;
            
            default:
                if(_handAnimation.gameObject.activeInHierarchy)
                {
                    _handAnimation.gameObject.SetActive(false);
                }
                else if(_hammerAnimation.gameObject.activeInHierarchy)
                {
                    _hammerAnimation.gameObject.SetActive(false);
                }
            break;
        }
    }
    #endregion


    #region> Link helpers
    // If player has to swipe through link 
    public int LinkHelpSpeed = 5;
    private LinkController _linkController;
    private int _linkSegment;
    private Vector3 _startLink;
    private Vector3 _endLink;
    private Coroutine _linkCoroutine;

    private IEnumerator LinkHelp()
    {
        float time = 0;
        float currentTime = 0;

        // Polls each frame until the segment has a nonzero length. The duration is distance
        // divided by speed, so 10 units at 5 takes 2 seconds.
        while(time == 0)
        {
            _startLink = _linkController.GetLinkSartPosition(_linkSegment);
            _endLink = _linkController.GetLinkEndPosition(_linkSegment);
            time = Vector3.Distance(_startLink, _endLink) / LinkHelpSpeed;

            yield return null;
        }

        // Fixed offset from the path point: 2.4 units right and 0.35 down.
        Vector3 handOffset = Vector3.right * 2.4f - Vector3.up * .35f;
        _handAnimation.gameObject.SetActive(true);
        _handAnimation.state.SetAnimation(0, "Hold2", true);

        // Loops forever. Only StopCoroutine in LinkBroken or LinkSurvived ends it.
        while(true)
        {
            // Once the elapsed time passes the duration, it wraps to zero so the swipe repeats
            // from the start.
            if(currentTime > time)
            {
                currentTime = 0;
            }

            // The endpoints are read every frame, so a segment change in NextLink redirects the
            // hand. The duration is not recomputed for the new segment.
            _handAnimation.transform.position = Vector3.Lerp(_startLink, _endLink, currentTime / time) + handOffset;
            
            yield return null;

            currentTime += Time.deltaTime;
        }
    }

    private void LinkBroken()
    {
        // All three link handlers act only while LinkHelp is showing: the marked enemy is
        // SwipeAndSmash and the visible hand plays "Hold2" on track 0.
        if(_markedEnemy != null && _markedEnemy.Config.AI_Behaviour == "SwipeAndSmash" && _handAnimation.gameObject.activeSelf && _handAnimation.state.GetCurrent(0).Animation.Name == "Hold2")
        {
            UpdateKnownEnemies(_markedEnemy.Config.Name);
            StopCoroutine(_linkCoroutine);
            _linkController = null;
            _handAnimation.gameObject.SetActive(false);
            _isHelpIsRunning = false;
            ShowUnknownHelp();
        }
    }

    private void NextLink(int segment, bool up)
    {
        if(_markedEnemy != null && _markedEnemy.Config.AI_Behaviour == "SwipeAndSmash" && _handAnimation.gameObject.activeSelf && _handAnimation.state.GetCurrent(0).Animation.Name == "Hold2")
        {
            // Each partial break counts as one encounter with the marked enemy.
            UpdateKnownEnemies(_markedEnemy.Config.Name);

            // The hint advances only when the broken segment is the one currently shown and the up
            // flag is set.
            if(_linkSegment == segment)
            {
                if(up && _linkController != null)
                {
                    _linkSegment++;
                    _startLink = _linkController.GetLinkSartPosition(_linkSegment);
                    _endLink = _linkController.GetLinkEndPosition(_linkSegment);
                }
            }
        }
    }

    private void LinkSurvived()
    {
        // Unlike LinkBroken, a link that survives ends the hint without raising the enemy's count.
        if(_markedEnemy != null && _markedEnemy.Config.AI_Behaviour == "SwipeAndSmash" && _handAnimation.gameObject.activeSelf && _handAnimation.state.GetCurrent(0).Animation.Name == "Hold2")
        {
            _handAnimation.gameObject.SetActive(false);
            _hammerAnimation.gameObject.SetActive(false);
            StopCoroutine(_linkCoroutine);
            _linkController = null;
            _isHelpIsRunning = false;

            ShowUnknownHelp();
        }
    }
    #endregion
}
