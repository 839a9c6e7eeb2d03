/*
 * Holds enemy settings parsed from JSON and looks them up by name. EnemyController deserializes
 * the whole set with JsonUtility. GetEnemyConfig returns the first entry whose Name matches, or
 * null. Callers get the stored object itself, so changing its fields changes it for every later
 * lookup of that name.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class EnemiesConfig {
  public EnemyConfig[] Enemies;

}

[System.Serializable]
public class EnemyConfig {
  public string Name;
  public string AssetBundle;
  public int FTUE;
  public int Priority;
  public EnemyType Type;
  public Enum_Affinity Affinity;
  public int Health = 1;
  public int Points;
  public int PointsLostIfNotKilled;
  public float Damage;

  #region Modifiers
  public float HealthMultiplier = 1f;
  /// <summary>
  /// Health scaled by HealthMultiplier and truncated toward zero: 3 × 1.5 = 4.5 gives 4; BaseHealth
  /// ignores the multiplier.
  /// </summary>
  public int MaxHealth { get { return (int)(Health * HealthMultiplier); } }
  public int BaseHealth { get { return Health; } }
  public float DamageMultiplier = 1f;
  /// <summary>
  /// Damage 2 with DamageMultiplier 1.5 gives 3.
  /// </summary>
  public float CurrentDamage { get { return Damage * DamageMultiplier; } }
  public float MovementInY = 3.5f;
  #endregion

  #region Times
  public float WhackAppearTime = .3f;
  public float WhackStayTime = 3.0f;
  public float WhackHitDisappearTime = .3f;
  #endregion

  public int Hold_AmountOfSiblingsToSpawn;
  public string SiblingToSpawn;
  public float Hold_SecondsUntilAttack;
  public float Hold_SecondsUntilLeavingAfterAttack;
  public float Hold_SecondsHoldedUntilDying;

  #region Arrows
  public bool Arrow_IsHorizontal;
  public int Arrow_Damage;
  #endregion

  #region Bombs
  public float Bomb_Radius;
  public int Bomb_Damage;
  #endregion

  #region Multiple Holds
  public int HoldMultiple_AmountOfSiblingsToSpawn;
  #endregion

  #region Order enemies
  public int Order_ReductionIfWrongOrder;
  #endregion

  #region Shield Boxers
  public string AI_Behaviour = "Normal";
  public float CoverTimePercentage = 50;
  public float IncreaseCoverPercentage = 10;
  public float DecreaseExtraTimeSpeed = 1;
  #endregion

}

public class EnemyController : Midelio.Singleton<EnemyController> {

  public EnemiesConfig Config;

  public void ConfigEnemyController(string jsonData) {
    Config = JsonUtility.FromJson<EnemiesConfig>(jsonData);
  }

  public EnemyConfig GetEnemyConfig(string enemyName) {
    return Config.Enemies.Where(en => en.Name == enemyName).FirstOrDefault();
  }

  /// <summary>
  /// Returns one entry per requested name in the same order, with null where no config matches.
  /// </summary>
  public EnemyConfig[] GetEnemiesConfig(string[] enemyNames) {
    EnemyConfig[] conf = new EnemyConfig[enemyNames.Length];
    for (int i = 0; i < enemyNames.Length; i++) {
      conf[i] = Config.Enemies.Where(en => en.Name == enemyNames[i]).FirstOrDefault();
    }
    return conf;
  }
}
