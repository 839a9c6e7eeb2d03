// "03 Game": the level. The scene holds the game mode detector (it adds the level's game controller
// once the level's config arrives), the enemy pool, the in-game help and the game UI; the
// level's scenario (with the spawn positions) comes from its asset bundle.
using AssetBundles;
using Midelio;
using UnityEngine;

namespace Host
{
    public static class GameScene
    {
        public const string Name = "03 Game";
        public const int SpawnPositions = 9;

        public static void Build()
        {
            Scenes.Camera();

            var ui = Scenes.New("GameCanvas");
            ui.AddComponent<RectTransform>();
            ui.AddComponent<Canvas>();
            Scenes.Ui(ui.AddComponent<GameUI>());
            var enemyStatus = Scenes.Ui(Scenes.Add<EnemyStatus_Controller>("EnemyStatus", ui.transform));

            var detect = Scenes.Add<DetectGameMode>("GameMode");
            detect.EnemyController = enemyStatus;

            Scenes.Add<ObjectPool>("Pool");
            Scenes.Ui(Scenes.Add<InGameHelp>("InGameHelp"));
        }

        /// <summary>The title's scenarios (bundle "scenarios"): the field with its holes the enemies come out of.</summary>
        public static void RegisterScenarios()
        {
            foreach (var name in new[] { "Farm", "Beach" })
            {
                AssetBundleManager.RegisterAsset("scenarios", name, EngineLoop.Prefab(name, Scenario));
            }
        }

        private static void Scenario(GameObject go)
        {
            var spawns = Scenes.New("SpawnPositions", go.transform).AddComponent<SpawnPositionController>();
            for (var i = 0; i < SpawnPositions; i++)
            {
                var position = Scenes.Add<SpawnPosition>("SpawnPosition" + i, spawns.transform);
                position.transform.localPosition = new Vector3(i % 3 - 1f, i / 3 - 1f, 0f) * 1.5f;
                position.Masks = new[] { Sprite("mask") };
                position.Holes = new[] { Sprite("hole") };
                position.Mask = Scenes.Add<SpriteRenderer>("Mask", position.transform).transform;
                position.MaskSprite = position.Mask.gameObject.AddComponent<SpriteMask>();
                position.HoleSprite = Scenes.Add<SpriteRenderer>("Hole", position.transform);
            }
        }

        private static Sprite Sprite(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(128, 128), new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
