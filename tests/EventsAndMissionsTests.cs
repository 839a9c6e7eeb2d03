// Events, daily missions, their badge and the come-back reminder, from the host's map as a returning
// player: each event is played from its row in the events panel, missions count in the level and
// are collected from their rows; the server's state is read from the PlayFab stand-in's saved file.
using System;
using System.IO;
using System.Linq;
using Midelio;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using SA.CrossPlatform.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Each test starts from server data shaped by OnMap, MissionAt or a returning start, drives
    /// the game only through taps, touches and engine steps, and then checks both the live objects
    /// and the server's saved data read through Data and Player.
    /// </summary>
    public class EventsAndMissionsTests : GameTest
    {
        /// <summary>
        /// Reads the server's saved copy of a mission. First throws if no mission has the id, so a
        /// misspelt id fails the test at once.
        /// </summary>
        private static JToken Mission(string id) => Data("daily_missions")["Missions"].First(m => (string)m["Id"] == id);

        /// <summary>
        /// Reads the game's in-memory mission list, which changes during a level before anything is
        /// saved. Comparing it with Mission shows when progress reaches the server: after one
        /// capture the local amount is 1 while the saved one is still 0.
        /// </summary>
        private static DailyMission_Model LocalMission(string id) => SPlayfab.GetDailyMissions().First(m => m.Id == id);

        /// <summary>
        /// Looked up again on every read, so it is null outside the game scene; callers check it
        /// for null before using it.
        /// </summary>
        private static GameController Level => Object.FindObjectOfType<GameController>();


        /// <summary>The server's daily missions with one mission's amount set.</summary>
        private static Action<JObject> MissionAt(string id, int amount, bool complete = false) => p =>
        {
            // The missions are kept as a JSON string under the key's Value, so they are parsed,
            // changed and written back whole with SetData.
            var missions = JObject.Parse((string)p["Data"]["daily_missions"]["Value"]);
            var mission = missions["Missions"].First(m => (string)m["Id"] == id);
            mission["Amount"] = amount;
            // IsComplete is always overwritten, so with the default the mission is left not
            // complete whatever amount is given.
            mission["IsComplete"] = complete;
            SetData(p, "daily_missions", missions);
        };

        /// <summary>Opens the events panel from the event area.</summary>
        private static void OpenEvents()
        {
            Tap(Object.FindObjectOfType<CMap>().Events);
        }

        /// <summary>
        /// Single throws unless exactly one row shows the name, so the events panel must be open
        /// and list each event once.
        /// </summary>
        private static Event_UI EventRow(string name) => Object.FindObjectsOfType<Event_UI>().Single(e => e.Name.text == name);

        /// <summary>Taps the event's Play on its row and runs until its level is set up in "03 Game".</summary>
        private static EventDTO PlayEvent(string name)
        {
            OpenEvents();
            Tap(EventRow(name).PlayButton.GetComponent<Button>());
            // Waits up to 900 frames. Level is checked for null before its Dto, because the
            // controller only exists once the game scene is loaded.
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null && Level.Dto != null, 900);
            // IsType fails unless the level's Dto is exactly an EventDTO, and it returns the cast
            // value so callers can read EventId.
            return Assert.IsType<EventDTO>(Level.Dto);
        }

        /// <summary>Ends the level (won if its objective is met, else lost) and goes back to the map.</summary>
        private static void EndLevel(bool endNow = true)
        {
            // Callers pass false when the level has already ended by itself, as after the hunt's
            // last sheep or the puzzle's last hit.
            if (endNow) GameEvents.EndGame();
            // Allows up to 3600 frames for the game-over screen to appear.
            EngineLoop.RunUntil(() => Object.FindObjectOfType<GameOver_UI>() != null, 60 * 60);
            Settle();
            // The level-up panel does not show after every level; when it is absent the
            // null-conditional skips Continue.
            Object.FindObjectOfType<LevelUpPanel>()?.Continue();
            Settle();
            Object.FindObjectOfType<GameOver_UI>().ButtonMainMenu();
            // ButtonMainMenu leads back to the map scene, which is given up to 600 frames to load.
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Settle();
        }

        /// <summary>A finger on the enemy as the screen shows it: down, held for the frames given, then up.</summary>
        private static void Finger(Enemy enemy, int heldFrames = 0)
        {
            // The enemy's world position is turned into screen pixels, so the touch lands where
            // the enemy is drawn. The depth is dropped in the conversion to Vector2.
            Vector2 at = Camera.main.WorldToScreenPoint(enemy.transform.position);
            // Each touch phase is held for exactly one Step: Began, then Stationary once per held
            // frame, then Ended.
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            EngineLoop.Step();
            // The hold stops early once the enemy's health reaches zero, so a 120-frame hold lasts
            // only as long as the enemy is still alive.
            for (var i = 0; i < heldFrames && enemy.GetCurrentHealth() > 0f; i++)
            {
                Input.SetTouches(new Touch { position = at, phase = TouchPhase.Stationary });
                EngineLoop.Step();
            }
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
            EngineLoop.Step();
            // Clearing the touches means the frames after this one see no finger at all.
            Input.SetTouches();
        }

        /// <summary>Runs until an enemy of the type stands out of its hole; null once the level is over.</summary>
        private static Enemy Standing(EnemyType type)
        {
            Enemy found = null;
            // The assignment inside the condition keeps the match. The wait ends when the level is
            // gone, when a live enemy of the type is STAYING, or when game-over appears, with a
            // limit of 2400 frames.
            EngineLoop.RunUntil(() => Level == null || (found = Level._enemiesOnScreen.FirstOrDefault(e => e.Config.Type == type
                && e.State == Enemy.EnemyState.STAYING && e.GetCurrentHealth() > 0f)) != null || Object.FindObjectOfType<GameOver_UI>() != null, 60 * 40);
            // Game-over takes precedence over a match, so an enemy found in the frame the level
            // ended is not returned and the callers' loops stop.
            return Object.FindObjectOfType<GameOver_UI>() != null ? null : found;
        }

        [Fact]
        public void EachEventIsPlayedFromItsRowUpToItsLimitWithoutTouchingTheMapAndTheSpecialOneShowsItsLeaderboard()
        {
            // The server's data starts with event 1 already played twice.
            OnMap(p => SetData(p, "events", JObject.Parse("{'EventPlays':[{'Id':1,'Plays':2,'End':'2099-12-31T00:00:00'}]}")));
            // The map progress is snapshotted as JSON text, to show later that event levels leave
            // it unchanged.
            var map = Data("progress").ToString();
            var energy = (int)Player["Currencies"]["EN"];
            // Each tuple holds the row name, the EventId expected for it and the play count
            // expected afterwards. sheep_hunt goes from 2 plays to 3, and time_attack from none to
            // 1.
            foreach (var (name, id, plays) in new[] { ("sheep_hunt", 1, 3), ("time_attack", 2, 1) })
            {
                Assert.Equal(id, PlayEvent(name).EventId);
                EndLevel();
                Assert.Equal(plays, (int)Data("events")["EventPlays"].First(e => (int)e["Id"] == id)["Plays"]);
            }

            // The fast puzzle ends after its 20 hits; its score goes to its leaderboard.
            Assert.Equal(3, PlayEvent("fast_puzzle").EventId);
            Enemy soldier;
            while ((soldier = Standing(EnemyType.BAD)) != null) Finger(soldier);
            EndLevel(false);
            var score = (int)Player["Statistics"]["fast_puzzle"];
            Assert.True(score > 0);
            Assert.Equal(map, Data("progress").ToString());
            // The three event plays together cost 6 energy.
            Assert.Equal(energy - 6, (int)Player["Currencies"]["EN"]);

            OpenEvents();
            // At three plays sheep_hunt hides its Play button, while time_attack, played once,
            // still shows it.
            Assert.False(EventRow("sheep_hunt").PlayButton.activeSelf);
            Assert.True(EventRow("time_attack").PlayButton.activeSelf);
            Tap(EventRow("fast_puzzle").LeaderboardButton.GetComponent<Button>());
            var entry = Object.FindObjectOfType<PlayerLeaderboardUI>();
            // The leaderboard's player entry shows the same score that was saved to the
            // statistics.
            Assert.Equal(score.ToString(), entry.ScoreLabel.text);
            var leaderboard = Object.FindObjectOfType<LeaderboardController>();
            Assert.Equal("fast_puzzle", leaderboard.Title.text);

            // Its close button goes back to the events panel.
            Tap(leaderboard.transform.Find("CloseButton").GetComponent<Button>());
            Assert.False(leaderboard.gameObject.activeInHierarchy);
            // The events panel's rows are still in the hierarchy once the leaderboard is closed.
            Assert.True(EventRow("fast_puzzle").gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Holds a finger on each sheep that comes out until it is captured, until the level ends or
        /// the count is reached; gives the sheep captured, and how many of them freed their hole.
        /// </summary>
        private static (int, int) CaptureSheep(int count = int.MaxValue)
        {
            // hole keeps the hole of the latest capture, so a freed position counts only when it
            // is that same hole.
            int captured = 0, freed = 0;
            SpawnPosition hole = null;
            // byPlayer is ignored, so every capture counts.
            Action<Enemy, bool> onCaptured = (e, byPlayer) => { captured++; hole = e.SpawnPos; };
            // The hole is compared by reference. A hole freed after hole has been reset to null
            // adds nothing.
            Action<SpawnPosition> onFreed = p => freed += p == hole ? 1 : 0;
            EnemyEvents.OnSheepCaptured += onCaptured;
            GameEvents.OnPositionFreed += onFreed;
            // The finally block always unsubscribes both handlers, even when an assertion or a
            // timeout throws, so later tests do not keep counting.
            try
            {
                Enemy sheep;
                // captured < count is checked first, so Standing is not run again once the count
                // is reached.
                while (captured < count && (sheep = Standing(EnemyType.GOOD)) != null)
                {
                    var before = captured;
                    Finger(sheep, 120);
                    // Waits up to 120 frames for this capture to register, or for the level to
                    // end.
                    EngineLoop.RunUntil(() => captured > before || Object.FindObjectOfType<GameOver_UI>() != null, 120);
                    // One extra frame lets the capture's hole be freed while hole still refers to
                    // it; hole is cleared straight after.
                    EngineLoop.Step();
                    hole = null;
                }
                return (captured, freed);
            }
            finally
            {
                EnemyEvents.OnSheepCaptured -= onCaptured;
                GameEvents.OnPositionFreed -= onFreed;
            }
        }

        [Fact]
        public void ASheepHeldUntilCapturedCountsForTheSheepMissionAndFreesItsHole()
        {
            OnMap(p => { });
            PlayEvent("sheep_hunt");
            var (captured, freed) = CaptureSheep(1);
            Assert.Equal(1, captured);
            Assert.Equal(1, freed);
            Assert.Equal(1, LocalMission("dm_sheep").Amount);
            // The server still has 0, because mission progress is saved only when the level ends.
            Assert.Equal(0, (int)Mission("dm_sheep")["Amount"]);

            // The hunt is won with its third sheep, and the mission's count is saved.
            Assert.Equal(2, CaptureSheep().Item1);
            EndLevel(false);
            Assert.Equal(3, (int)Mission("dm_sheep")["Amount"]);
        }

        [Fact]
        public void TheSheepHuntsHudCountsTheSheepCapturedForItsObjective()
        {
            OnMap(p => { });
            PlayEvent("sheep_hunt");
            var hud = Object.FindObjectOfType<GameUI>().PointsScore;
            // The HUD reads as captured over objective, starting at 0 of the hunt's 3.
            Assert.Equal("0/3", hud.text);
            CaptureSheep(1);
            Assert.Equal("1/3", hud.text);
            CaptureSheep(1);
            Assert.Equal("2/3", hud.text);
        }

        [Fact]
        public void AMissionCompletedInALostLevelCompletesOnTheNextWin()
        {
            // The saved amount starts at 9. One more capture completes the mission locally, which
            // the later save of (10, true) bears out.
            OnMap(MissionAt("dm_sheep", 9));
            PlayEvent("sheep_hunt");
            Assert.Equal(1, CaptureSheep(1).Item1);
            Assert.True(LocalMission("dm_sheep").IsComplete);
            // EndGame with only one sheep captured is a loss, so the server keeps 9 and not
            // complete.
            EndLevel();
            Assert.Equal((9, false), ((int)Mission("dm_sheep")["Amount"], (bool)Mission("dm_sheep")["IsComplete"]));

            PlayEvent("sheep_hunt");
            Assert.Equal(3, CaptureSheep().Item1);
            EndLevel(false);
            // The win saves 10, not 9 + 3 = 12, so the test expects the amount to stop at the
            // completing count.
            Assert.Equal((10, true), ((int)Mission("dm_sheep")["Amount"], (bool)Mission("dm_sheep")["IsComplete"]));
        }

        [Fact]
        public void ACompletedMissionIsCollectedOnceFromItsRowWhileTheDailyBadgeShowsUntilThen()
        {
            OnMap(MissionAt("dm_hammer_fire", 5, true));
            // The daily badge is the Notification object of the NotificationController on the
            // map's events area.
            var badge = Object.FindObjectOfType<CMap>().Events.GetComponent<NotificationController>().Notification;
            Assert.False(badge.activeSelf);
            OpenEvents();
            // The badge is hidden before the panel is opened and shown once it is opened.
            Assert.True(badge.activeSelf);
            var rows = Object.FindObjectsOfType<Daily_UI>();
            // Exactly one row offers collection, and that row reads 5/5.
            Assert.Equal(new[] { "5/5" }, rows.Where(r => r.BtnCompleted.activeSelf).Select(r => r.Progress));
            var ha = (int)Player["Currencies"]["HA"];

            // One tap collects the mission: the badge hides, HA rises by 2, IsCollected is saved
            // and a chest opens.
            Tap(rows.Single(r => r.BtnCompleted.activeSelf).BtnCompleted.GetComponent<Button>());
            Assert.False(badge.activeSelf);
            Assert.Equal(ha + 2, (int)Player["Currencies"]["HA"]);
            Assert.True((bool)Mission("dm_hammer_fire")["IsCollected"]);
            Assert.NotNull(Object.FindObjectOfType<ChestOpen>());

            // A second collect, and one of a mission not yet done, give nothing.
            var answered = 0;
            SPlayfab.CollectReward("dm_hammer_fire", r => answered++, null);
            SPlayfab.CollectReward("dm_hammer_water", r => answered++, null);
            Settle();
            // Neither callback runs, and HA and IsCollected stay as they were.
            Assert.Equal(0, answered);
            Assert.Equal(ha + 2, (int)Player["Currencies"]["HA"]);
            Assert.False((bool)Mission("dm_hammer_water")["IsCollected"]);
        }

        [Fact]
        public void TheFirstStartOfANewDayRenewsTheMissionsWhileASecondStartTheSameDayKeepsThem()
        {
            OnMap(MissionAt("dm_sheep", 10, true));
            OpenEvents();
            // Collects the completed dm_sheep from its row before the restarts.
            Tap(Object.FindObjectsOfType<Daily_UI>().Single(r => r.BtnCompleted.activeSelf).BtnCompleted.GetComponent<Button>());
            // A restart on the same day keeps the mission at 10 and collected.
            ReturnWith(p => { });
            Assert.Equal((10, true), (LocalMission("dm_sheep").Amount, LocalMission("dm_sheep").IsCollected));

            // 25 hours is more than a full day, so this start always falls on a new day.
            ReturnWith(p => { }, TimeSpan.FromHours(25));
            CloseOfferPopup();
            // The missions are renewed: the amount is back to 0 and the mission is no longer
            // collected.
            Assert.Equal((0, false), (LocalMission("dm_sheep").Amount, LocalMission("dm_sheep").IsCollected));
            PlayEvent("sheep_hunt");
            Assert.Equal(3, CaptureSheep().Item1);
            EndLevel(false);
            // The renewed mission saves only this day's 3 captures and is not collected.
            Assert.Equal((3, false), ((int)Mission("dm_sheep")["Amount"], (bool)Mission("dm_sheep")["IsCollected"]));
        }

        [Fact]
        public void MissionProgressOfALevelLeftFromThePauseIsDropped()
        {
            OnMap(p => { });
            PlayEvent("sheep_hunt");
            Assert.Equal(1, CaptureSheep(1).Item1);
            Assert.Equal(1, LocalMission("dm_sheep").Amount);
            // The pause button is found by its object name.
            Tap(GameObject.Find("PauseButton").transform);
            Object.FindObjectOfType<PausePanel>().GoToMain();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            Settle();
            // Leaving from the pause menu throws away the level's local mission progress.
            Assert.Equal(0, LocalMission("dm_sheep").Amount);

            PlayEvent("sheep_hunt");
            Assert.Equal(3, CaptureSheep().Item1);
            EndLevel(false);
            // The next won hunt saves 3, not 1 + 3 = 4.
            Assert.Equal(3, (int)Mission("dm_sheep")["Amount"]);
        }

        [Fact]
        public void TheComeBackReminderIsScheduledADayAfterTheServersTime()
        {
            StartAsReturningPlayer();
            Settle();
            // The due time is stored in PlayerPrefs as text under come_back_time.
            var due = DateTime.Parse(PlayerPrefs.GetString("come_back_time"));
            // Checked against the server's clock plus one day, with five minutes of slack either
            // way.
            Assert.InRange(due, PlayFabServer.Now.AddDays(1).AddMinutes(-5), PlayFabServer.Now.AddDays(1).AddMinutes(5));
            // Last picks the most recently scheduled pending request with identifier 3.
            var reminder = UM_NotificationCenter.Client.Pending.Last(r => r.Identifier == 3);
            // The reminder repeats every 86400 seconds, which is 24 hours.
            Assert.Equal(24 * 60 * 60, reminder.Trigger.Interval);
        }

        [Fact]
        public void TheGameMenusButtonsAnswerATap()
        {
            OnMap(p => { });
            PlayEvent("time_attack");
            var pressed = new System.Collections.Generic.List<int>();
            Action<int> onPressed = pressed.Add;
            // The finally block always unsubscribes the recorder, so other tests see no extra
            // entries.
            UI_Events.OnMenuButtonPressed += onPressed;
            try
            {
                Tap(GameObject.Find("Menu_Hammers").transform);
            }
            finally
            {
                UI_Events.OnMenuButtonPressed -= onPressed;
            }
            // Exactly one press is recorded, carrying 3.
            Assert.Equal(new[] { 3 }, pressed);
        }
    }
}
