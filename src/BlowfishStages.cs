/*
 * Serializable boss level data holding an array of blowfish stage configurations.
 */
using System;

[Serializable]
public class BlowfishStages : BossLevelDTO
{
    public BlowfishBossConfig[] Stages;
}
