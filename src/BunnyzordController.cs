/*
 * Configures a survival level, then instantiates the bunnyzord enemy from its asset bundle and
 * configures it. The explicit interface implementation can only be called through IBossController.
 */
using UnityEngine;

public class BunnyzordController : SurvivalGameController, IBossController {
	
    void IBossController.ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        ConfigSurvivalGameController(baseLevelDTO);
        GameObject b = SAssetBundles.LoadEnemy("bunnyzord", "Bunnyzord");
        GameObject boss = Instantiate(b);
        boss.GetComponent<Bunnyzord>().ConfigEnemy();
    }
}
