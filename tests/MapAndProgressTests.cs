// The map and the player's progress: buying cells and worlds, tier rewards, playing a cell, attacks,
// daily missions, events and their leaderboard, the player's name and tags. Each test starts on the
// map of a returning player; the server's state is read from the PlayFab stand-in's saved file.
using System;
using System.IO;
using System.Linq;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MapAndProgressTests : GameTest
    {
        // ---- helpers ------------------------------------------------------------------------------

        private static int Currency(string code) => (int)Player["Currencies"][code];

        private static JObject World(int id) => (JObject)Data("progress")["WorldProgresses"].First(w => (int)w["WorldId"] == id);

        /// <summary>A returning player (with the change made to their record on the server) on the map.</summary>
        private static void OnMap(Action<JObject> change = null)
        {
            StartAsReturningPlayer();
            ReturnWith(change ?? (p => { }));
        }

        private static CMap Map => Object.FindObjectOfType<CMap>();

        /// <summary>The game starts again on this device after the server's record of the player was changed.</summary>
        private static void ReturnWith(Action<JObject> change, TimeSpan later = default)
        {
            Restart();
            var state = JObject.Parse(File.ReadAllText(StateFile));
            change((JObject)((JProperty)state["Players"].First).Value);
            File.WriteAllText(StateFile, state.ToString());
            PlayFabServer.ClockOffset = later;
            Assert.Equal("02 Map", StartGame());
            Settle();
        }

        private static void SetData(JObject player, string key, JToken value)
        {
            player["Data"][key] = new JObject { ["Value"] = value.ToString(Newtonsoft.Json.Formatting.None) };
        }

        /// <summary>Answers the shown yes/no dialog.</summary>
        private static SmartDialog Dialog => Object.FindObjectsOfType<SmartDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);

        /// <summary>Taps the shown dialog's Yes button (made with the dialog from its prefab).</summary>
        private static void Yes()
        {
            Tap(Dialog.Grid.transform.Find("Yes"));
        }

        /// <summary>Clicks through the shown reward (ChestOpen waits for a click per item).</summary>
        private static void ClickThroughRewards()
        {
            for (var i = 0; i < 20 && Object.FindObjectsOfType<ChestOpen>().Any(c => c.gameObject.activeInHierarchy); i++)
            {
                Input.SetMouse(Vector3.zero, 0, true);
                EngineLoop.Step();
                Input.SetMouse(Vector3.zero, 0, false);
                EngineLoop.Run(60);
            }
            Settle();
        }

        // ---- the map ------------------------------------------------------------------------------

        [Fact]
        public void TappingALockedCellAndSayingYesBuysItAndOpensTheNextCell()
        {
            OnMap();
            var cells = Map.Worlds[0].Levels;
            Assert.False(cells[2].GetComponent<BoxCollider2D>().enabled);

            Tap(cells[1]);
            Assert.Contains("50", Dialog.Description.text);
            Yes();

            Assert.Equal(450, Currency("SO"));
            Assert.Equal(450, PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(new[] { 2, 3 }, World(1)["LockedLevels"].Values<int>());
            Assert.Contains(World(1)["UnlockedLevels"], l => (int)l["I"] == 1 && (int)l["M"] == (int)GameMode.CLASSIC);
            Assert.Equal(LevelState.UNLOCKED, cells[1].State);
            Assert.True(cells[2].GetComponent<BoxCollider2D>().enabled);
            Assert.Equal("<sprite=0> 100", cells[2].GetComponentInChildren<TextMeshPro>().text);

            ReturnWith(p => { });
            Assert.Equal(LevelState.UNLOCKED, Map.Worlds[0].Levels[1].State);
        }

        [Fact]
        public void AWorldNextToAnOwnedCellIsBoughtOnceThePlayerHasReachedItsLevel()
        {
            OnMap();
            Singleton<MidelioTutorial>.Instance.SkipTutorial("MapFTUE");
            var beach = Map.Worlds[1];
            Assert.True(beach.Overlay.activeSelf);
            foreach (var cell in Map.Worlds[0].Levels.Skip(1))
            {
                Tap(cell);
                Yes();
            }
            Assert.Equal(200, Currency("SO"));
            Assert.False(beach.Overlay.activeSelf);
            Assert.True(beach.BackLight.activeSelf);

            Tap(beach);
            Assert.Equal("Reach level 2 to unlock this world", Dialog.Description.text);
            Assert.Equal("OK", Dialog.YesLabel.text);
            Assert.False(Dialog.Grid.transform.GetChild(1).gameObject.activeSelf);
            Yes();

            ReturnWith(p =>
            {
                SetData(p, "counters", new JObject { ["lvl"] = "2", ["xp"] = "0" });
                p["Currencies"]["SO"] = 500;
            });
            beach = Map.Worlds[1];
            Tap(beach);
            Assert.Equal("Unlock this world for 300 coins?", Dialog.Description.text);
            Assert.Equal("Yes", Dialog.YesLabel.text);
            Yes();

            Assert.Equal(200, Currency("SO"));
            Assert.Equal((int)WorldState.UNLOCKED, (int)World(2)["State"]);
            Assert.Equal((int)WorldState.UNLOCKED, Singleton<CPlayerProgress>.Instance.GetWorldProgress(2).State);
            Assert.True(beach.Levels[1].GetComponent<BoxCollider2D>().enabled);
        }

        [Fact]
        public void AWorldWithPartsForItsTierGivesTheTierRewardAndKeepsTheRestTowardsTheNext()
        {
            OnMap(p => SetData(p, "parts", JArray.Parse("[{'K':'wood','A':12},{'K':'shell','A':0}]")));
            var farm = Map.Worlds[0];
            var bubble = farm.transform.Cast<Transform>().Select(t => t.GetComponent<VMapBubbleV2>()).Single(b => b != null);

            bubble.OnClick();
            EngineLoop.Run(120);
            ClickThroughRewards();

            Assert.Equal(2, (int)Data("parts").First(p => (string)p["K"] == "wood")["A"]);
            Assert.Equal(600, Currency("SO"));
            Assert.Equal(35, Currency("HA"));
            Assert.Equal(1, (int)World(1)["CurrentTier"]);
            Assert.Equal(2, (int)World(1)["CurrentParts"]);
            Assert.Equal("1", PFPlayerData.GetCounters()["world_1_tier"]);
            var progress = Singleton<CPlayerProgress>.Instance.GetWorldProgress(1);
            Assert.Equal((1, 2), (progress.CurrentTier, progress.CurrentParts));
            Assert.Equal(600, PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal("2/25", Object.FindObjectOfType<AreaInfoUI>().CurrentParts.text);
        }

        /// <summary>
        /// Taps a cell of the first world and plays its level, won or lost, then leaves the game over to the
        /// map. Gives the level-up panel's level when the player levelled up.
        /// </summary>
        private static string PlayCell(int index, bool won)
        {
            BaseLevelDTO dto = null;
            Action<ISceneDTO> loaded = d => dto = (BaseLevelDTO)d;
            BFHelpers.OnLevelFinishedLoadingWithConfigEvent += loaded;
            Tap(Map.Worlds[0].Levels[index]);
            EngineLoop.RunUntil(() => dto != null, 600);
            BFHelpers.OnLevelFinishedLoadingWithConfigEvent -= loaded;
            Assert.Equal((1, index), (dto.WorldId, dto.LevelIndex));

            Assert.NotNull(Object.FindObjectOfType<ObjectiveGameController>());
            // The level-up panel, which the game scene's builder doesn't hold, shows the new level before the game over.
            Object.FindObjectOfType<PanelController>().Panels.Add(new Panel
            {
                PanelName = IXTERELPanelNames.LevelUpUI, LoadingType = PanelLoadingType.Instantiate,
                Prefab = EngineLoop.Prefab("LevelUpUI", go =>
                {
                    go.AddComponent<RectTransform>();
                    go.AddComponent<PanelAnimator>();
                    Host.Scenes.Ui(go.AddComponent<LevelUpPanel>()).ChestsImages = new UnityEngine.UI.Image[0];
                })
            });

            if (won) GameEvents.PointsScored(0, 50);
            else GameEvents.EndGame();
            LevelUpPanel levelUp = null;
            EngineLoop.RunUntil(() => (levelUp = Object.FindObjectOfType<LevelUpPanel>()) != null || Object.FindObjectOfType<GameOver_UI>() != null, 600);
            Settle();
            var newLevel = levelUp?.LevelLabel.text;
            levelUp?.Continue();
            Settle();
            Object.FindObjectOfType<GameOver_UI>().ButtonMainMenu();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            EngineLoop.Step();
            return newLevel;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ACellPlayedFromTheMapIsUsedUpAndTheServerPaysForTheResult(bool won)
        {
            OnMap(p => SetData(p, "counters", new JObject { ["lvl"] = "1", ["xp"] = "80" }));
            Singleton<MidelioTutorial>.Instance.SkipTutorial("MapFTUE");

            Assert.Equal(won ? "2" : null, PlayCell(0, won));

            Assert.Empty(World(1)["UnlockedLevels"]);
            Assert.Equal(1, (int)World(1)["PlayedLevels"]);
            Assert.Equal(1, Singleton<CPlayerProgress>.Instance.GetWorldProgress(1).PlayedLevels);
            var counters = Data("counters");
            Assert.Equal(won ? ("2", "20") : ("1", "90"), ((string)counters["lvl"], (string)counters["xp"]));
            // The won level's rare chest and the level-up's normal chest each hold parts of the level's world.
            Assert.Equal(won ? 15 : 0, (int)Data("parts").First(p => (string)p["K"] == "wood")["A"]);
            Assert.Equal(Currency("SO"), PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(won, Currency("SO") > 500);
            var cell = Map.Worlds[0].Levels[0];
            Assert.Equal(LevelState.PLAYED, cell.State);
            Assert.True(cell.GetComponentInChildren<VMapBubbleV2>().Icon2.enabled);
        }

        [Fact]
        public void TimeAwayFromTheMapBringsAttacksOnPlayedCellsOfWorldsPlayedEnough()
        {
            StartAsReturningPlayer();
            var lastAttack = DateTime.MinValue;
            ReturnWith(p =>
            {
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                lastAttack = DateTime.Parse((string)progress["LastAttack"]);
                var farm = progress["WorldProgresses"][0];
                farm["LockedLevels"] = new JArray(3);
                farm["UnlockedLevels"] = new JArray();
                farm["PlayedLevels"] = 2;
                farm["NBLevels"] = 3;
                SetData(p, "progress", progress);
            }, TimeSpan.FromMinutes(125));

            // Two attacks were due (one per hour), but two played cells earn the world one attack.
            var progressNow = Data("progress");
            Assert.Equal(1, (int)progressNow["QueuedAttacks"]);
            Assert.Equal(lastAttack.AddHours(2), DateTime.Parse((string)progressNow["LastAttack"]), TimeSpan.FromSeconds(1));
            var attack = (JObject)World(1)["AttackedLevels"].Single();
            Assert.InRange((int)attack["I"], 0, 2);
            var cell = Map.Worlds[0].Levels[(int)attack["I"]];
            Assert.Equal(LevelState.ATTACKED, cell.State);
            Assert.True(cell.GetComponent<BoxCollider2D>().enabled);
            // A world past its NBLevels may be attacked by a boss, which starts the count again.
            var mode = (GameMode)(int)attack["M"];
            Assert.Contains(mode, new[] { GameMode.CLASSIC, GameMode.BOSS });
            Assert.Equal(mode == GameMode.BOSS ? 0 : 4, (int)World(1)["NBLevels"]);
            Assert.Empty(World(2)["AttackedLevels"]);
        }

        // ---- daily missions -----------------------------------------------------------------------

        private static JToken Mission(string id) => Data("daily_missions")["Missions"].First(m => (string)m["Id"] == id);

        [Fact]
        public void DailyMissionProgressIsSavedWhenALevelIsWonAndDroppedWhenItIsLost()
        {
            // Three cells to play; each level played with the player's fire hammer counts for dm_hammer_fire.
            OnMap(p =>
            {
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                progress["WorldProgresses"][0]["LockedLevels"] = new JArray(3);
                progress["WorldProgresses"][0]["UnlockedLevels"] = JArray.Parse("[{'I':0,'D':1,'M':1},{'I':1,'D':1,'M':1},{'I':2,'D':1,'M':1}]");
                SetData(p, "progress", progress);
            });
            PlayCell(0, true);
            Assert.Equal(1, (int)Mission("dm_hammer_fire")["Amount"]);

            PlayCell(1, false);
            Assert.Equal(1, (int)Mission("dm_hammer_fire")["Amount"]);
            Assert.Equal(1, SPlayfab.GetDailyMissions().First(m => m.Id == "dm_hammer_fire").Amount);

            PlayCell(2, true);
            Assert.Equal(2, (int)Mission("dm_hammer_fire")["Amount"]);
            Assert.Equal(0, (int)Mission("dm_hammer_water")["Amount"]);
        }

        [Fact]
        public void ACompletedDailyMissionIsCollectedFromTheEventsPanelOnceAndTheDailyResetRenewsThem()
        {
            OnMap(p =>
            {
                var missions = JObject.Parse((string)p["Data"]["daily_missions"]["Value"]);
                var fire = missions["Missions"].First(m => (string)m["Id"] == "dm_hammer_fire");
                fire["Amount"] = 5;
                fire["IsComplete"] = true;
                SetData(p, "daily_missions", missions);
            });
            Tap(Map.Events);
            var rows = Object.FindObjectsOfType<Daily_UI>();
            Assert.Equal(4, rows.Length);
            var done = rows.Single(r => r.BtnCompleted.activeSelf);
            Assert.Equal("5/5", done.Progress);

            done.BtnCollectReward();
            Settle();
            ClickThroughRewards();
            Assert.Equal(32, Currency("HA"));
            Assert.Equal(32, PFPlayerData.GetCurrencyBalance("HA"));
            Assert.True((bool)Mission("dm_hammer_fire")["IsCollected"]);
            var again = false;
            SPlayfab.CollectReward("dm_hammer_fire", r => again = true, null);
            Settle();
            Assert.False(again);
            Assert.Equal(32, Currency("HA"));

            var reset = false;
            SPlayfab.ResetDailyData(() => reset = true);
            Settle();
            Assert.True(reset);
            Assert.All(Data("daily_missions")["Missions"], m => Assert.Equal((0, false), ((int)m["Amount"], (bool)m["IsCollected"])));
        }

        // ---- events and the player's profile ------------------------------------------------------

        [Fact]
        public void TheEventsPanelListsTheCurrentEventsAndShowsTheSpecialEventsLeaderboardByName()
        {
            OnMap(p => SetData(p, "events", JObject.Parse("{'EventPlays':[{'Id':1,'Plays':3,'End':'2099-12-31T00:00:00'}]}")));
            UsernamePanel username = null;
            EngineLoop.Build(() => username = Host.Scenes.Ui(new GameObject("UsernamePanel").AddComponent<UsernamePanel>()));
            var renamed = 0;
            Action onRename = () => renamed++;
            UI_Events.OnChangeUsername += onRename;
            try
            {
                username.NameLabel.text = "Jo";
                username.Confirm();
                Settle();
                Assert.NotNull(GameObject.Find("UserNameTaken(Clone)"));
                username.NameLabel.text = "Hammer Joe";
                username.Confirm();
                Settle();
            }
            finally
            {
                UI_Events.OnChangeUsername -= onRename;
            }
            Assert.Equal(1, renamed);
            Assert.Equal("Hammer Joe", (string)Player["DisplayName"]);
            Assert.Equal("Hammer Joe", PFPlayerData.GetPlayersDisplayname());

            SPlayfab.UpdateLeaderboard("fast_puzzle", 120);
            Settle();
            Assert.Equal(120, (int)Player["Statistics"]["fast_puzzle"]);

            Tap(Map.Events);
            var events = Object.FindObjectsOfType<Event_UI>().ToDictionary(e => e.Name.text);
            Assert.Equal(new[] { "choose_prize", "fast_puzzle", "memotest", "ninja", "sheep_hunt", "soldier_hunt", "survival", "time_attack", "time_survival", "versus", "week_survival" },
                events.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // The sheep hunt was played as often as it may be; only the special event has a leaderboard.
            Assert.False(events["sheep_hunt"].PlayButton.activeSelf);
            Assert.True(events["time_attack"].PlayButton.activeSelf);
            Assert.Equal(new[] { true, false, false }, new[] { "fast_puzzle", "sheep_hunt", "time_attack" }.Select(n => events[n].LeaderboardButton.activeSelf));

            events["fast_puzzle"].ShowLeaderboard();
            Settle();
            var entry = Object.FindObjectOfType<PlayerLeaderboardUI>();
            Assert.Equal(("1", "Hammer Joe", "120"), (entry.PositionLabel.text, entry.UsernameLabel.text, entry.ScoreLabel.text));
            Assert.Equal("fast_puzzle", Object.FindObjectOfType<LeaderboardController>().Title.text);
        }

        [Fact]
        public void APlayerTagPutsThePlayerInThatSegmentAndSoPicksItsOffer()
        {
            OnMap();
            int Offer()
            {
                var offer = -1;
                SPlayfab.GetOfferId(id => offer = id);
                Settle();
                return offer;
            }

            PFPlayerData.SetPlayerTag("spender");
            Settle();
            Assert.Equal(new[] { "spender" }, Player["Tags"].Values<string>());
            Assert.Equal(1, Offer());

            PFPlayerData.RemovePlayerTag("spender");
            Settle();
            Assert.Empty(Player["Tags"]);
            Assert.Equal(0, Offer());
        }
    }
}
