/*
 * Spawns the selected hammer's prefab from the bundle hammers/<ItemId>, and deletes and respawns
 * it whenever the selection changes.
 */
using PlayFab.ClientModels;
using UnityEngine;

public class InstanciateMyHammer : InstanciateFromAssetbundles
{
    private void OnEnable()
    {
        SPlayfab.OnSelectedHammerChanged += this.HammerChanged;
    }

    private void OnDisable()
    {
        SPlayfab.OnSelectedHammerChanged -= this.HammerChanged;
    }

    void HammerChanged()
    {
        DeleteInstance();
        // Awake is reused here to load whichever hammer is now selected.
        Awake();
    }

    private void Awake()
    {
        var hammerId = SPlayfab.GetCurrentHammer().ItemId;

        AssetBundleName = "hammers/" + hammerId;
        PrefabName = hammerId;

        Instanciate();
    }
}
