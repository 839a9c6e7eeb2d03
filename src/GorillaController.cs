/*
 * Reads the gorilla phase progression from the boss data, spawns the gorilla and configures it
 * with those phases. It then sets both whack limits to zero and configures the survival game with
 * the stored level DTO straight away.
 */
using Midelio;
using UnityEngine;

[System.Serializable]
public class GorillaPhase {

    public int LE; // LimitEnemies
    public float WCT; // WhackCycleTime
    public float DT; // DissapearTime
    public float HT; // HeadTime
    public float PH; // PleasePHit
}

[System.Serializable]
public class GorillaProgression: BossLevelDTO {

	/// <summary>
	/// Parsed from the same JSON as the BossLevelDTO fields, so one data string carries both the
	/// base fields and the phases.
	/// </summary>
	public GorillaPhase[] Phases;
}

public class GorillaController : SurvivalGameController, IBossController {
	
    BaseLevelDTO _dto;

    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        GorillaProgression gorillaPhases = JsonUtility.FromJson<GorillaProgression>(data);

        GameObject assetBundle = SAssetBundles.LoadEnemy("gorilla", "Gorilla");
        GameObject boss = Instantiate(assetBundle);
        boss.GetComponent<Gorilla>().ConfigEnemy(baseLevelDTO, gorillaPhases);

        MinWhacksAtSameTime = 0;
        MaxWhacksAtSameTime = 0;

        _dto = baseLevelDTO;
        ConfigureGame();
    }

    private void ConfigureGame() {
        ConfigSurvivalGameController(_dto);
    }
}
