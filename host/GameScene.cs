// "03 Game": the level. The scene holds the game mode detector (it adds the level's game controller
// once the level's config arrives), the spawn positions, the enemy pool, the in-game help and the
// game UI; the level's scenario comes from its asset bundle.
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

            var spawns = Scenes.Add<SpawnPositionController>("SpawnPositions");
            for (var i = 0; i < SpawnPositions; i++)
            {
                var position = Scenes.Add<SpawnPosition>("SpawnPosition" + i, spawns.transform);
                position.transform.localPosition = new Vector3(i % 3 - 1f, i / 3 - 1f, 0f) * 1.5f;
            }

            Scenes.Add<ObjectPool>("Pool");
            Scenes.Ui(Scenes.Add<InGameHelp>("InGameHelp"));
        }
    }
}
