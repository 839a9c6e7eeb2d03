/*
 * Serializable settings for one blowfish boss stage: size range, push, speed and health, plus
 * sheep count and movement.
 */
using System;

[Serializable]
public class BlowfishBossConfig
{
	public string StageName = "StageOne";
	public float Size = 2.5f;
	public float MinSize = 1f;
	public float PushDistance = 0.1f;
	public float MoveSpeed = 0.5f;
	public int Health = 20;

	public int SheepsAmount = 4;
	public float SheepMoveRange = 2f;
	public float SheepMoveSpeed = 1f;
}
