// Playing a level in "03 Game": the level's config picks and sets up its game controller, enemies
// come out of the pool over time, the player's taps smash them through the hammer, points count
// towards the objective, and the level ends won or lost in the game over panel, on the server and
// in the player's data.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameplayTests : GameTest
    {
        private static GameController Level => Object.FindObjectOfType<GameController>();

        private static GameOver_UI GameOver => Object.FindObjectOfType<GameOver_UI>();

        private static string Score => GameUI.Instance.PointsScore.text;

        /// <summary>Runs until an enemy of the type stands out of its hole; null if the level ends first.</summary>
        private static Enemy Standing(EnemyType type)
        {
            Enemy found = null;
            EngineLoop.RunUntil(() => (found = Level._enemiesOnScreen.FirstOrDefault(e => e.Config.Type == type
                && e.State == Enemy.EnemyState.STAYING)) != null || GameOver != null, 60 * 40);
            return GameOver != null ? null : found;
        }

        /// <summary>Smashes standing soldiers (two taps each) until the level ends.</summary>
        private static int KillSoldiersUntilTheEnd()
        {
            var kills = 0;
            Enemy soldier;
            while ((soldier = Standing(EnemyType.BAD)) != null)
            {
                Touch(soldier);
                Touch(soldier);
                kills++;
                EngineLoop.RunUntil(() => !Level._enemiesOnScreen.Contains(soldier), 120);
            }
            return kills;
        }

        /// <summary>The player as the server has saved them.</summary>
        private static JObject ServerPlayer()
        {
            var state = JObject.Parse(File.ReadAllText(Path.Combine(PlayFabServer.DataFolder, "playfab_state.json")));
            return (JObject)state["Players"][PFPlayerData.GetPlayerId()];
        }

        private static JObject ServerData(string key) => JObject.Parse((string)ServerPlayer()["Data"][key]["Value"]);

        private static int ServerCurrency(string code) => (int)ServerPlayer()["Currencies"][code];

        /// <summary>A player past the first tutorials starts a level of the title the game's own way.</summary>
        private static BaseLevelDTO PlayALevelAsReturningPlayer(int world = 2, LevelDifficulty difficulty = LevelDifficulty.FTUE, GameMode mode = GameMode.TIME)
        {
            StartAsReturningPlayer();
            Singleton<MidelioTutorial>.Instance.SkipTutorial("MapFTUE");
            Settle();
            var level = Singleton<CLevels>.Instance.GetLevelForWorld(world, difficulty, mode);
            SPlayfab.PlayLevel(level);
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null, 600);
            return level;
        }

        [Fact]
        public void NewPlayerWinsTheTutorialLevelBySmashingSoldiersUntilThePointsObjectiveIsMet()
        {
            Assert.Equal("03 Game", StartGame());
            var level = Assert.IsType<TimeGameController>(Level);
            Assert.Equal(30, level.LevelTime);
            Assert.Equal(new[] { "Sheep", "Soldier" }, level.Pool.MidelioPrefabs.Select(p => p.PrefabName));
            Assert.Equal(3, level.Pool.transform.Cast<Transform>().Count(t => t.name == "Soldier" && !t.gameObject.activeSelf));

            // The count panel opens first; enemies only come once it has counted down and gone.
            StartCounter counter = null;
            EngineLoop.RunUntil(() => (counter = Object.FindObjectOfType<StartCounter>()) != null, 60);
            Assert.True(counter.gameObject.activeInHierarchy);
            Assert.Empty(level._enemiesOnScreen);

            var soldier = Standing(EnemyType.BAD);
            Assert.False(counter.gameObject.activeInHierarchy);
            Touch(soldier);
            Assert.Equal(1f, soldier.GetCurrentHealth());
            Assert.Equal("0/50", Score);
            // Paused and resumed with a tap on each button, the level plays on to its end.
            Touch(GameObject.Find("PauseButton").transform);
            EngineLoop.Run(30);
            Assert.Equal(0f, Time.timeScale);
            Touch(Object.FindObjectOfType<PausePanel>().transform.Find("ResumeButton"));
            Assert.Equal(1f, Time.timeScale);
            Touch(soldier);
            EngineLoop.Run(60);
            Assert.Equal("10/50", Score);
            Assert.False(soldier.gameObject.activeSelf);
            Assert.Equal(level.Pool.transform, soldier.transform.parent);
            // The level's clock counts down the seconds left on screen.
            var secondsLeft = int.Parse(GameUI.Instance.TimeLeft.text);
            Assert.InRange(secondsLeft, 20, 29);
            EngineLoop.Run(60);
            Assert.Equal((secondsLeft - 1).ToString(), GameUI.Instance.TimeLeft.text);

            var kills = 1 + KillSoldiersUntilTheEnd();
            Assert.Equal("50/50", Score);
            Assert.True(GameOver.WonPanel.activeSelf);
            Assert.False(GameOver.LostPanel.activeSelf);
            Assert.Equal("The Beach", GameOver.WorldNameLabel.text);

            // The level's clock was stopped by the win: running past it ends nothing a second time.
            EngineLoop.Run(60 * 30);
            var achievements = ServerData("achievement_progress");
            Assert.Equal(kills, (int)achievements["Enemies"]);
            Assert.Equal(1, (int)achievements["Matches"]);
        }

        [Fact]
        public void TimeRunningOutBelowTheObjectiveLosesAndTheTutorialOffersOnlyAReplay()
        {
            StartGame();
            EngineLoop.RunUntil(() => GameOver != null, 60 * 40);
            Assert.True(GameOver.LostPanel.activeSelf);
            Assert.False(GameOver.WonPanel.activeSelf);
            Assert.True(GameOver.ReplayButton.activeSelf);
            Assert.False(GameOver.MainMenuButton.activeSelf);
            // Soldiers that got away cost points, but the score stops at zero.
            Assert.Equal("0/50", Score);
            // A lost level gives a quarter of its XP.
            Assert.Equal(10f, Singleton<PFUserLevelController>.Instance.CurrentXp);
            var achievements = ServerData("achievement_progress");
            Assert.Equal(0, (int)achievements["Matches"]);

            Settle();
            Touch(GameOver.ReplayButton.transform);
            EngineLoop.RunUntil(() => GameOver == null && Level != null, 600);
            Assert.Equal(40, Level.Dto.LevelIndex);
            Assert.NotNull(Standing(EnemyType.BAD));
        }

        [Fact]
        public void SmashingASheepCostsPointsAndOnlyBadEnemiesCountAsKills()
        {
            var scored = new List<(int, int)>();
            System.Action<int, int> record = (player, points) => scored.Add((player, points));
            GameEvents.OnPointsScored += record;
            try
            {
                StartGame();
                var soldier = Standing(EnemyType.BAD);
                Touch(soldier);
                Touch(soldier);
                var sheep = Standing(EnemyType.GOOD);
                Touch(sheep);
                EngineLoop.RunUntil(() => !Level._enemiesOnScreen.Contains(sheep), 120);
                EngineLoop.RunUntil(() => GameOver != null, 60 * 40);
            }
            finally
            {
                GameEvents.OnPointsScored -= record;
            }
            // The player's soldier, the player's sheep, and soldiers that got away.
            Assert.Equal(new[] { (0, 10), (0, -10), (-1, -2) }, scored.Where(s => s.Item2 != 0).Distinct());
            Assert.Equal(1, (int)ServerData("achievement_progress")["Enemies"]);
        }

        [Fact]
        public void APlayerPastTheTutorialsWinsALevelAndTheServerPaysItsXpAndChest()
        {
            PlayALevelAsReturningPlayer();
            var coins = PFPlayerData.GetCurrencyBalance("SO");
            KillSoldiersUntilTheEnd();
            Settle();

            Assert.True(GameOver.WonPanel.activeSelf);
            Assert.Equal("40", (string)ServerData("counters")["xp"]);
            Assert.True(PFPlayerData.GetCurrencyBalance("SO") > coins);
            Assert.Equal(ServerCurrency("SO"), PFPlayerData.GetCurrencyBalance("SO"));

            // The game over's replay plays the level again; lost this time, its main-menu button goes back to the map.
            Touch(GameOver.ReplayButton.transform);
            EngineLoop.RunUntil(() => GameOver == null && Level != null, 600);
            EngineLoop.RunUntil(() => GameOver != null, 60 * 40);
            Settle();
            Assert.True(GameOver.LostPanel.activeSelf);
            Touch(GameOver.MainMenuButton.transform);
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Assert.Equal("02 Map", SceneName);
        }

        [Fact]
        public void InADebugBuildTheWKeyWinsTheLevel()
        {
            PlayALevelAsReturningPlayer();
            Standing(EnemyType.BAD);
            Input.SetKey(KeyCode.W, true);
            EngineLoop.Step();
            Input.SetKey(KeyCode.W, false);
            Settle();
            Assert.True(GameOver.WonPanel.activeSelf);
        }

        [Fact]
        public void TheWinButtonWinsALevelOnceAndTheServerPaysItOnce()
        {
            OnMap();
            Tap(Object.FindObjectOfType<CMap>().Worlds[0].Levels[0]);
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null, 600);
            Standing(EnemyType.BAD);
            var errors = new List<string>();
            Application.LogCallback record = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += record;
            try
            {
                // The win button of a debug build.
                GameEvents.ButtonWin();
                EngineLoop.Run(30);
                Settle();
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
            // The level's end is determined once: the frames after it determine nothing again.
            Assert.Empty(errors);
            Assert.True(GameOver.WonPanel.activeSelf);
            Assert.Equal("40", (string)ServerData("counters")["xp"]);
        }

        [Fact]
        public void ALevelWhoseEndTheServerCannotRecordStillShowsItsGameOver()
        {
            PlayALevelAsReturningPlayer();
            Standing(EnemyType.BAD);
            // The connection drops during the level; its clock runs out.
            PlayFabServer.Reset();
            EngineLoop.RunUntil(() => GameOver != null, 60 * 40);
            Assert.NotNull(GameOver);
            Assert.True(GameOver.LostPanel.activeSelf);
            Assert.True(Singleton<CNoConnection>.Instance.Panel.activeSelf);
        }

        [Fact]
        public void ALevelsEnemyWeightsReadTheSameInACommaDecimalLocale()
        {
            InCommaDecimalLocale(() =>
            {
                PlayALevelAsReturningPlayer(1, LevelDifficulty.NONE, GameMode.CLASSIC);
                Assert.NotNull(Standing(EnemyType.BAD));
            });
        }

        [Fact]
        public void PauseFreezesTheLevelUntilResumedAndLeavingFromPauseRecordsTheLevelAsLost()
        {
            var level = PlayALevelAsReturningPlayer();
            var soldier = Standing(EnemyType.BAD);
            Touch(GameObject.Find("PauseButton").transform);
            EngineLoop.Step();
            var pause = Object.FindObjectOfType<PausePanel>();
            Assert.True(pause.MainMenuButton.activeSelf);

            // Paused: the clock stands still and the hammer doesn't hit.
            var secondsLeft = GameUI.Instance.TimeLeft.text;
            EngineLoop.Run(120);
            Assert.Equal(secondsLeft, GameUI.Instance.TimeLeft.text);
            Touch(soldier);
            Assert.Equal(2f, soldier.GetCurrentHealth());

            Touch(pause.transform.Find("ResumeButton"));
            EngineLoop.Run(30);
            Assert.False(pause.gameObject.activeInHierarchy);
            Touch(soldier);
            Assert.Equal(1f, soldier.GetCurrentHealth());
            EngineLoop.Run(60);
            Assert.NotEqual(secondsLeft, GameUI.Instance.TimeLeft.text);

            Touch(GameObject.Find("PauseButton").transform);
            EngineLoop.Step();
            pause.GoToMain();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Assert.Equal(1f, Time.timeScale);
            Assert.Same(level, Singleton<CPlayerProgress>.Instance.PlayedLevel);
        }

        [Fact]
        public void ABossIsBeatenBySwipingThroughItsLinkAndSmashingItWhileShocked()
        {
            PlayALevelAsReturningPlayer(1, LevelDifficulty.NORMAL, GameMode.BOSS);
            Assert.IsType<GorillaController>(Level);
            Assert.Equal("Gorilla", GameUI.Instance.BossName.text);
            Assert.False(GameUI.Instance.PointsScore.gameObject.activeSelf);

            // The gorilla comes up charging while its link enemies hold an electric link.
            LinkCollider[] link = null;
            EngineLoop.RunUntil(() => (link = Object.FindObjectsOfType<LinkCollider>().Where(l => l.gameObject.activeInHierarchy)
                .OrderBy(l => l.LinkOrder).ToArray()).Length > 0, 600);
            Assert.Equal(6, link.Length);
            var gorilla = Object.FindObjectsOfType<Gorilla>().Single(g => g.gameObject.activeInHierarchy && g.transform.parent != Level.Pool.transform);
            EngineLoop.Run(30);
            Touch(gorilla);
            Assert.Equal(2f, gorilla.GetCurrentHealth());

            // A finger drawn along the link breaks it, segment by segment; the gorilla is shocked.
            foreach (var part in link)
            {
                Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(part.transform.position), phase = TouchPhase.Moved });
                EngineLoop.Step();
            }
            Input.SetTouches();
            EngineLoop.Step();
            Assert.DoesNotContain(link, l => l.gameObject.activeInHierarchy);
            Touch(gorilla);
            Assert.Equal(0f, gorilla.GetCurrentHealth());

            // Beaten, the player gains a level (and its chest) before the game over.
            LevelUpPanel levelUp = null;
            EngineLoop.RunUntil(() => (levelUp = Object.FindObjectOfType<LevelUpPanel>()) != null, 600);
            Assert.Equal(0f, GameUI.Instance.LifeLeft.fillAmount);
            Assert.Equal(0f, Object.FindObjectOfType<EnemyStatus_Controller>().Progress.fillAmount);
            Assert.Equal(("2", "0"), ((string)ServerData("counters")["lvl"], (string)ServerData("counters")["xp"]));
            levelUp.Continue();
            EngineLoop.Step();
            Assert.True(GameOver.WonPanel.activeSelf);
            Assert.Equal(1, (int)ServerData("achievement_progress")["Enemies"]);
        }
    }
}
