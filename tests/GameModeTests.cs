// Each game mode of the title's events, played as a returning player finds it: the map's event area
// opens the events panel, the event's row starts its level in "03 Game", and the level ends won or
// lost in its game over, with the server's record (XP, chest, leaderboard).
using System;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameModeTests : GameTest
    {
        private static GameController Level => UnityEngine.Object.FindObjectOfType<GameController>();

        private static GameOver_UI GameOver => UnityEngine.Object.FindObjectOfType<GameOver_UI>();

        private static JObject ServerPlayer()
        {
            var state = JObject.Parse(File.ReadAllText(Path.Combine(PlayFabServer.DataFolder, "playfab_state.json")));
            return (JObject)state["Players"][PFPlayerData.GetPlayerId()];
        }

        private static int ServerXp => int.Parse((string)JObject.Parse((string)ServerPlayer()["Data"]["counters"]["Value"])["xp"]);

        private static int? ServerStatistic(string name) => (int?)ServerPlayer()["Statistics"]?[name];

        /// <summary>From the map (a returning player's first start), the event's row in the events panel starts its level.</summary>
        private static EventDTO PlayEvent(string name)
        {
            if (SceneName != "02 Map")
            {
                StartAsReturningPlayer();
                Singleton<MidelioTutorial>.Instance.SkipTutorial("MapFTUE");
                Settle();
            }
            Tap(UnityEngine.Object.FindObjectOfType<CEventMap>());
            var row = UnityEngine.Object.FindObjectsOfType<Event_UI>().Single(r => r.Name.text == name);
            Assert.True(row.PlayButton.activeSelf);
            // The row's play: its event's level, started as the map starts a cell's.
            var ev = Singleton<EventsController>.Instance.GetEvents().Single(e => e.Name == name);
            SPlayfab.PlayLevel(ev);
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null, 600);
            Assert.NotNull(Level);
            return ev;
        }

        /// <summary>Smashes each bad enemy that stands out of its hole until the level ends (or stop says so).</summary>
        private static void SmashUntilTheEnd(Func<bool> stop = null)
        {
            for (var frame = 0; GameOver == null && !(stop?.Invoke() ?? false) && frame < 60 * 60; frame++)
            {
                var enemy = Level._enemiesOnScreen.FirstOrDefault(e => e.Config.Type != EnemyType.GOOD && e.State == Enemy.EnemyState.STAYING && e.IsAlive());
                if (enemy != null) Touch(enemy);
                else EngineLoop.Step();
            }
            Settle();
        }

        /// <summary>The game over shows the result; back on the map, the server has counted the XP.</summary>
        private static void EndsWith(bool won, int xp)
        {
            EngineLoop.RunUntil(() => GameOver != null, 60 * 60);
            Settle();
            Assert.Equal(won, GameOver.WonPanel.activeSelf);
            Assert.Equal(!won, GameOver.LostPanel.activeSelf);
            Assert.Equal(xp, ServerXp);
            GameOver.ButtonMainMenu();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Settle();
        }

        /// <summary>Waits, smashing nothing, until the level ends.</summary>
        private static void Idle() => EngineLoop.RunUntil(() => GameOver != null, 60 * 90);

        /// <summary>The first cell of the map's first world, where the events' levels belong.</summary>
        private static CLevelMap FirstCell => UnityEngine.Object.FindObjectOfType<CMap>().Worlds[0].Levels[0];

        /// <summary>The pause button, then the pause panel's main menu button: back on the map.</summary>
        private static void LeaveFromPause()
        {
            Touch(GameObject.Find("PauseButton").transform);
            EngineLoop.RunUntil(() => Time.timeScale == 0f, 120);
            var pause = UnityEngine.Object.FindObjectOfType<PausePanel>();
            EngineLoop.RunUntil(() => pause.transform.localScale == Vector3.one, 120);
            Touch(pause.MainMenuButton.transform);
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Assert.Equal("02 Map", SceneName);
            Assert.Equal(1f, Time.timeScale);
            Settle();
        }

        [Fact]
        public void AKillObjectiveEventLeftFromPauseDuringTheCountIsLostThenWonBySmashingItsSoldiers()
        {
            // Left from the pause panel while the start count runs: back on the map, the level played and lost.
            var ev = PlayEvent("soldier_hunt");
            EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartCounter>() != null, 60);
            LeaveFromPause();
            Assert.Same(ev, Singleton<CPlayerProgress>.Instance.PlayedLevel);
            // An event is no cell of the map: the first cell stays as the record has it.
            Assert.Equal(LevelState.UNLOCKED, FirstCell.State);

            PlayEvent("soldier_hunt");
            GameAnalytics.Events.Clear();
            Assert.IsType<ObjectiveGameController>(Level);
            Assert.Equal("0/3", GameUI.Instance.PointsScore.text);
            SmashUntilTheEnd(() => GameUI.Instance.PointsScore.text == "1/3");
            Assert.Equal("1/3", GameUI.Instance.PointsScore.text);
            SmashUntilTheEnd();
            Assert.Equal("3/3", GameUI.Instance.PointsScore.text);
            EndsWith(true, 30);
            Assert.Contains(GameAnalytics.Events, e => e.StartsWith("design health:avg_fps:"));
            Assert.Equal(LevelState.UNLOCKED, FirstCell.State);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FlyingPartsAnimation>());

            BaseLevelDTO played = null;
            BFHelpers.OnLevelFinishedLoadingWithConfigEvent += d => played = (BaseLevelDTO)d;
            Tap(FirstCell);
            EngineLoop.RunUntil(() => played != null, 600);
            Assert.Equal((1, 0, false), (played.WorldId, played.LevelIndex, played is EventDTO));
        }

        /// <summary>Runs until the level's count is over and its start is recorded.</summary>
        private static void Started() => EngineLoop.RunUntil(() => GameAnalytics.Events.Any(e => e.StartsWith("progression Start:")), 600);

        [Fact]
        public void ALevelLeftDuringItsCountRecordsNoProgressionWhateverItsDifficultyAndOneLeftAfterItsCountRecordsItsOwnFail()
        {
            // The first cell is attacked by a level of FTUE difficulty, whose loading sends no level-loaded event.
            OnMap(p =>
            {
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                progress["WorldProgresses"][0]["UnlockedLevels"] = new JArray();
                progress["WorldProgresses"][0]["AttackedLevels"] = new JArray(new JObject { ["I"] = 0, ["D"] = 2, ["M"] = 1, ["T"] = progress["LastAttack"] });
                SetData(p, "progress", progress);
            });
            void LeaveDuringTheCount(Component start)
            {
                Touch(start);
                EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartCounter>() != null, 600);
                GameAnalytics.Events.Clear();
                LeaveFromPause();
                Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("progression "));
            }

            PlayEvent("soldier_hunt");
            GameAnalytics.Events.Clear();
            Started();
            GameEvents.EndGame();
            EndsWith(false, 7);
            LeaveDuringTheCount(FirstCell);

            PlayEvent("survival");
            GameAnalytics.Events.Clear();
            EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartCounter>() != null, 60);
            LeaveFromPause();
            Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("progression "));

            PlayEvent("survival");
            Started();
            LeaveFromPause();
            Assert.Single(GameAnalytics.Events, e => e.StartsWith("progression Fail:") && e.Contains(":SURVIVAL "));
            Assert.DoesNotContain(GameAnalytics.Events, e => e.Contains(":OBJECTIVE "));
            LeaveDuringTheCount(FirstCell);
        }

        [Fact]
        public void ASurvivalEventIsWonAtItsPointsAndLostWhenTheSoldiersThatGetAwayTakeThePlayersLife()
        {
            PlayEvent("survival");
            Assert.IsType<SurvivalGameController>(Level);
            SmashUntilTheEnd();
            Assert.Equal("30/30", GameUI.Instance.PointsScore.text);
            EndsWith(true, 30);

            PlayEvent("survival");
            Idle();
            Assert.True(((SurvivalGameController)Level).CurrentHealth <= 0);
            EndsWith(false, 37);
        }

        [Fact]
        public void ATimeSurvivalEventShowsItsClockAndIsWonAliveAtTheEndOrLostBeforeIt()
        {
            PlayEvent("time_survival");
            Assert.IsType<TimeSurvivalGameController>(Level);
            EngineLoop.RunUntil(() => !string.IsNullOrEmpty(GameUI.Instance.TimeLeft.text), 600);
            Assert.InRange(int.Parse(GameUI.Instance.TimeLeft.text), 15, 20);
            SmashUntilTheEnd();
            EndsWith(true, 30);

            PlayEvent("time_survival");
            Idle();
            Assert.True(int.Parse(GameUI.Instance.TimeLeft.text) > 1);
            // The clock that runs out after the player's death ends nothing a second time.
            EngineLoop.Run(60 * 20);
            EndsWith(false, 37);
        }

        [Fact]
        public void AWeeklySurvivalEventRunsItsWavesToItsPointsOrTheEndOfThePlayersLife()
        {
            var ev = PlayEvent("week_survival");
            Assert.IsType<EventSurvivalController>(Level);
            SmashUntilTheEnd();
            EndsWith(true, 40);

            PlayEvent("week_survival");
            Idle();
            EndsWith(false, 50);
            Assert.Equal(2, SPlayfab.GetPlays(ev.EventId));
        }

        [Fact]
        public void ALevelWithoutAPointsObjectiveShowsTheScoreAloneAndNoProgress()
        {
            // The time survival's objective is to stay alive: it has no points to reach.
            PlayEvent("time_survival");
            Enemy soldier = null;
            EngineLoop.RunUntil(() => (soldier = Level._enemiesOnScreen.FirstOrDefault(e => e.State == Enemy.EnemyState.STAYING)) != null, 600);
            Touch(soldier);
            Touch(soldier);
            EngineLoop.Run(30);
            Assert.Equal("10", GameUI.Instance.PointsScore.text);
            Assert.Equal(0f, GameUI.Instance.PlayerScore_Progress.fillAmount);
        }

        [Fact]
        public void AWeeklySurvivalEventsSecondWaveComesInACommaDecimalLocale()
        {
            PlayEvent("week_survival");
            InCommaDecimalLocale(() =>
            {
                // The player lets the first soldier get away, smashes the next three (two taps each), and heals once with the hammer's skill.
                var level = (SurvivalGameController)Level;
                var seen = new System.Collections.Generic.List<float>();
                var before = new System.Collections.Generic.List<Enemy>();
                Enemy first = null;
                var firstGone = false;
                var taps = 0;
                var healed = false;
                while (GameOver == null && Time.time < 60f * 5)
                {
                    foreach (var e in level._enemiesOnScreen.Except(before)) { seen.Add(Time.time); first = first ?? e; }
                    before = level._enemiesOnScreen.ToList();
                    firstGone = firstGone || (first != null && !before.Contains(first));
                    var soldier = level._enemiesOnScreen.Where(e => e.State == Enemy.EnemyState.STAYING && e.IsAlive() && (firstGone || e != first))
                        .OrderBy(e => e.GetCurrentHealth()).FirstOrDefault();
                    if (!healed && level.CurrentHealth < 3f)
                    {
                        healed = true;
                        Touch(UnityEngine.Object.FindObjectOfType<SkillButton>());
                    }
                    else if (soldier != null && taps < 6)
                    {
                        taps++;
                        Touch(soldier);
                    }
                    else EngineLoop.Step();
                }
                // The second wave (soldiers and sheep, weights written with a dot) comes ten seconds after the first.
                Assert.True(seen.Max() - seen.Min() >= 10f - 0.1f);
                EndsWith(false, 10);
            });
        }

        [Fact]
        public void ANinjaEventPostsItsScoreToTheLeaderboardWhetherWonOrLost()
        {
            PlayEvent("ninja");
            Assert.IsType<EventNinjaController>(Level);
            SmashUntilTheEnd();
            EndsWith(true, 40);
            Assert.Equal(30, ServerStatistic("ninja"));

            PlayEvent("ninja");
            Idle();
            EndsWith(false, 50);
        }

        [Fact]
        public void AFastPuzzleOnTheRiverIsWonAtItsPointsWithinItsHitsAndLostWhenItsSoldiersGetAway()
        {
            PlayEvent("fast_puzzle");
            Assert.IsType<FastPuzzleController>(Level);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RiverPositionController>());
            SmashUntilTheEnd();
            Assert.Equal("50/50", GameUI.Instance.PointsScore.text);
            EndsWith(true, 60);
            Assert.Equal(50, ServerStatistic("fast_puzzle"));

            PlayEvent("fast_puzzle");
            Idle();
            EndsWith(false, 75);
        }

        [Fact]
        public void AVersusEventIsWonByOutscoringTheRivalHammerAndLostWhenItScoresFirst()
        {
            PlayEvent("versus");
            var rival = UnityEngine.Object.FindObjectOfType<Player_AI>();
            Assert.NotNull(rival);
            Assert.False(rival.Hammer.IsPlayerHammer);
            SmashUntilTheEnd();
            EndsWith(true, 40);

            PlayEvent("versus");
            Idle();
            EndsWith(false, 50);
        }

        /// <summary>Taps the screen (where a chest of the field shows) prize after prize, until the chest open panel closes.</summary>
        private static void ClickThroughThePrize()
        {
            EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChestOpen>() != null, 300);
            ChestOpen open;
            for (var i = 0; i < 20 && (open = UnityEngine.Object.FindObjectOfType<ChestOpen>()) != null; i++)
            {
                Touch(Chests[1]);
                EngineLoop.Run(60);
            }
        }

        private static ChestEnemy[] Chests => UnityEngine.Object.FindObjectsOfType<ChestEnemy>();

        [Fact]
        public void AMemotestIsWonByOpeningTheChestsInPairsAndLostOnItsMistakes()
        {
            PlayEvent("memotest");
            Assert.IsType<MemoTestController>(Level);
            EngineLoop.RunUntil(() => Chests.All(c => !string.IsNullOrEmpty(c.Key)), 600);
            foreach (var pair in Chests.GroupBy(c => c.Key))
            {
                foreach (var chest in pair) Touch(chest);
                EngineLoop.Run(90);
            }
            EndsWith(true, 30);

            PlayEvent("memotest");
            EngineLoop.RunUntil(() => Chests.All(c => !string.IsNullOrEmpty(c.Key)), 600);
            for (var i = 0; i < 2; i++)
            {
                Touch(Chests.First(c => c.Key == "Soldier"));
                Touch(Chests.First(c => c.Key == "Ninja"));
                EngineLoop.Run(90);
            }
            EndsWith(false, 37);
        }

        [Fact]
        public void ChoosingAPrizeChestGivesItsRewardThenTheWonGameOver()
        {
            PlayEvent("choose_prize");
            Assert.IsType<ChoosePrizeController>(Level);
            EngineLoop.Run(300);
            var coins = PFPlayerData.GetCurrencyBalance("SO");
            Touch(Chests[0]);
            ClickThroughThePrize();
            Assert.True(PFPlayerData.GetCurrencyBalance("SO") > coins);
            EngineLoop.RunUntil(() => GameOver != null, 600);
            Settle();

            // The game over's own chest opened: its prize doesn't end the level a second time.
            GameOver.OpenChest(0);
            ClickThroughThePrize();
            Settle();
            Assert.Equal(20, ServerXp);
        }

        [Fact]
        public void TheTutorialWinRecordsNoChestRewardSinceTheServerGaveNone()
        {
            GameAnalytics.Events.Clear();
            StartGame();
            SmashUntilTheEnd();
            Assert.Equal("50/50", GameUI.Instance.PointsScore.text);
            Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("resource Source:") && e.Contains("level_chest"));
        }
    }
}
