// The map and the player's progress: buying cells and worlds, tier rewards, playing a cell, attacks,
// daily missions, events and their leaderboard, the player's name and tags. Each test starts on the
// map of a returning player; the server's state is read from the PlayFab stand-in's saved file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Each test compares two copies of the same state: Currency, World and Data read the server's
    /// saved record, while PFPlayerData, CPlayerProgress and the map objects hold the client's
    /// copy. Many tests assert both, so a change that updates only one side fails here.
    /// </summary>
    public class MapAndProgressTests : GameTest
    {
        // ---- helpers ------------------------------------------------------------------------------

        private static int Currency(string code) => (int)Player["Currencies"][code];

        /// <summary>
        /// Parses the saved progress again on every call and picks the WorldProgresses entry with
        /// the given WorldId, so it always reflects the last save. Ids count from 1: World(1) is
        /// the record behind Map.Worlds[0], the farm, and World(2) is behind Map.Worlds[1], the
        /// beach. First throws if no entry has the id.
        /// </summary>
        private static JObject World(int id) => (JObject)Data("progress")["WorldProgresses"].First(w => (int)w["WorldId"] == id);

        /// <summary>
        /// Looked up again on each access, so it finds the map that exists now. A world or cell
        /// kept in a variable across a ReturnWith has to be fetched again, as the world-unlock test
        /// does with beach.
        /// </summary>
        private static CMap Map => Object.FindObjectOfType<CMap>();


        /// <summary>Answers the shown yes/no dialog.</summary>
        private static SmartDialog Dialog => Object.FindObjectsOfType<SmartDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy);

        /// <summary>Taps the shown dialog's Yes button (made with the dialog from its prefab).</summary>
        private static void Yes()
        {
            // The buttons are found by child name under the dialog's Grid, so renaming the Yes
            // child in the dialog prefab breaks every buying test.
            Tap(Dialog.Grid.transform.Find("Yes"));
        }

        /// <summary>Clicks through the shown reward (ChestOpen waits for a click per item); the items it showed.</summary>
        private static List<string> ClickThroughRewards()
        {
            var shown = new List<string>();
            // The loop stops once no ChestOpen is shown. The cap of 20 clicks keeps a reward that
            // never closes from looping forever.
            for (var i = 0; i < 20 && Shown<ChestOpen>() != null; i++)
            {
                // A press at the screen origin held for one frame and then released is the click
                // ChestOpen waits for. The 60 frames after it let the next item animate in before
                // its title is read.
                Input.SetMouse(Vector3.zero, 0, true);
                EngineLoop.Step();
                Input.SetMouse(Vector3.zero, 0, false);
                EngineLoop.Run(60);
                // The property pattern skips both a closed panel (null) and an empty title, so
                // only item labels that were actually shown are collected.
                if (Shown<ChestOpen>()?.TitleLabel.text is { Length: > 0 } item) shown.Add(item);
            }
            Settle();
            return shown;
        }

        // ---- the map ------------------------------------------------------------------------------

        [Fact]
        public void ASlowDragPansTheMapToTheSecondWorldsFarCells()
        {
            OnMap();
            var cam = Camera.main;
            var far = Map.Worlds[1].Levels.OrderBy(l => l.transform.position.x).Last();
            // Rect.Contains with a Vector3 tests only x and y, so the camera depth of the point
            // does not matter.
            bool OnScreen(Component c) => new Rect(0f, 0f, Screen.width, Screen.height).Contains(cam.WorldToScreenPoint(c.transform.position));
            Assert.True(OnScreen(Map.Worlds[0]));
            Assert.False(OnScreen(far));

            // The finger goes slowly from the right edge to the left, 5 pixels a frame: the map follows it.
            var from = new Vector2(Screen.width - 40f, Screen.height / 2f);
            Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
            EngineLoop.Step();
            // Each of the four passes moves the finger in 5-pixel steps from 40 pixels inside the
            // right edge to 40 pixels inside the left edge, then lifts it and puts it back on the
            // right. On a 1920-pixel screen that is 1880, 1875 … 45, which is 368 moved frames per
            // pass. The slow speed is what makes the map follow the finger; the test does not rely
            // on a fling.
            for (var i = 0; i < 4; i++)
            {
                for (var x = from.x; x > 40f; x -= 5f)
                {
                    Input.SetTouches(new Touch { position = new Vector2(x, from.y), phase = TouchPhase.Moved });
                    EngineLoop.Step();
                }
                Input.SetTouches(new Touch { position = new Vector2(40f, from.y), phase = TouchPhase.Ended });
                EngineLoop.Step();
                Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
                EngineLoop.Step();
            }
            Input.SetTouches();
            EngineLoop.Step();
            Assert.True(OnScreen(far));
            Assert.False(OnScreen(Map.Worlds[0]));
        }

        [Fact]
        public void OnlyTheFirstWorldsFirstCellIsOpenAndTheLockedCellsOfALockedWorldKeepTheirOverlay()
        {
            OnMap();
            var farm = Map.Worlds[0];
            var beach = Map.Worlds[1];
            // In a new record the farm has only cell 0 open, and the beach has no open cells and
            // lists every cell as locked.
            Assert.Equal(new[] { 0 }, World(1)["UnlockedLevels"].Select(l => (int)l["I"]));
            Assert.Empty(World(2)["UnlockedLevels"]);
            Assert.Equal(beach.Levels.Length, World(2)["LockedLevels"].Count());
            Assert.True(beach.Levels.Length > 40);
            Assert.All(beach.Levels, l => Assert.Equal(LevelState.LOCKED, l.State));
            // The locked world is fogged hard, ground and cells alike; the open world's cells keep their own
            // overlay: soft where they can be bought, hard further out, as hard as the obstacles next to them.
            const float hard = 100f / 255f, soft = 140f / 255f, clear = 1f;
            float Shade(Component hexagon) => hexagon.GetComponent<SpriteRenderer>().color.r;
            Assert.All(beach.Hexagons.Concat<Component>(beach.Levels), h => Assert.Equal(hard, Shade(h), 3));
            Assert.All(farm.Hexagons, h => Assert.Equal(clear, Shade(h), 3));
            // Cell 0 is skipped because it is the open base cell. Every other farm cell must be
            // soft when it is one step from the base or next to cell 0, and hard otherwise.
            Assert.All(farm.Levels.Skip(1), l => Assert.Equal(l.DistanceToBase == 1 || l.Adjacents.Contains(farm.Levels[0]) ? soft : hard, Shade(l), 3));
            Assert.All(farm.Obstacles, o => Assert.Equal(hard, Shade(o), 3));
        }

        [Fact]
        public void TappingALockedCellAndSayingYesBuysItAndOpensTheNextCells()
        {
            OnMap();
            var cells = Map.Worlds[0].Levels;
            // The chosen cell is two steps out and does not touch cell 0, so its collider can only
            // switch on because cell 1 was bought.
            var next = cells[1].Adjacents.First(c => c.DistanceToBase == 2 && !cells[0].Adjacents.Contains(c));
            Assert.False(next.GetComponent<BoxCollider2D>().enabled);

            Tap(cells[1]);
            // The dialog quotes cell 1's price of 50. Answering No must leave the coins at 500,
            // which the next assert checks before the real purchase.
            Assert.Contains("50", Dialog.Description.text);
            Tap(Dialog.Grid.transform.Find("No"));
            Assert.Equal(500, Currency("SO"));
            Tap(cells[1]);
            Yes();

            Assert.Equal(450, Currency("SO"));
            Assert.Equal(450, PFPlayerData.GetCurrencyBalance("SO"));
            Assert.DoesNotContain(1, World(1)["LockedLevels"].Values<int>());
            Assert.Contains(World(1)["UnlockedLevels"], l => (int)l["I"] == 1 && (int)l["M"] == (int)GameMode.CLASSIC);
            Assert.Equal(LevelState.UNLOCKED, cells[1].State);
            Assert.True(next.GetComponent<BoxCollider2D>().enabled);
            // Once cell 1 is owned, the next ring shows its price, 100, behind a TextMeshPro
            // sprite tag.
            Assert.Equal("<sprite=0> 100", next.GetComponentInChildren<TextMeshPro>().text);

            // The reload keeps the bought cell but sets the server's coins to 40, below the next
            // cell's price. The Yes that follows must change neither the coins nor the cell's
            // state.
            ReturnWith(p => p["Currencies"]["SO"] = 40);
            Assert.Equal(LevelState.UNLOCKED, Map.Worlds[0].Levels[1].State);
            // Too few coins: the dialog asks, but Yes buys nothing.
            Tap(Map.Worlds[0].Levels[2]);
            Yes();
            Assert.Equal(40, Currency("SO"));
            Assert.Equal(LevelState.LOCKED, Map.Worlds[0].Levels[2].State);
        }

        [Fact]
        public void AnOpenCellKeepsOneBubbleWhenTheCellNextToItIsBought()
        {
            OnMap();
            var cells = Map.Worlds[0].Levels;
            Assert.Contains(cells[0], cells[1].Adjacents);
            Tap(cells[1]);
            Yes();
            // Assert.Single counts inactive bubbles too, so buying a neighbour must not add a
            // second bubble to either cell.
            Assert.Single(cells[0].GetComponentsInChildren<VMapBubbleV2>(true));
            Assert.Single(cells[1].GetComponentsInChildren<VMapBubbleV2>(true));
        }

        [Fact]
        public void ATreasureCellBoughtOpensItsChestAndGivesTheWorldsMapReward()
        {
            OnMap();
            // Single also asserts that the farm has exactly one chest cell.
            var treasure = Map.Worlds[0].Levels.Single(l => l.HasChest);
            Tap(treasure);
            Yes();
            var found = Object.FindObjectOfType<VMapRewardFound>();
            Assert.Equal("Rare", found.NewChest.Skeleton.Skin.Name);
            Assert.Equal(LevelState.UNLOCKED, treasure.State);
            Tap(found.transform.Find("TapToOpen"));
            var shown = ClickThroughRewards();

            // The rare chest (the farm's MapRewardId 2) holds coins, hammer coins and wood, shown one by one.
            Assert.True(Currency("SO") >= 450 + 50);
            Assert.True(Currency("HA") > 30);
            var wood = (int)Data("parts").First(p => (string)p["K"] == "wood")["A"];
            Assert.True(wood > 0);
            // The reward panel shows the amounts in a fixed order: coins gained since 450, hammer
            // coins gained since 30, then wood. A different order or a missed click fails this
            // equality.
            Assert.Equal(new[] { (Currency("SO") - 450).ToString(), (Currency("HA") - 30).ToString(), wood.ToString() }, shown);
            // Buying a chest cell opens it for play like any other cell, so its index appears
            // among the open levels.
            Assert.Contains(World(1)["UnlockedLevels"], l => (int)l["I"] == Array.IndexOf(Map.Worlds[0].Levels, treasure));
            // The opened chest leaves the cell its bubble to play it.
            Assert.True(treasure.GetComponentInChildren<VMapBubbleV2>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void AWorldNextToAnOwnedCellIsBoughtOnceThePlayerHasReachedItsLevel()
        {
            OnMap();
            var beach = Map.Worlds[1];
            Assert.True(beach.Overlay.activeSelf);
            // The path is built backwards from a farm cell touching the beach, and chest cells are
            // avoided so that no reward panel interrupts the purchases. The cells are bought
            // nearest-first (distance 1, then 2, then the touching cell), because a cell can be
            // bought only next to an owned one.
            var touching = beach.OtherWorldAdjacents.First(c => !c.HasChest);
            var middle = touching.Adjacents.First(c => c.DistanceToBase == 2 && !c.HasChest);
            var first = middle.Adjacents.First(c => c.DistanceToBase == 1 && !c.HasChest);
            foreach (var cell in new[] { first, middle, touching })
            {
                Tap(cell);
                Yes();
            }
            // The three cells together cost 300 of the 500 coins.
            Assert.Equal(200, Currency("SO"));
            Assert.False(beach.Overlay.activeSelf);
            Assert.True(beach.BackLight.activeSelf);

            // At player level 1 the dialog works only as a notice: the label reads OK, the second
            // grid child (the No button) is hidden, and Yes just closes it.
            Tap(beach);
            Assert.Equal("Reach level 2 to unlock this world", Dialog.Description.text);
            Assert.Equal("OK", Dialog.YesLabel.text);
            Assert.False(Dialog.Grid.transform.GetChild(1).gameObject.activeSelf);
            Yes();

            // The reload raises the player to level 2 and restores 500 coins, so the second tap
            // reaches the 300-coin purchase. 500 − 300 gives the 200 asserted after it.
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
            // The farm starts with 12 wood. The first tier uses 10 of them, which leaves 2 towards
            // the next tier's 25, shown as "2/25".
            OnMap(p => SetData(p, "parts", JArray.Parse("[{'K':'wood','A':12},{'K':'shell','A':0}]")));
            var farm = Map.Worlds[0];
            // The world's bubble is what signals that a tier reward can be claimed.
            Assert.NotNull(farm.GetComponentInChildren<VMapBubbleV2>());

            Tap(farm);
            EngineLoop.Run(120);
            ClickThroughRewards();

            Assert.Equal(2, (int)Data("parts").First(p => (string)p["K"] == "wood")["A"]);
            // Worked numbers: the 500 starting coins become 600 and the hammer coins become 35
            // from the tier reward. The server record, the counters and the client's world
            // progress must all agree on tier 1 with 2 parts.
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
            // The handler captures the DTO the level scene is loaded with and is removed right
            // after, so later loads in the same test do not overwrite it.
            BaseLevelDTO dto = null;
            Action<ISceneDTO> loaded = d => dto = (BaseLevelDTO)d;
            BFHelpers.OnLevelFinishedLoadingWithConfigEvent += loaded;
            Tap(Map.Worlds[0].Levels[index]);
            EngineLoop.RunUntil(() => dto != null, 600);
            BFHelpers.OnLevelFinishedLoadingWithConfigEvent -= loaded;
            // Level indexes come from the cell's position in Levels, and cells of the first world
            // belong to world id 1.
            Assert.Equal((1, index), (dto.WorldId, dto.LevelIndex));

            Assert.NotNull(Object.FindObjectOfType<ObjectiveGameController>());

            // Fifty points for player 0 meets the objective and wins, while EndGame ends the level
            // without it, which is a loss.
            if (won) GameEvents.PointsScored(0, 50);
            else GameEvents.EndGame();
            LevelUpPanel levelUp = null;
            // Whichever appears first is awaited. A level-up panel stands in front of the game
            // over, so it must be continued before the main-menu button can be tapped.
            EngineLoop.RunUntil(() => (levelUp = Object.FindObjectOfType<LevelUpPanel>()) != null || Object.FindObjectOfType<GameOver_UI>() != null, 600);
            Settle();
            // The label is read before Continue, since continuing closes the panel. The result
            // stays null when the player did not level up.
            var newLevel = levelUp?.LevelLabel.text;
            levelUp?.Continue();
            Settle();
            Touch(Object.FindObjectOfType<GameOver_UI>().MainMenuButton.transform);
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            // One extra frame lets the map's start-up run before the caller inspects it.
            EngineLoop.Step();
            return newLevel;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ACellPlayedFromTheMapIsUsedUpAndTheServerPaysForTheResult(bool won)
        {
            // Starting at 80 XP on level 1 puts the player just short of a level-up.
            OnMap(p => SetData(p, "counters", new JObject { ["lvl"] = "1", ["xp"] = "80" }));

            // Only a win crosses into level 2, so a loss returns no level-up label.
            Assert.Equal(won ? "2" : null, PlayCell(0, won));

            // A played cell leaves the open list whether the level was won or lost, and the world
            // counts it once on both the server and the client.
            Assert.Empty(World(1)["UnlockedLevels"]);
            Assert.Equal(1, (int)World(1)["PlayedLevels"]);
            Assert.Equal(1, Singleton<CPlayerProgress>.Instance.GetWorldProgress(1).PlayedLevels);
            var counters = Data("counters");
            // From 80 XP the win carries the player to level 2 with 20 over, while the loss only
            // lifts the XP to 90.
            Assert.Equal(won ? ("2", "20") : ("1", "90"), ((string)counters["lvl"], (string)counters["xp"]));
            // The won level's rare chest and the level-up's normal chest each hold parts of the level's world.
            Assert.Equal(won ? 15 : 0, (int)Data("parts").First(p => (string)p["K"] == "wood")["A"]);
            Assert.Equal(Currency("SO"), PFPlayerData.GetCurrencyBalance("SO"));
            Assert.Equal(won, Currency("SO") > 500);
            var cell = Map.Worlds[0].Levels[0];
            Assert.Equal(LevelState.PLAYED, cell.State);
            // A played cell keeps its bubble, with its second icon switched on.
            Assert.True(cell.GetComponentInChildren<VMapBubbleV2>().Icon2.enabled);
            // A won level's parts fly from its cell to the world's base.
            Assert.Equal(won, Object.FindObjectOfType<FlyingPartsAnimation>() != null);
        }

        [Fact]
        public void ACellLostThenReplayedFromTheGameOverAndLostAgainCountsOnePlayedCell()
        {
            OnMap();
            // Clearing the recorded analytics events lets the wait below see only the start event
            // of the level now loading.
            GameAnalytics.Events.Clear();
            Tap(Map.Worlds[0].Levels[0]);
            // The first pass loses and taps Replay. The second loses again and goes to the main
            // menu. Both plays are of the same cell.
            foreach (var replay in new[] { true, false })
            {
                // Lost once its count is over and its start is recorded.
                EngineLoop.RunUntil(() => GameAnalytics.Events.Any(e => e.StartsWith("progression Start:")), 60 * 20);
                GameEvents.EndGame();
                EngineLoop.RunUntil(() => Object.FindObjectOfType<GameOver_UI>() != null, 600);
                Settle();
                var gameOver = Object.FindObjectOfType<GameOver_UI>();
                // The events are cleared again before the button is tapped, so the next pass waits
                // for the replayed level's own start.
                GameAnalytics.Events.Clear();
                Touch((replay ? gameOver.ReplayButton : gameOver.MainMenuButton).transform);
                EngineLoop.RunUntil(() => Object.FindObjectOfType<GameOver_UI>() == null, 600);
            }
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Settle();
            Assert.Equal(1, (int)World(1)["PlayedLevels"]);
            Assert.Equal(1, Singleton<CPlayerProgress>.Instance.GetWorldProgress(1).PlayedLevels);
            // A reload with no change to the record checks that the single played cell is what the
            // server kept, not only the client's count.
            ReturnWith(p => { });
            Assert.Equal(1, Singleton<CPlayerProgress>.Instance.GetWorldProgress(1).PlayedLevels);
        }

        [Fact]
        public void TimeAwayFromTheMapBringsAttacksOnPlayedCellsOfWorldsPlayedEnough()
        {
            StartAsReturningPlayer();
            var cellCount = Map.Worlds[0].Levels.Length;
            // LastAttack is read from the record inside the edit, so the assert can measure how
            // far the server moved it.
            var lastAttack = DateTime.MinValue;
            ReturnWith(p =>
            {
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                lastAttack = DateTime.Parse((string)progress["LastAttack"]);
                var farm = progress["WorldProgresses"][0];
                // Cells from index 3 up stay locked and none are open, so cells 0–2 are the played
                // ones. That matches PlayedLevels = 2 plus the base cell.
                farm["LockedLevels"] = new JArray(Enumerable.Range(3, cellCount - 3));
                farm["UnlockedLevels"] = new JArray();
                farm["PlayedLevels"] = 2;
                farm["NBLevels"] = 3;
                SetData(p, "progress", progress);
            }, TimeSpan.FromMinutes(125));

            // Two attacks were due (one per hour), but two played cells earn the world one attack.
            var progressNow = Data("progress");
            // Only one of the two due attacks lands on a cell and the other stays queued: a world
            // with two played cells earns one attack.
            Assert.Equal(1, (int)progressNow["QueuedAttacks"]);
            Assert.Equal(lastAttack.AddHours(2), DateTime.Parse((string)progressNow["LastAttack"]), TimeSpan.FromSeconds(1));
            var attack = (JObject)World(1)["AttackedLevels"].Single();
            // The attack picks one of the played cells 0–2, and the attacked cell's collider is
            // switched on so it can be played.
            Assert.InRange((int)attack["I"], 0, 2);
            var cell = Map.Worlds[0].Levels[(int)attack["I"]];
            Assert.Equal(LevelState.ATTACKED, cell.State);
            Assert.True(cell.GetComponent<BoxCollider2D>().enabled);
            // A world past its NBLevels may be attacked by a boss, which starts the count again.
            var mode = (GameMode)(int)attack["M"];
            Assert.Contains(mode, new[] { GameMode.CLASSIC, GameMode.BOSS });
            // With NBLevels 3, a classic attack raises it to 4, while a boss attack resets it to
            // 0.
            Assert.Equal(mode == GameMode.BOSS ? 0 : 4, (int)World(1)["NBLevels"]);
            Assert.Empty(World(2)["AttackedLevels"]);
        }

        [Fact]
        public void AnAttackDueOnAWorldWithNoPlayedCellToAttackStaysQueued()
        {
            StartAsReturningPlayer();
            var cellCount = Map.Worlds[0].Levels.Length;
            ReturnWith(p =>
            {
                // The record counts two played cells, but both of its cells are still open (none played).
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                var farm = progress["WorldProgresses"][0];
                // Cells 0 and 1 are left open with difficulty 1 and mode 1, and everything from 2
                // up is locked. So although PlayedLevels says 2, no cell is in the played state.
                farm["LockedLevels"] = new JArray(Enumerable.Range(2, cellCount - 2));
                farm["UnlockedLevels"] = new JArray(Enumerable.Range(0, 2).Select(i => new JObject { ["I"] = i, ["D"] = 1, ["M"] = 1 }));
                farm["PlayedLevels"] = 2;
                SetData(p, "progress", progress);
            }, TimeSpan.FromMinutes(65));

            // The map opens with its cells as the record has them; the attack due waits for a played cell.
            Assert.Equal(LevelState.UNLOCKED, Map.Worlds[0].Levels[1].State);
            // 65 minutes make one attack due. With no played cell to land on it stays queued and
            // no cell is attacked.
            Assert.Equal(1, (int)Data("progress")["QueuedAttacks"]);
            Assert.Empty(World(1)["AttackedLevels"]);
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
                // This JArray holds the single index 3, so cells 0–2 are the ones open.
                progress["WorldProgresses"][0]["LockedLevels"] = new JArray(3);
                progress["WorldProgresses"][0]["UnlockedLevels"] = JArray.Parse("[{'I':0,'D':1,'M':1},{'I':1,'D':1,'M':1},{'I':2,'D':1,'M':1}]");
                SetData(p, "progress", progress);
            });
            PlayCell(0, true);
            Assert.Equal(1, (int)Mission("dm_hammer_fire")["Amount"]);

            PlayCell(1, false);
            // The lost level's mission progress is not saved. The count stays at 1 on the server
            // and in the client's daily missions alike.
            Assert.Equal(1, (int)Mission("dm_hammer_fire")["Amount"]);
            Assert.Equal(1, SPlayfab.GetDailyMissions().First(m => m.Id == "dm_hammer_fire").Amount);

            PlayCell(2, true);
            Assert.Equal(2, (int)Mission("dm_hammer_fire")["Amount"]);
            // Only the mission for the hammer the player uses advances. The water hammer's count
            // stays 0.
            Assert.Equal(0, (int)Mission("dm_hammer_water")["Amount"]);
        }

        [Fact]
        public void ACompletedDailyMissionIsCollectedFromTheEventsPanelOnceAndTheDailyResetRenewsThem()
        {
            OnMap(p =>
            {
                var missions = JObject.Parse((string)p["Data"]["daily_missions"]["Value"]);
                var fire = missions["Missions"].First(m => (string)m["Id"] == "dm_hammer_fire");
                // The fire mission is set complete at 5 of 5 before the map opens, so its row
                // shows the collect button.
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
            // After collecting, the hammer coins stand at 32 on the server and in the client.
            Assert.Equal(32, Currency("HA"));
            Assert.Equal(32, PFPlayerData.GetCurrencyBalance("HA"));
            Assert.True((bool)Mission("dm_hammer_fire")["IsCollected"]);
            var again = false;
            // A second collect of the same mission never calls its success callback and pays
            // nothing, because IsCollected is already set.
            SPlayfab.CollectReward("dm_hammer_fire", r => again = true, null);
            Settle();
            Assert.False(again);
            Assert.Equal(32, Currency("HA"));

            var reset = false;
            SPlayfab.ResetDailyData(() => reset = true);
            Settle();
            Assert.True(reset);
            // The daily reset sets every mission back to 0 with IsCollected false.
            Assert.All(Data("daily_missions")["Missions"], m => Assert.Equal((0, false), ((int)m["Amount"], (bool)m["IsCollected"])));
        }

        // ---- events and the player's profile ------------------------------------------------------

        [Fact]
        public void TheHomeBaseOpensTheProfileWhereANameIsSetAndAnEmptyOrTakenOneRefused()
        {
            OnMap(p =>
            {
                // The player's JObject sits under a JProperty of the Players object, so
                // Parent.Parent is that object. The clone is added there under a second id with
                // the name "Taken", which makes that name already used by another player.
                var other = (JObject)p.DeepClone();
                other["DisplayName"] = "Taken";
                ((JObject)p.Parent.Parent)["someone-else"] = other;
            });
            Tap(Object.FindObjectOfType<CInitialBaseMap>());
            var profile = Object.FindObjectOfType<VProfile>();
            // The profile's id label is the player id prefixed with "ID ".
            Assert.Equal("ID " + PFPlayerData.GetPlayerId(), profile.UserId.text);
            var form = profile.GetComponentInChildren<UsernamePanel>();
            var shownName = profile.GetComponentInChildren<DisplayName_Binder>().DisplayName_Label;
            form.NameLabel.text = "Hammer Joe";
            Tap(form.transform.Find("Confirm"));
            Assert.Equal("Hammer Joe", (string)Player["DisplayName"]);
            Assert.Equal("Hammer Joe", PFPlayerData.GetPlayersDisplayname());
            Assert.Equal("Hammer Joe", shownName.text);

            // The level shown along the top opens the profile too; its field renames the player as it is typed into.
            var top = Object.FindObjectOfType<UserLevelBinder>();
            Tap(top);
            // No Confirm tap follows: setting the input's text is enough to rename the player once
            // the pending calls settle.
            Object.FindObjectOfType<VProfile>().NewNameInput.text = "Joe the Hammer";
            Settle();
            Assert.Equal("Joe the Hammer", (string)Player["DisplayName"]);
            Assert.Equal("Joe the Hammer", top.NameLabel.text);

            // An empty name and one held by another player are both refused. A name-taken popup
            // appears and the saved name stays. Tapping the top bar reopens the profile for the
            // next attempt.
            foreach (var refused in new[] { "", "Taken" })
            {
                form = Object.FindObjectsOfType<UsernamePanel>().Single(f => f.isActiveAndEnabled);
                form.NameLabel.text = refused;
                Tap(form.transform.Find("Confirm"));
                Assert.NotNull(GameObject.Find("UserNameTaken(Clone)"));
                Assert.Equal("Joe the Hammer", (string)Player["DisplayName"]);
                Tap(top);
            }
        }

        [Fact]
        public void TheLastTierClaimedIsReportedWithItsOwnPrice()
        {
            OnMap(p =>
            {
                // Thirty wood at tier 1: claiming the tier spends its price of 25 and leaves 5.
                SetData(p, "parts", JArray.Parse("[{'K':'wood','A':30},{'K':'shell','A':0}]"));
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                progress["WorldProgresses"][0]["CurrentTier"] = 1;
                SetData(p, "progress", progress);
            });
            Tap(Map.Worlds[0]);
            EngineLoop.Run(120);
            ClickThroughRewards();

            // The analytics events name the claimed tier, 1, and the 25 wood spent on it.
            Assert.Contains("design map:reward_collected:farm 1", GameAnalytics.Events);
            Assert.Contains("design sink:area_reward:farm:wood 25", GameAnalytics.Events);
            Assert.Equal(5, (int)Data("parts").First(p => (string)p["K"] == "wood")["A"]);
        }

        [Fact]
        public void ANewPlayersMapTutorialHasThemBuyTheCellItPointsAt()
        {
            // The first-level tutorial is skipped and the game restarted, so the new player
            // arrives on the map with the map tutorial running.
            StartGame();
            Singleton<MidelioTutorial>.Instance.SkipTutorial("FTUE");
            Settle();
            Restart();
            Assert.Equal("02 Map", StartGame());
            Settle();
            var tutorial = Singleton<MidelioTutorial>.Instance.Tutorials.Single(t => t.TutorialID == "MapFTUE");
            var stage = Object.FindObjectOfType<BuyCellState>();
            Assert.True(stage.Hand.activeInHierarchy);
            // While it runs, the world can't be bought and a level played pays nothing: the hand's cell it is.
            Touch(stage.Hand.GetComponent<UnityEngine.UI.Image>());
            Settle();
            Assert.False(stage.Hand.activeSelf);
            Yes();

            Assert.Equal(LevelState.UNLOCKED, Map.Worlds[0].Levels[Host.MapScene.TutorialCell].State);
            Assert.Equal(450, Currency("SO"));
            Assert.Equal("FirstLinkFTUE", tutorial.CurrentStage);
            // The server saves the tutorial's stage number, 2, which the client names
            // FirstLinkFTUE.
            Assert.Equal(2, (int)JArray.Parse((string)Player["Data"]["tutorial_progress"]["Value"]).First(t => (string)t["TutorialID"] == "MapFTUE")["CurrentStage"]);

            // The next level played goes on with the link: the mad scientist tells about it, the player taps on.
            Tap(Map.Worlds[0].Levels[0]);
            EngineLoop.RunUntil(() => Object.FindObjectOfType<FirstLinkFTUE>() != null, 600);
            var links = Object.FindObjectsOfType<LinkEnemy>();
            Assert.Equal(3, links.Length);
            var next = Singleton<FTUECharacters>.Instance._nextButton;
            // The tutorial character's speech pauses the game (time scale 0) until its next button
            // is tapped.
            EngineLoop.RunUntil(() => next.gameObject.activeInHierarchy, 600);
            Assert.Equal(0f, Time.timeScale);
            Tap(next.GetComponent<UnityEngine.UI.Image>());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(next.gameObject.activeSelf);

            // A finger breaks the link, and the three links smashed end the map tutorial.
            Swipe(Object.FindObjectsOfType<LinkCollider>().Where(l => l.gameObject.activeInHierarchy).OrderBy(l => l.LinkOrder)
                .Select(l => Host.PlayerTaps.ScreenPoint(l.gameObject)));
            Assert.False(Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE"));
            foreach (var link in links) Touch(link);
            Settle();
            Assert.True(Singleton<MidelioTutorial>.Instance.IsCompleted("MapFTUE"));
        }

        [Fact]
        public void ThePartsTutorialShowsOnTheMapAndIsDoneOnceTheFirstWorldsPartsAreCounted()
        {
            StartGame();
            foreach (var tutorial in new[] { "FTUE", "MapFTUE" }) Singleton<MidelioTutorial>.Instance.SkipTutorial(tutorial);
            Settle();
            Restart();
            Assert.Equal("02 Map", StartGame());
            Settle();
            // The parts tutorial is showing as soon as the map opens, before the first world's
            // base is tapped.
            Assert.True(Shown<PartsAnimationEndedTrigger>().GetComponent<Canvas>().enabled);
            Assert.False(Singleton<MidelioTutorial>.Instance.IsCompleted("Parts"));

            // The stage points at the first world's base: its area info counts its parts, which ends the stage.
            CloseOfferPopup();
            Tap(Map.Worlds[0]);
            EngineLoop.Run(120);
            Assert.NotNull(Shown<AreaInfoUI>());
            Assert.True(Singleton<MidelioTutorial>.Instance.IsCompleted("Parts"));
            // The server saves the Parts tutorial at stage 1 after its one stage ends.
            Assert.Equal(1, (int)JArray.Parse((string)Player["Data"]["tutorial_progress"]["Value"]).First(t => (string)t["TutorialID"] == "Parts")["CurrentStage"]);
        }

        [Fact]
        public void TheEventsPanelListsTheCurrentEventsAndShowsTheSpecialEventsLeaderboardByName()
        {
            // The event with Id 1 was already played 3 times, and its end date lies far in the
            // future.
            OnMap(p => SetData(p, "events", JObject.Parse("{'EventPlays':[{'Id':1,'Plays':3,'End':'2099-12-31T00:00:00'}]}")));
            // The player has named themself in their profile.
            Tap(Object.FindObjectOfType<CInitialBaseMap>());
            var form = Object.FindObjectOfType<UsernamePanel>();
            form.NameLabel.text = "Hammer Joe";
            Tap(form.transform.Find("Confirm"));

            SPlayfab.UpdateLeaderboard("fast_puzzle", 120);
            Settle();
            // The score is saved as a player statistic named after the event.
            Assert.Equal(120, (int)Player["Statistics"]["fast_puzzle"]);

            Tap(Map.Events);
            var events = Object.FindObjectsOfType<Event_UI>().ToDictionary(e => e.Name.text);
            // The events are compared as names sorted ordinally, so any event added, removed or
            // renamed fails here.
            Assert.Equal(new[] { "bunnyzord", "choose_prize", "fast_puzzle", "hold", "hold_together", "link", "memotest", "ninja", "ninja_run", "ordered", "pete", "sheep_hunt",
                "soldier_hunt", "spawner", "survival", "tentacool", "tentacruel", "time_attack", "time_survival", "versus", "week_survival" },
                events.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // The sheep hunt was played as often as it may be; only the special event has a leaderboard.
            Assert.False(events["sheep_hunt"].PlayButton.activeSelf);
            Assert.True(events["time_attack"].PlayButton.activeSelf);
            // Only fast_puzzle, the special event, shows a leaderboard button.
            Assert.Equal(new[] { true, false, false }, new[] { "fast_puzzle", "sheep_hunt", "time_attack" }.Select(n => events[n].LeaderboardButton.activeSelf));

            events["fast_puzzle"].ShowLeaderboard();
            Settle();
            var entry = Object.FindObjectOfType<PlayerLeaderboardUI>();
            // The player is first on the board under the name set in the profile, with the
            // submitted 120.
            Assert.Equal(("1", "Hammer Joe", "120"), (entry.PositionLabel.text, entry.UsernameLabel.text, entry.ScoreLabel.text));
            Assert.Equal("fast_puzzle", Object.FindObjectOfType<LeaderboardController>().Title.text);
        }

        [Fact]
        public void APlayerTagPutsThePlayerInThatSegmentAndSoPicksItsOffer()
        {
            OnMap();
            int Offer()
            {
                // −1 stays when the callback never runs. A missing answer thus reads differently
                // from offer 0.
                var offer = -1;
                SPlayfab.GetOfferId(id => offer = id);
                Settle();
                return offer;
            }

            PFPlayerData.SetPlayerTag("spender");
            Settle();
            Assert.Equal(new[] { "spender" }, Player["Tags"].Values<string>());
            // The spender tag is saved on the server and puts the player in the segment that gets
            // offer 1.
            Assert.Equal(1, Offer());

            PFPlayerData.RemovePlayerTag("spender");
            Settle();
            Assert.Empty(Player["Tags"]);
            // Once the tag is removed, the player is back in the default segment with offer 0.
            Assert.Equal(0, Offer());
        }
    }
}
