// The example that does the Unity player's part: registers the scene builders, loads the first scene
// and runs frames, printing the game's own log, until the game has nothing left to do or a cap passes.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public const int FrameCap = 60 * 60 * 3;

        public static int Main(string[] args)
        {
            Scenes.RegisterAll();
            // The player plays the levels: the scene as built, and the player's finger on it.
            SceneManager.RegisterBuilder(GameScene.Name, () =>
            {
                GameScene.Build();
                Scenes.Add<PlayerTaps>("Player").PlaysTheLevel = true;
            });
            SceneManager.RegisterBuilder(MapScene.Name, () =>
            {
                MapScene.Build();
                Scenes.Add<PlayerTaps>("Player").PlaysTheLevel = true;
            });
            SceneManager.LoadScene(Scenes.First);
            var idle = 0;
            while (EngineLoop.FrameCount < FrameCap && idle < 120)
            {
                var scene = SceneManager.GetActiveScene().name;
                EngineLoop.Step();
                idle = scene == SceneManager.GetActiveScene().name && EngineLoop.IsIdle ? idle + 1 : 0;
            }
            Console.WriteLine($"[host] stopped after {EngineLoop.FrameCount} frames in scene \"{SceneManager.GetActiveScene().name}\"");
            return 0;
        }
    }
}
