// "03 Game", its events part: the lake field of the fast puzzle event (bundle "scenarios": the
// field's holes on the bank, and the water its water enemies come up from).
using AssetBundles;
using Midelio;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>Registers the events' fields.</summary>
        private static void RegisterEvents()
        {
            AssetBundleManager.RegisterAsset("scenarios", "Lake", EngineLoop.Prefab("Lake", Lake));
        }

        /// <summary>The lake: the holes of a field on its bank, and the water split into cells a water enemy comes up in.</summary>
        private static void Lake(GameObject go)
        {
            Scenario(go);
            var bank = go.GetComponentInChildren<MappingPositionController>();
            var lake = bank.gameObject.AddComponent<RiverPositionController>();
            lake.AvailablePositions = bank.AvailablePositions;
            Object.DestroyImmediate(bank);
            lake.WaterHolesParent = Scenes.New("Water", go.transform);
            lake.WidthDivisions = lake.HeightDivisions = 1;
            lake.MapWidth = 6f;
            lake.MapHeight = 4f;
        }
    }
}
