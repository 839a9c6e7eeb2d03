/*
 * Parses the tentacool progression, spawns the boss and configures it right away with phase index
 * 0. It then sets both whack limits to zero and delays the survival game configuration by
 * TimeUntilGameStarts seconds.
 */
using Midelio;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TentacoolPhase {

    public float MiST;
    public float MaST;
    public float MiHT;
    public float MaHT;
    public float SS;
}

[System.Serializable]
public class TentacoolProgression : BossLevelDTO {

    public TentacoolPhase[] Phases;
}

public class TentacoolController : SurvivalGameController, IBossController {

    BaseLevelDTO _dto;

    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        TentacoolProgression progression = JsonUtility.FromJson<TentacoolProgression>(data);

        GameObject assetBundle = SAssetBundles.LoadEnemy("tentacool", "Tentacool");
        GameObject boss = Instantiate(assetBundle);
        boss.GetComponent<SwimmingEnemy>().ConfigEnemy(baseLevelDTO, progression, 0);

        MinWhacksAtSameTime = 0;
        MaxWhacksAtSameTime = 0;

        _dto = baseLevelDTO;
        // Invoke finds the method by its name, so renaming ConfigureGame silently stops the
        // delayed call.
        Invoke("ConfigureGame", TimeUntilGameStarts);
    }

    private void ConfigureGame() {
        ConfigSurvivalGameController(_dto);
    }
}
