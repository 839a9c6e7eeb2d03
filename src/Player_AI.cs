/*
 * A computer opponent that drives an AI_Hammer once the game starts, using the game controller's
 * list of on-screen enemies. Each loop waits a fixed gap plus a jittered reaction delay, then
 * attacks with chance ProbabilityOfHitting. It targets a remembered priority enemy first,
 * otherwise a staying special scoring enemy, then any staying scoring enemy, and failing those it
 * holds a GOOD-type enemy. Sometimes it picks a negative-point target instead, and picking a
 * special one idles the AI for a penalty time. After each target, the ordered and hold-multiple
 * chains choose the next priority enemy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Midelio;

public class Player_AI : MonoBehaviour
{
    public AI_Hammer Hammer;
    public float SecondsBetweenSmashes = .3f;
    public float SecondsBetweenSmashesOnSameTarget = .05f;
    public float ProbabilityOfHitting = 1f;
    public float ProbabilityOfHittingWrongTarget = .1f;
    public float ReflexesDelay = .7f;
    public float DelayOffset = 0.1f;

    public float AIPenaltyIdleTime = 4f;

    private List<Enemy> _currentEnemies;
    private Enemy _priorityEnemy;

    void OnEnable()
    {
        GameEvents.OnGameStarted += GameStarted;
        GameEvents.OnGameEnded += GameEnded;
    }

    void OnDisable()
    {
        GameEvents.OnGameStarted -= GameStarted;
        GameEvents.OnGameEnded -= GameEnded;
    }

    private void GameEnded()
    {
        StopAllCoroutines();
    }

    private void GameStarted(BaseLevelDTO dto)
    {
        // Holds a reference to the controller's list, so enemies added or removed there are seen
        // here.
        _currentEnemies = Singleton<GameController>.Instance._enemiesOnScreen;
        Hammer.IsPlayerHammer = false;

        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        while (true)
        {
            yield return new WaitForSeconds(SecondsBetweenSmashes);
            // The reaction delay is uniform in ReflexesDelay ± DelayOffset. The defaults give 0.6
            // to 0.8 s on top of the 0.3 s gap.
            yield return new WaitForSeconds(Random.Range(ReflexesDelay - DelayOffset, ReflexesDelay + DelayOffset));

            float prob = Random.Range(0.0f, 1.0f);

            if (prob < ProbabilityOfHitting)
            {
                if (_priorityEnemy != null)
                {
                    yield return HitEnemy(_priorityEnemy);
                }
                else if (_currentEnemies.Count > 0)
                {
                    float probWrong = Random.Range(0.0f, 1.0f);

                    Enemy e;

                    // With the default 0.1, about one attack in ten looks for a staying
                    // negative-point enemy instead of a scoring one.
                    if (probWrong < ProbabilityOfHittingWrongTarget)
                    {
                        e = _currentEnemies
                            .Where(en => en.Config.Points < 0 && en.State == Enemy.EnemyState.STAYING).FirstOrDefault();

                        if (e != null)
                        {
                            // The penalty runs alongside the hit and only takes effect for special
                            // enemies.
                            StartCoroutine(HandleAIPenalty(e));
                        }
                    }
                    else
                    {
                        e = _currentEnemies
                            .Where(en => en.Config.Points > 0 && en.State == Enemy.EnemyState.STAYING && en.Config.Type == EnemyType.SPECIAL).FirstOrDefault();

                        if (e == null)
                        {
                            e = _currentEnemies
                               .Where(en => en.Config.Points > 0 && en.State == Enemy.EnemyState.STAYING).FirstOrDefault();
                        }                       
                    }

                    if (e != null)
                    {
                        yield return HitEnemy(e);
                    }
                    else
                    {
                        // When no scoring target is staying, any GOOD enemy is held instead,
                        // whatever its state.
                        e = _currentEnemies
                            .Where(en => en.Config.Type == EnemyType.GOOD).FirstOrDefault();

                        if (e != null)
                        {
                            yield return HitEnemy(e, true);
                        }
                    }
                }
            }
        }       
    }

    private IEnumerator HandleAIPenalty(Enemy e)
    {
        if (e != null && e.Config.Type == EnemyType.SPECIAL)
        {
            float realProb = this.ProbabilityOfHitting;
            // A hit probability of zero makes every Play pass skip attacking until the idle time
            // ends and the saved value is restored.
            this.ProbabilityOfHitting = 0.0f;
            yield return new WaitForSeconds(AIPenaltyIdleTime);
            this.ProbabilityOfHitting = realProb;
        }
    }

    private IEnumerator HitEnemy(Enemy enemy, bool isHoldingSheep = false)
    {
        // Strikes again every SecondsBetweenSmashesOnSameTarget until the enemy dies or is
        // deactivated.
        while (enemy.IsAlive() && enemy.gameObject.activeSelf)
        {
            if (enemy.Config.AI_Behaviour == AI_Behaviour.HOLD || isHoldingSheep)
            {
                Hammer.Hold(enemy, enemy.gameObject.transform.position);
            }
            else if (enemy.Config.AI_Behaviour == AI_Behaviour.HOLD_MULTIPLE)
            {
                Hammer.Hold(enemy, enemy.gameObject.transform.position);
                // A hold-multiple target gets one hold, and then the loop exits to pick the next
                // target.
                break;
            }
            else
            {
                Hammer.Smash(enemy);
            }

            yield return new WaitForSeconds(SecondsBetweenSmashesOnSameTarget);
        }


        if (enemy.Config.AI_Behaviour == AI_Behaviour.ORDERED)
        {
            FindNextOrderedEnemy(enemy);
        }
        else if (enemy.Config.AI_Behaviour == AI_Behaviour.HOLD_MULTIPLE)
        {
            FindNextHoldMultipleEnemy(enemy);
        }
        else
        {
            // Other behaviours clear the priority so that the next pass chooses a new target.
            _priorityEnemy = null;
        }

        yield return new WaitForEndOfFrame();
    }

    private void FindNextHoldMultipleEnemy(Enemy enemy)
    {
        HoldMultipleEnemy e = (HoldMultipleEnemy)enemy;
        var options = _currentEnemies.Where(en => en.Config.Points > 0 && en.State == Enemy.EnemyState.STAYING && en is HoldMultipleEnemy).ToList();

        for (int i = 0; i < options.Count; i++)
        {
            HoldMultipleEnemy toBeHolded = (HoldMultipleEnemy)options[i];

            // The first staying, scoring hold-multiple enemy that is not already held becomes the
            // priority; if none is found, the priority is cleared.
            if (!toBeHolded.IsBeingHolded())
            {
                _priorityEnemy = toBeHolded;
                return;
            }
        }

        _priorityEnemy = null;
    }

    private void FindNextOrderedEnemy(Enemy enemy)
    {
        OrderedEnemy e = (OrderedEnemy)enemy;
        int nextOrder = e.OrderNumber + 1;

        var options = _currentEnemies.Where(en => en.Config.Points > 0 && en.State == Enemy.EnemyState.STAYING && en is OrderedEnemy).ToList();
        // If several enemies share the next order number, the last one in list order wins.
        _priorityEnemy = null;

        for (int i = 0; i < options.Count; i++)
        {
            OrderedEnemy o = (OrderedEnemy)options[i];

            if (o.OrderNumber == nextOrder)
            {
                _priorityEnemy = o;
            }
        }
    }
}

public static class AI_Behaviour
{
    /// <summary>
    /// HitEnemy and the follow-up logic compare Config.AI_Behaviour with these strings to decide
    /// how to strike.
    /// </summary>
    public static string NORMAL = "Normal";
    public static string HOLD = "Hold";
    public static string ORDERED = "Ordered";
    public static string HOLD_MULTIPLE = "Hold_Multiple";
}
