// The start: the loading scene runs its steps in dependency order from login to the first
// tutorial level (a new player) or to the map (a returning player); a refused new player's setup
// stops it on the no-connection screen.
using System;
using System.Collections;
using System.Reflection;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class LoadingTests : GameTest
    {
        [Fact]
        public void NewPlayerPlaysTheFirstTutorialLevelAndReturnsToTheMap()
        {
            Assert.Equal("03 Game", StartGame());

            var level = Object.FindObjectOfType<TimeGameController>().Dto;
            Assert.Equal(40, level.LevelIndex);
            Assert.Equal(LevelDifficulty.FTUE, level.Difficulty);
            Assert.False(string.IsNullOrEmpty(PFPlayerData.GetPlayerId()));
            Assert.NotNull(PFGameData.GetCatalog("Hammers"));
            Assert.NotEmpty(PFPlayerData.GetAllItemsOfClass("hammer"));
            Assert.Equal(2, Singleton<CPlayerProgress>.Instance.Progress.WorldProgresses.Length);

            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Settle();
            Restart();

            Assert.Equal("02 Map", StartGame());
            Assert.True(Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"));
        }

        [Fact]
        public void ANewPlayerWhoseSetupTheServerRefusesSeesTheNoConnectionScreen()
        {
            var functions = (IDictionary)typeof(CloudScript).GetField("Functions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var newPlayer = functions["newPlayer"];
            functions["newPlayer"] = Delegate.CreateDelegate(newPlayer.GetType(), typeof(LoadingTests).GetMethod(nameof(Refused), BindingFlags.NonPublic | BindingFlags.Static));
            try
            {
                SceneManager.LoadScene(Host.Scenes.First);
                EngineLoop.Run(600);
            }
            finally
            {
                functions["newPlayer"] = newPlayer;
            }

            Assert.Equal(Host.LoaderScene.Name, SceneName);
            Assert.True(Singleton<CNoConnection>.Instance.Panel.activeSelf);
        }

        /// <summary>The title's newPlayer function answering a refusal ({Error}) instead of the new player's data.</summary>
        private static object Refused(PlayerState player, JObject args)
        {
            throw new PlayFabException(PlayFabErrorCode.InvalidParams, "The new player's data could not be set up");
        }
    }
}
