/*
 * A boss that cannot be hurt by direct hits and is defeated only when nine power-cell destructions
 * arrive through the static OnPowerCellDestroyed event. An intro coroutine shakes the screen and
 * then reveals the boss, announces power cells with 10 HP and starts an endless attack loop. Each
 * attack charges for five seconds, and any smash not made by the player cancels it. An attack that
 * is not cancelled deals a little over a third of the player's health, which ConfigEnemy must have
 * cached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Bunnyzord : Enemy
{
    private BoxCollider _hitCollider;
    private HitFxController _hitController;
    private int cellsLeft;
    private bool _attackPrevented;
    private float _playerCurrentLife;
    private float _playerThirdOfLife;

    /// <summary>
    /// Static events shared by every Bunnyzord and power cell, and any subscriber stays registered
    /// only while its object is enabled.
    /// </summary>
    public static System.Action OnPowerCellDestroyed;
    public static System.Action<int> OnStartPowerCell;

    public static void PowerCellDestroyed()
    {
        if (OnPowerCellDestroyed != null) OnPowerCellDestroyed();
    }

    public static void StartPowerCell(int HP)
    {
        if (OnStartPowerCell != null) OnStartPowerCell(HP);
    }

    public void ConfigEnemy()
    {
        _playerCurrentLife = SPlayfab.GetPlayerHealth();
        // Example: 90 health gives a third of 30, so an uncancelled shot deals 33 and three shots
        // (99) exceed the full 90.
        _playerThirdOfLife = _playerCurrentLife / 3.0f;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The counter is reset on every enable, so nine CellDestroyed calls after enabling report
        // the kill.
        cellsLeft = 9;

        OnPowerCellDestroyed += CellDestroyed;
        _hitController = GetComponent<HitFxController>();
        _hitCollider = GetComponent<BoxCollider>();
    }
    public override void OnDisable()
    {
        base.OnDisable();
        OnPowerCellDestroyed -= CellDestroyed;
    }

    private void CellDestroyed()
    {
        cellsLeft--;
        if (cellsLeft <= 0)
        {
            GameEvents.EnemyKilled(this, true);
        }
    }

    public override bool Smash(float damage, bool hitByPlayer) //Desactiva a los circulos de ataque
    {
        if (!hitByPlayer)
            _attackPrevented = true;

        // Always false, so the boss never counts as damaged by a smash.
        return false;
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(IntroShakeFx());
    }

    IEnumerator Attack()
    {
        _attackPrevented = false;

        float attackTime = 5f;
        var track = _anim.state.SetAnimation(0, "Charge", false);
        // Stretches the Charge animation to fill the attack time: a 1.25 s clip gets a TimeScale
        // of 0.25 and lasts 5 s.
        track.TimeScale = track.Animation.Duration / attackTime;
        var t = Time.time;
        while ((Time.time - t < attackTime) && !_attackPrevented)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!_attackPrevented)
        {
            _anim.state.SetAnimation(0, "Shot", false);
            _anim.state.AddAnimation(0, "Idle", true, 0f);
            GameEvents.TookDamage(_playerThirdOfLife * 1.1f); //Un poco mas para evitar falopas con el travel
            // Waits for the Shot clip's length in real time, then starts a fresh Attack coroutine
            // while this one finishes.
            yield return new WaitForSecondsRealtime(_anim.state.GetCurrent(0).Animation.Duration);
            StartCoroutine(Attack());
        }
        else
        {
            _anim.state.SetAnimation(0, "Idle", true);
            // A cancelled charge rests in Idle for 3 seconds before the next attack.
            yield return new WaitForSeconds(3f);
            StartCoroutine(Attack());
        }

        yield return new WaitForEndOfFrame();
    }

    IEnumerator IntroShakeFx() //Hace temblar a la pantalla y espera para que inicie
    {
        EnemyEvents.DisableHammer();
        // The boss graphic, its collider and the hammer stay off during the 2-second shake.
        _anim.gameObject.SetActive(false);
        _hitCollider.enabled = false;

        float duration = 2f;
        Midelio.ScreenShake.ShakeScreen(new Midelio.Shake(0.25f, duration));
        yield return new WaitForSeconds(2f);

        GameObject whiteOverlay = SAssetBundles.LoadUIElement("UI/gameplay", "WhiteOverlay");
        GameObject wo = Instantiate(whiteOverlay, GameUI.Instance.transform);

        yield return new WaitForSeconds(0.1f);

        _anim.gameObject.SetActive(true);
        _anim.state.SetAnimation(0, "Appears", false);
        if (_anim != null)
            _anim.state.AddAnimation(0, "Idle", true, 0f);

        // Passes 10 as the HP argument to every subscriber of OnStartPowerCell.
        StartPowerCell(10);

        GameEvents.EnableHammer();
        StartCoroutine(Attack());
        _hitCollider.enabled = true;
        yield return null;
    }
}
