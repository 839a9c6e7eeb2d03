/*
 * Runs the tentacruel boss level. Phase changes reported by the boss rewrite the whack limits, and
 * tentacle attacks can request up to three cracks as the player's health falls.
 */
using UnityEngine;
using Midelio;


public class TentacruelController : SurvivalGameController, IBossController {

    BaseLevelDTO _dto;

    public void ConfigBossController(BaseLevelDTO baseLevelDTO, string data) {
        Tentacruel.OnPhaseAdvanced += AdvancePhase;
        // This handler is added before the splat prefab is instantiated, so it runs ahead of any
        // attack handler that prefab adds when it is enabled, and a crack it requests is armed
        // before a fish is shown. OnDestroy removes both handlers.
        BlowFishSplatController.OnTentacleAttacked += TentacleAttacked;

        TentacruelProgression progression = JsonUtility.FromJson<TentacruelProgression>(data);

        GameObject assetBundle = SAssetBundles.LoadEnemy("tentacruel", "Tentacruel");
        GameObject boss = Instantiate(assetBundle);
        boss.GetComponent<Tentacruel>().ConfigEnemy(baseLevelDTO, progression);
        GameObject mask = GameObject.Find("bossMask");
        boss.transform.parent = mask.transform;

        GameObject blowfishAsset = SAssetBundles.LoadEnemy("blowfish", "BlowFishSplat");
        GameObject blowfish = Instantiate(blowfishAsset, gameObject.transform);

        // Max HP is read once, here; the crack thresholds are derived from it.
        _maxPlayerHP = SPlayfab.GetPlayerHealth();

        _dto = baseLevelDTO;
        Invoke("ConfigureGame", 2.5f);
    }

    private void ConfigureGame() {
        ConfigSurvivalGameController(_dto);
    }

    void OnDestroy() {
        Tentacruel.OnPhaseAdvanced -= AdvancePhase;
        BlowFishSplatController.OnTentacleAttacked -= TentacleAttacked;
    }

    private int _cracks;
    private float _maxPlayerHP;
    private void TentacleAttacked(int q) {
        // The else-if chain allows at most one crack per attack. With max HP 90, cracks come below
        // 60, below 30, then at 0 or less. A single drop from 90 to 20 gives only the first crack
        // until the next attack.
        if(CurrentHealth < _maxPlayerHP/3 * 2 && _cracks == 0) {
            _cracks++;
            BlowFishSplatController.ShowCrack();
        }
        else if(CurrentHealth < _maxPlayerHP/3 && _cracks == 1) {
            _cracks++;
            BlowFishSplatController.ShowCrack();
        }
        else if(CurrentHealth <= 0 && _cracks == 2) {
            _cracks++;
            BlowFishSplatController.ShowCrack();
        }
    }

    private void AdvancePhase(int mt, float st) {
        // Min and max are set equal, so exactly mt whacks run at once.
        MaxWhacksAtSameTime = mt;
        MinWhacksAtSameTime = mt;
        WhackStayMultiplier = st;
    }
}
