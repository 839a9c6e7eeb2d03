// The start: the loading scene runs its steps in dependency order from login to the first
// tutorial level (a new player) or to the map (a returning player).
using Midelio;
using UnityEngine;
using Xunit;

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
    }
}
