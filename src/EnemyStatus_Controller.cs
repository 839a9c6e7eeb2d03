/*
 * Shows the icon and health bar of the enemy hit most recently, either by the player or by others,
 * as chosen by IsPlayerStatus. EnableEnemyStatus shows the panel and subscribes EnemyHit to status
 * events, and each EnemyStatusDTO carries one event's data. A priority lock keeps a
 * higher-priority enemy on display until a timer lets any enemy through again.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnemyStatus_Controller : MonoBehaviour
{
    [Header("Timers")]
    public float TimeToHide;
    public float TimeToHideWhenKilled;

    [Header("Other")]
    public GameObject Cross;
    public GameObject Check;
    public GameObject EnemyPanel;

    public TextMeshProUGUI Progress_label;
    public Image Progress;
    public Image EnemySprite;
    public bool IsPlayerStatus;

    private Coroutine _hideCoroutine;
    private bool _statusEnabled;
    /// <summary>
    /// -1 accepts any priority; otherwise it holds the priority of the enemy last shown until
    /// HidePanel resets it.
    /// </summary>
    private int _lastPriority = -1;

    public void EnableEnemyStatus()
    {
        EnemyPanel.SetActive(true);
        EnemyEvents.OnEnemyStatusChanged += EnemyHit;
        _statusEnabled = true;
    }

    private void OnDisable()
    {
        // Unsubscribes only if EnableEnemyStatus ran, matching the subscription.
        if (_statusEnabled)
            EnemyEvents.OnEnemyStatusChanged -= EnemyHit;
    }

    private void EnemyHit(EnemyStatusDTO statusDto)
    {
        if (statusDto.HitByPlayer == IsPlayerStatus)
        {
            // Equal or higher priority replaces what is shown, and lower priority is ignored while
            // the lock lasts, e.g. priority 1 cannot replace priority 3.
            if (_lastPriority <= statusDto.Priority)
            {
                EnemySprite.sprite = SAssetBundles.LoadEnemyIcon(statusDto.Name);

                Cross.SetActive(false);
                Check.SetActive(false);

                if (statusDto.Type == EnemyType.BAD || statusDto.Type == EnemyType.SPECIAL)
                {
                    if (statusDto.IsFirstHit)
                    {

                    }
                }
                _lastPriority = statusDto.Priority;

                // Restarts the timer so the lock lasts from the latest accepted hit.
                if (_hideCoroutine != null)
                {
                    StopCoroutine(_hideCoroutine);
                }

                Progress.fillAmount = statusDto.CurrentValue / statusDto.TotalValue;
                // An empty or full bar ends the display: Check for a GOOD enemy that is not on its
                // first hit, Cross for everything else, and TimeToHideWhenKilled instead of
                // TimeToHide.
                if (Progress.fillAmount == 0 || Progress.fillAmount == 1)
                {
                    if (statusDto.Type == EnemyType.GOOD && !statusDto.IsFirstHit)
                        Check.SetActive(true);
                    else
                        Cross.SetActive(true);

                    _hideCoroutine = StartCoroutine(HidePanel(TimeToHideWhenKilled));
                }
                else
                    _hideCoroutine = StartCoroutine(HidePanel(TimeToHide));
            }
        }
    }

    /// <summary>
    /// After the delay it only resets the priority lock; it does not touch the panel.
    /// </summary>
    private IEnumerator HidePanel(float timeToHide)
    {
        yield return new WaitForSeconds(timeToHide);
        _lastPriority = -1;
    }
}

public class EnemyStatusDTO
{
    public int Priority;
    public string Name;
    public float CurrentValue;
    public float TotalValue;
    public bool HitByPlayer;
    public EnemyType Type;
    public bool IsFirstHit;

    /// <summary>
    /// A zero argument means read it from the enemy: 0 current falls back to GetCurrentHealth and 0
    /// total to Config.MaxHealth, so an explicit 0 cannot be passed through.
    /// </summary>
    public EnemyStatusDTO(Enemy enemy, bool hitByPlayer, float currentValue = 0f, float totalValue = 0f, bool isFirstHit = true)
    {
        Priority = enemy.Config.Priority;
        IsFirstHit = isFirstHit;

        if (currentValue == 0f)
            CurrentValue = enemy.GetCurrentHealth();
        else
            CurrentValue = currentValue;

        if (totalValue == 0f)
            TotalValue = enemy.Config.MaxHealth;
        else
            TotalValue = totalValue;

        HitByPlayer = hitByPlayer;
        Type = enemy.Config.Type;
        Name = enemy.NameInPlayfab;
    }
}
