/*
 * An enemy that ignores player hits and only takes other damage. Bunnyzord's OnStartPowerCell
 * event resets its health; on death it notifies Bunnyzord and switches from the enabled visual to
 * the disabled one.
 */
using Spine.Unity;
using UnityEngine;
using System;
using Midelio;

public class PowerCell : Enemy
{
    public GameObject CellEnabled;
    public GameObject CellDisabled;

    public Transform[] ElectroConnections;

    public override void OnEnable()
    {
        base.OnEnable();
        Bunnyzord.OnStartPowerCell += StartPowerCell;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        Bunnyzord.OnStartPowerCell -= StartPowerCell;
    }

    protected override void Start()
    {
        base.Start();
        Config.WhackStayTime = Single.MaxValue;
        ConfigEnemy(null);
    }

    void StartPowerCell(int hp)
    {
        // A multiplier of 1 makes the event's hp the health as given, and then ConfigEnemy
        // reapplies the config.
        Config.Health = hp;
        Config.HealthMultiplier = 1;
        ConfigEnemy(null);
    }

    public override bool Smash(float damage, bool hitByPlayer)
    {
        // Player hits return false without reaching base.Smash.
        return !hitByPlayer && base.Smash(damage, hitByPlayer);
    }

    protected override void HandleEnemyDeath()
    {
        base.HandleEnemyDeath();
        Bunnyzord.PowerCellDestroyed();
        CellDisabled.SetActive(true);
        CellEnabled.SetActive(false);
        for (int i = 0; i < ElectroConnections.Length; i++)
        {
        }
    }

}
