// "03 Game", what the game modes of the title's events need: the frame counter (CFps), the enemy
// status bar that shows the player's hits (the prize chest opens in the chests' ChestOpenUI); and in the bundles the river
// scenario of the fast puzzle (RiverPositionController), the treasure scenario of the memotest and
// the prize choice (trapdoor chests, ChestEnemy), the ninja (bundle "enemies/ninja") and the rival
// hammer of the versus levels (bundle "ai": Player_AI with its AI_Hammer).
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Midelio;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        public const int Chests = 4;

        private static void Modes(EnemyStatus_Controller enemyStatus)
        {
            enemyStatus.IsPlayerStatus = true;
            Scenes.Add<CFps>("CFps");
        }

        public static void RegisterModes()
        {
            AssetBundleManager.RegisterAsset("scenarios", "River", EngineLoop.Prefab("River", River));
            AssetBundleManager.RegisterAsset("scenarios", "Treasure", EngineLoop.Prefab("Treasure", go =>
            {
                go.AddComponent<SpawnPositionController>();
                for (var i = 0; i < Chests; i++)
                {
                    var chest = Scenes.New("Chest" + i, go.transform);
                    chest.transform.localPosition = new Vector3((i % 2 - 0.5f) * 2.5f, (i / 2 - 0.5f) * 3f, 0f);
                    Chest(chest);
                }
            }));
            AssetBundleManager.RegisterAsset("enemies/ninja", "Ninja", Enemy<Ninja>("Ninja"));
            AssetBundleManager.RegisterAsset("ai", "AI", EngineLoop.Prefab("AI", RivalHammer));
        }

        /// <summary>A chest on its trapdoor: a spawn position that is itself the enemy a tap opens.</summary>
        public static GameObject ChestPrefab()
        {
            return EngineLoop.Prefab("Chest", Chest);
        }

        private static void Chest(GameObject go)
        {
            go.AddComponent<BoxCollider>();
            go.AddComponent<AutoScale>();
            var trapdoor = go.AddComponent<TrapdoorSpawnPosition>();
            Hole(trapdoor);
            trapdoor.TrapdoorAnim = Scenes.Add<SkeletonAnimation>("Trapdoor", go.transform);
            trapdoor.TrapdoorAnim.gameObject.AddComponent<MeshRenderer>();
            trapdoor.TrapdoorAnim.skeletonDataAsset = Skeleton(new[] { "open_side", "close_side" });
            var chest = go.AddComponent<ChestEnemy>();
            chest.NameInPlayfab = "Chest";
            chest.Config = new EnemyConfig();
        }

        /// <summary>The hole's mask and sprites that a spawn position shows its enemy through.</summary>
        private static void Hole(SpawnPosition position)
        {
            position.Masks = new[] { Sprite("mask") };
            position.Holes = new[] { Sprite("hole") };
            position.Mask = Scenes.Add<SpriteRenderer>("Mask", position.transform).transform;
            position.MaskSprite = position.Mask.gameObject.AddComponent<SpriteMask>();
            position.HoleSprite = Scenes.Add<SpriteRenderer>("Hole", position.transform);
        }

        /// <summary>The fast puzzle's field: holes on the banks, and holes in the water placed anywhere on the river.</summary>
        private static void River(GameObject go)
        {
            var river = Scenes.New("SpawnPositions", go.transform).AddComponent<RiverPositionController>();
            river.WidthDivisions = 2;
            river.HeightDivisions = 2;
            river.MapWidth = 9f;
            river.MapHeight = 9f;
            river.AvailablePositions = new List<MappingPosition>();
            river.WaterHolesParent = Scenes.New("WaterHoles", river.transform);
            for (var i = 0; i < SpawnPositions; i++)
            {
                var water = i % 2 == 1;
                var position = Scenes.Add<SpawnPosition>((water ? "WaterHole" : "SpawnPosition") + i, water ? river.WaterHolesParent.transform : river.transform);
                position.gameObject.AddComponent<AutoScale>();
                position.transform.localPosition = new Vector3(i % 3 - 1f, i / 3 - 1f, 0f) * 2.5f;
                Hole(position);
                if (!water) river.AvailablePositions.Add(new MappingPosition { Name = position.name, WorldPosition = position, LogicPosition = new Vector2(i % 3, i / 3) });
            }
        }

        /// <summary>The rival's hammer: Player_AI playing an AI_Hammer with its damage and skeleton.</summary>
        private static void RivalHammer(GameObject go)
        {
            go.AddComponent<AutoScale>();
            var player = go.AddComponent<Player_AI>();
            var hammer = go.AddComponent<AI_Hammer>();
            hammer.IsPlayerHammer = false;
            hammer.HammerDmg = go.AddComponent<Hammer_Damage>();
            hammer.HammerSkeleton = Scenes.Add<SkeletonAnimation>("HammerSkeleton", go.transform);
            hammer.HammerSkeleton.gameObject.AddComponent<MeshRenderer>();
            player.Hammer = hammer;
        }
    }
}
