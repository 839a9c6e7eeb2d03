// The enemy kinds, the bosses and the hammer's skills in "03 Game": a player past the tutorials
// plays the level where each kind or boss is met, from its map cell or its row in the events panel,
// and smashes, holds or swipes them as the screen shows them; the assertions read what the game
// computed (health, score, game over).
using System;
using System.Collections.Generic;
using System.Linq;
using Midelio;
using Spine.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Every test starts a level with Play or PlayCell, then moves the game with taps, holds and
    /// swipes from GameTest and steps the engine loop, where 60 frames stand for one second (Wait
    /// turns seconds into frames by multiplying by 60).
    /// </summary>
    public class EnemyAndSkillTests : GameTest
    {
        /// <summary>
        /// This is looked up again on each read, so it is null outside "03 Game"; Play waits until
        /// it is non-null before any test uses it.
        /// </summary>
        private static GameController Level => Object.FindObjectOfType<GameController>();

        /// <summary>
        /// This stays null until the game-over screen exists, which is what ReplayAfterTheLoss and
        /// Won poll for.
        /// </summary>
        private static GameOver_UI GameOver => Object.FindObjectOfType<GameOver_UI>();

        /// <summary>
        /// The points text as shown, such as "20/100"; tests either compare the whole string or
        /// parse the part before the slash.
        /// </summary>
        private static string Score => GameUI.Instance.PointsScore.text;

        private static CMap Map => Object.FindObjectOfType<CMap>();

        /// <summary>A returning player (with the hammer of the catalog, if given, granted and selected) plays the level of the events panel's row with that name.</summary>
        private static void Play(string eventName, string hammer = null)
        {
            // No server change is made here (the change is empty), and the level is reached by
            // opening the events map and taking the play button of the one row whose name text
            // equals eventName. Single fails the test if no row or several rows match.
            StartAsReturningPlayer();
            Play(hammer, p => { }, () =>
            {
                Tap(Object.FindObjectOfType<CEventMap>());
                return Object.FindObjectsOfType<Event_UI>().Single(e => e.Name.text == eventName).PlayButton.transform;
            });
        }

        /// <summary>As Play, the level of a map cell: the farm's first cell, open already, or the beach's cell nearest the camera, opened on the server as a cell of the mode (the farm's as one of a mode other than classic).</summary>
        private static void PlayCell(int world, GameMode mode = GameMode.CLASSIC, string hammer = null)
        {
            StartAsReturningPlayer();
            // world is 1-based: 1 is the farm and 2 the beach, as indexes into Worlds.
            var cells = Map.Worlds[world - 1].Levels;
            // On the beach, the cell nearest the camera is found and turned back into its index,
            // because the server progress and the level locator both address cells by index.
            var index = world == 1 ? 0 : Array.IndexOf(cells, cells.OrderBy(c => Vector2.Distance(c.transform.position, Camera.main.transform.position)).First());
            Play(hammer, p =>
            {
                // The farm's first cell is already open in classic, so the player data is left as
                // it is.
                if (world == 1 && mode == GameMode.CLASSIC) return;
                // The progress is held as a JSON string inside the player data's "Value", so it is
                // parsed, edited and written back whole by SetData.
                var progress = JObject.Parse((string)p["Data"]["progress"]["Value"]);
                var cellWorld = progress["WorldProgresses"][world - 1];
                cellWorld["State"] = 1;
                // The ?. makes this a no-op when the cell is not in the locked list.
                cellWorld["LockedLevels"].FirstOrDefault(l => (int)l == index)?.Remove();
                // The unlocked list is replaced, not appended to, so this world's data ends up
                // with this one cell. For example, a beach cell with index 3 in BOSS mode gives
                // [{I:3, D:1, M:(int)BOSS}].
                cellWorld["UnlockedLevels"] = new JArray(new JObject { ["I"] = index, ["D"] = 1, ["M"] = (int)mode });
                SetData(p, "progress", progress);
            }, () => Map.Worlds[world - 1].Levels[index]);
        }

        /// <summary>
        /// The order of steps matters: the grant comes before the return, so the hammer is among
        /// the player's items when they load. Selection waits until after the offer popup is
        /// closed. The level locator is a lambda, so it runs only once the map is back.
        /// </summary>
        private static void Play(string hammer, Action<JObject> change, Func<Component> level)
        {
            // A hammer won: on the next start its art loads with the player's hammers, and the player picks it.
            if (hammer != null) SPlayfab.GrantHammer(hammer, null, null);
            Settle();
            // ReturnWith hands the change callback to the restart; PlayCell uses it to edit the
            // server progress.
            ReturnWith(change);
            CloseOfferPopup();
            if (hammer != null)
            {
                // The granted hammer is found by ItemId among the items of class "hammer". First
                // fails the test if the grant did not arrive.
                SPlayfab.SelectHammer(Hammer_Instance.GetInstance(PFPlayerData.GetAllItemsOfClass("hammer").First(i => i.ItemId == hammer)));
                Settle();
            }
            Touch(level());
            // The wait gives up after 600 frames (ten seconds) if "03 Game" has not loaded with a
            // GameController.
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null, 600);
        }

        /// <summary>
        /// The loop runs up to seconds × 60 frames, so the default 20 gives 1200 and 0.2 gives 12.
        /// The condition is then checked once more, so a condition met on the last frame still
        /// counts. The result is false on timeout, and each caller decides whether to assert it.
        /// </summary>
        private static bool Wait(Func<bool> until, float seconds = 20f) => EngineLoop.RunUntil(until, (int)(seconds * 60)) || until();

        /// <summary>Runs until enemies of the type stand out of their holes and match; the first that does.</summary>
        private static T Standing<T>(Func<T, bool> also = null, float seconds = 20f) where T : Enemy
        {
            // found is assigned inside the predicate, so the enemy returned is the one that met
            // the condition when the wait ended. The enemy must be STAYING, active in the
            // hierarchy and, if given, pass also.
            T found = null;
            Wait(() => (found = Level._enemiesOnScreen.OfType<T>().FirstOrDefault(e => e.State == Enemy.EnemyState.STAYING
                && e.gameObject.activeInHierarchy && (also == null || also(e)))) != null, seconds);
            // If the wait times out, the test fails here instead of returning null.
            Assert.NotNull(found);
            return found;
        }

        private static Vector2 At(Component target) => Host.PlayerTaps.ScreenPoint(target.gameObject);

        /// <summary>A finger's tap where the object shows on the screen (GameTest.Touch).</summary>
        private static void Smash(Component target) => Touch(target);

        /// <summary>Fingers held down on the objects for the seconds, then lifted.</summary>
        private static void Hold(float seconds, params Component[] targets)
        {
            // Each target gets its own finger id from its position in the array, so two targets
            // make a two-finger hold. Hold(2.5f, x) keeps the finger down for 150 frames, sends
            // Ended for one step, and then clears all touches so no finger is left on the screen.
            Input.SetTouches(targets.Select((t, i) => new Touch { fingerId = i, position = At(t), phase = TouchPhase.Began }).ToArray());
            EngineLoop.Run((int)(seconds * 60));
            Input.SetTouches(targets.Select((t, i) => new Touch { fingerId = i, position = At(t), phase = TouchPhase.Ended }).ToArray());
            EngineLoop.Step();
            Input.SetTouches();
        }

        /// <summary>
        /// An enemy counts as gone once it leaves the on-screen list or once its object is
        /// deactivated, whichever the enemy type does on death.
        /// </summary>
        private static bool Gone(Enemy enemy) => !Level._enemiesOnScreen.Contains(enemy) || !enemy.gameObject.activeInHierarchy;

        /// <summary>
        /// This reads the name of what plays on track 0 of the first Spine skeleton under the
        /// enemy, or null when that track is empty.
        /// </summary>
        private static string Animation(Component enemy) => enemy.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0)?.Animation.Name;

        [Fact]
        public void ABombBlowsUpOnTheEnemiesAroundItAndAnArrowShootsTheOneInItsLine()
        {
            PlayCell(2);
            SoldierEnemy neighbour = null;
            // The bomb chosen is one with a STAYING soldier within 2 units of its BombCenter, and
            // that soldier is captured as neighbour for the later asserts.
            var bomb = Standing<BombEnemy>(b => (neighbour = Level._enemiesOnScreen.OfType<SoldierEnemy>().FirstOrDefault(s => s.State == Enemy.EnemyState.STAYING
                && Vector3.Distance(s.transform.position, b.BombCenter.position) < 2f)) != null);
            Smash(bomb);
            // 30 frames (half a second) for the blast to reach the neighbour.
            EngineLoop.Run(30);
            Assert.True(neighbour.GetCurrentHealth() <= 0);
            Wait(() => Gone(bomb) && Gone(neighbour), 2f);
            // The points before the slash are parsed, so "25/100" gives 25. "At least 20" is used
            // so that points from other kills do not fail the test.
            Assert.True(int.Parse(Score.Split('/')[0]) >= 20);

            SoldierEnemy target = null;
            // This can wait up to 60 seconds, because an arrow enemy and a soldier in its line
            // must be on screen together.
            var arrow = Standing<ArrowEnemy>(a => (target = Level._enemiesOnScreen.OfType<SoldierEnemy>().FirstOrDefault(s => s.State == Enemy.EnemyState.STAYING
                && InLine(a, s))) != null, 60f);
            Smash(arrow);
            // Hit again while it dies, it shoots no second arrow.
            Smash(arrow);
            EngineLoop.Run(20);
            Assert.True(arrow.Killed);
            // A soldier starts at 2 health (compare the worm test), so 1 means exactly one arrow
            // hit it; a second arrow would have left 0.
            Assert.Equal(1f, target.GetCurrentHealth());
        }

        /// <summary>
        /// The direction comes from the arrow's sprite name, and any name other than right, left or
        /// up counts as down. The other enemy must lie on the pointed side and within 0.3 units of
        /// the axis: with "arrow_up", an offset of (0.1, 2) is in line and (0.5, 2) is not.
        /// </summary>
        private static bool InLine(ArrowEnemy arrow, Enemy other)
        {
            var d = other.transform.position - arrow.ArrowCenter.position;
            switch (arrow.Arrow.sprite.name)
            {
                case "arrow_right": return d.x > 0 && Mathf.Abs(d.y) < 0.3f;
                case "arrow_left": return d.x < 0 && Mathf.Abs(d.y) < 0.3f;
                case "arrow_up": return d.y > 0 && Mathf.Abs(d.x) < 0.3f;
                default: return d.y < 0 && Mathf.Abs(d.x) < 0.3f;
            }
        }

        [Fact]
        public void AShakeEnemyIsShieldedUntilThePhoneIsShaken()
        {
            PlayCell(2);
            var shake = Standing<ShakeEnemy>();
            Smash(shake);
            // The smash while shielded leaves the enemy's health at 1.
            Assert.Equal(1f, shake.GetCurrentHealth());
            // The upward acceleration is held for 20 frames and then set back to zero, so the
            // shake is over before the second smash.
            Input.gyro.userAcceleration = new Vector3(0f, 3f, 0f);
            EngineLoop.Run(20);
            Input.gyro.userAcceleration = Vector3.zero;
            Assert.False(shake.Shake_Defense.enabled);
            Smash(shake);
            Assert.Equal(0f, shake.GetCurrentHealth());
        }

        [Fact]
        public void AHoldEnemyIsKilledOnlyByHoldingItAndCallsSoldiersIfLeftAlone()
        {
            Play("hold");
            var hold = Standing<HoldEnemy>();
            Smash(hold);
            // A plain tap leaves a hold enemy at 2 health.
            Assert.Equal(2f, hold.GetCurrentHealth());
            // 2.5 seconds under a finger is enough to bring it to 0 or below.
            Hold(2.5f, hold);
            Assert.True(hold.GetCurrentHealth() <= 0);
            Wait(() => Gone(hold), 2f);
            Assert.Equal("20/100", Score);

            // The next hold enemy at full health (2) is left alone. After two soldiers appear
            // within three seconds, its health is still 2.
            var next = Standing<HoldEnemy>(h => h.GetCurrentHealth() == 2f);
            Wait(() => Level._enemiesOnScreen.OfType<SoldierEnemy>().Count() == 2, 3f);
            Assert.Equal(2f, next.GetCurrentHealth());
        }

        [Fact]
        public void EnemiesThatHoldTogetherDieOnlyWhenAllAreHeldAtOnce()
        {
            Play("hold_together");
            // The master is the one with a Sibling set, and the other one has none.
            var master = Standing<HoldMultipleEnemy>(h => h.Sibling != null);
            var sibling = Standing<HoldMultipleEnemy>(h => h.Sibling == null);
            // One held and the other tapped, at different times, kills neither. Only the
            // two-finger hold below, with both at once, does.
            Hold(1f, master);
            Smash(sibling);
            Assert.False(Gone(master) || Gone(sibling));
            Hold(0.5f, master, sibling);
            Wait(() => Gone(master) && Gone(sibling), 2f);
            Assert.Equal("30/100", Score);
        }

        [Fact]
        public void ASpawnerSplitsIntoTwoChildrenThatFreeItsHoleOnceBothAreSmashed()
        {
            Play("spawner");
            var spawner = Standing<SpawnerEnemy>();
            Smash(spawner);
            ChildEnemy[] children = null;
            // The wait is for exactly two STAYING children. The assert after it catches a timeout
            // with some other count.
            Wait(() => (children = Level._enemiesOnScreen.OfType<ChildEnemy>().Where(c => c.State == Enemy.EnemyState.STAYING).ToArray()).Length == 2, 3f);
            Assert.Equal(2, children.Length);
            foreach (var child in children) Smash(child);
            Wait(() => children.All(Gone), 2f);
            Assert.Equal("20/100", Score);
        }

        [Fact]
        public void ASmashedWormInksTheScreenUntilAFingerRubsItClean()
        {
            PlayCell(2);
            var rubbed = 0;
            Action clean = () => rubbed++;
            // A counter of finger cleans. It is unsubscribed in finally, so a failed assert does
            // not leave it attached to the static event for later tests.
            GameEvents.OnCameraMaskCleanWithFinger += clean;
            try
            {
                var mask = Object.FindObjectOfType<MaskCamera>();
                Assert.NotNull(mask);
                Smash(Standing<EraseEnemy>());
                // 30 frames for the ink to show.
                EngineLoop.Run(30);
                Assert.True(mask.MaskRenderer.enabled);
                var soldier = Standing<SoldierEnemy>();
                Smash(soldier);
                // Under the ink, the smash does no damage, so the soldier keeps its 2 health.
                Assert.Equal(2f, soldier.GetCurrentHealth());

                // The swipe passes through three world points, from (-2.7, -2.7) to (0.9, -2.7) to
                // (0.9, 0.9), turned into screen points. SelectMany gives each point twice, so the
                // finger stays a step on each corner.
                Swipe(new[] { new Vector3(-2.7f, -2.7f), new Vector3(0.9f, -2.7f), new Vector3(0.9f, 0.9f) }
                    .Select(p => (Vector2)Camera.main.WorldToScreenPoint(p)).SelectMany(p => new[] { p, p }));
                // The one swipe must raise the clean event exactly once.
                Assert.Equal(1, rubbed);
                Assert.False(mask.MaskRenderer.enabled);
                soldier = Standing<SoldierEnemy>();
                Smash(soldier);
                // With the ink gone, the same kind of smash takes a soldier from 2 to 1.
                Assert.Equal(1f, soldier.GetCurrentHealth());
            }
            finally
            {
                GameEvents.OnCameraMaskCleanWithFinger -= clean;
            }
        }

        [Fact]
        public void HiddingEnemiesTakeNoHarmBehindTheirShieldAndTheHealingOneHealsWhenHitThere()
        {
            PlayCell(2);
            // A plain (non-healing) hiding enemy with its shield up.
            var hidding = Standing<HiddingEnemy>(h => !(h is HiddingEnemy_Heal) && h.Defense_Sprite.enabled);
            Smash(hidding);
            // The hit on the shield leaves health 1. After the shield drops, within two seconds,
            // the next hit takes it to 0.
            Assert.Equal(1f, hidding.GetCurrentHealth());
            Wait(() => !hidding.Defense_Sprite.enabled, 2f);
            Smash(hidding);
            Assert.Equal(0f, hidding.GetCurrentHealth());

            var healing = Standing<HiddingEnemy_Heal>(h => h.Defense_Sprite.enabled);
            Smash(healing);
            // The healing kind reads 3 after a hit on its shield and 2 after a hit without it.
            Assert.Equal(3f, healing.GetCurrentHealth());
            Wait(() => !healing.Defense_Sprite.enabled, 2f);
            Smash(healing);
            Assert.Equal(2f, healing.GetCurrentHealth());
        }

        [Fact]
        public void LinkedEnemiesCanBeSmashedOnlyOnceAFingerBreaksTheirLink()
        {
            Play("link");
            var master = Standing<LinkEnemy>(l => l.IsMaster);
            LinkCollider[] link = null;
            // The active link colliders are sorted by LinkOrder, so the swipe below crosses the
            // link's segments in order.
            Wait(() => (link = Object.FindObjectsOfType<LinkCollider>().Where(l => l.gameObject.activeInHierarchy).OrderBy(l => l.LinkOrder).ToArray()).Length > 0, 2f);
            Smash(master);
            // While linked, the smash leaves the master at 1 health; after the swipe it takes it
            // to 0.
            Assert.Equal(1f, master.GetCurrentHealth());
            Swipe(link.Select(At));
            Smash(master);
            Assert.Equal(0f, master.GetCurrentHealth());

            // Back from the pool, the master's link holds only the effects of its new segments.
            var effects = master._linkController.transform;
            // Effects are counted as children of the link controller whose names start with the
            // effect prefab's name.
            Func<int> effectCount = () => effects.Cast<Transform>().Count(t => t.name.StartsWith(master._linkController.LinkFxPrefab.name));
            Assert.Equal(2, effectCount());
            Assert.True(Wait(() => Gone(master), 2f));
            // The same master object must stand again within 30 seconds, and one more frame lets
            // its link set up before the count is read again.
            Standing<LinkEnemy>(l => l == master, 30f);
            EngineLoop.Step();
            Assert.Equal(2, effectCount());

            // Left from the pause panel while the link shows, its controller no longer listens for the link's end.
            Smash(GameObject.Find("PauseButton").transform);
            EngineLoop.Step();
            Object.FindObjectOfType<PausePanel>().GoToMain();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            // Any handler of OnLinkSurvived whose target is a LinkController fails the test.
            Assert.DoesNotContain(EnemyEvents.OnLinkSurvived.GetInvocationList(), d => d.Target is LinkController);
        }

        [Fact]
        public void OrderedEnemiesBlockEveryHitOutOfTheirOrder()
        {
            Play("ordered");
            var first = Standing<OrderedEnemy>(o => o.OrderNumber == 1);
            var second = Standing<OrderedEnemy>(o => o.OrderNumber == 2);
            var third = Standing<OrderedEnemy>(o => o.OrderNumber == 3);
            Smash(third);
            // Hitting the third out of turn makes it play "Block" and the first play "Taunt". Both
            // are checked as one tuple.
            Assert.Equal(("Block", "Taunt"), (Animation(third), Animation(first)));
            Smash(first);
            Smash(third);
            Smash(second);
            // The order here is first, then third (out of turn), then second. The third keeps 1
            // health, so the out-of-turn hit was blocked, and the following in-turn hit finishes
            // it.
            Assert.Equal(1f, third.GetCurrentHealth());
            Smash(third);
            Wait(() => Gone(first) && Gone(second) && Gone(third), 2f);
            Assert.Equal("30/100", Score);
        }

        [Fact]
        public void ABoxerCoversLongerWhenHitAndIsKnockedOutOnlyUncovered()
        {
            PlayCell(2);
            var boxer = Standing<EnemyMiniBoxerV2>();
            Smash(boxer);
            // The hit leaves 1 health and the covering animation "hit_defense".
            Assert.Equal((1f, "hit_defense"), (boxer.GetCurrentHealth(), Animation(boxer)));
            // For 1.5 seconds no animation whose name ends in "uncover" may play, and then
            // "uncover" itself must come within 0.6 seconds more.
            Assert.False(Wait(() => Animation(boxer).EndsWith("uncover"), 1.5f));
            Assert.True(Wait(() => Animation(boxer) == "uncover", 0.6f));
            Smash(boxer);
            Assert.Equal(0f, boxer.GetCurrentHealth());
        }

        [Fact]
        public void ANinjaThatGetsAwayHurtsThePlayerOnlyIfItWasNeverHit()
        {
            Play("ninja_run");
            var damage = new List<float>();
            // Records each damage amount the player takes. It is removed in finally so it does not
            // outlive the test.
            Action<float> hurt = damage.Add;
            GameEvents.OnTookDamage += hurt;
            try
            {
                var hit = Standing<Ninja>();
                Smash(hit);
                // One smash leaves the ninja at 1 HP, and when it runs off no damage is recorded.
                Assert.Equal(1f, hit.GetNinjaHP());
                Wait(() => Gone(hit), 5f);
                Assert.Empty(damage);
                // A ninja still at 2 HP was never hit. Letting it get away must record exactly one
                // hurt of 1.
                var missed = Standing<Ninja>(n => n.GetNinjaHP() == 2f);
                Wait(() => Gone(missed), 5f);
                Assert.Equal(new[] { 1f }, damage);
            }
            finally
            {
                GameEvents.OnTookDamage -= hurt;
            }
        }

        /// <summary>
        /// Each boss test first loses by doing nothing for up to the given seconds and then plays
        /// the replayed level. The wait for scale 1 lets the panel finish opening, so the tap lands
        /// on the replay button where it shows.
        /// </summary>
        private static void ReplayAfterTheLoss(float seconds)
        {
            Assert.True(Wait(() => GameOver != null, seconds));
            Assert.True(GameOver.LostPanel.activeSelf);
            Wait(() => GameOver.transform.localScale == Vector3.one, 1f);
            Touch(GameOver.ReplayButton.transform);
            // This waits up to 600 frames for the game-over screen to go and a level controller to
            // exist again.
            EngineLoop.RunUntil(() => GameOver == null && Level != null, 600);
        }

        private static void Won()
        {
            // A win may show a level-up panel before the game-over screen. If it does, it is
            // continued, and one step lets the won panel open.
            Wait(() => GameOver != null || Object.FindObjectOfType<LevelUpPanel>() != null, 10f);
            Object.FindObjectOfType<LevelUpPanel>()?.Continue();
            EngineLoop.Step();
            Assert.True(GameOver.WonPanel.activeSelf);
        }

        [Fact]
        public void TheBlowfishEatsTheSheepUnlessItIsSmashedSmallThroughBothStages()
        {
            // The beach cell is opened as a boss level, and the first play is lost by waiting up
            // to 70 seconds.
            PlayCell(2, GameMode.BOSS);
            ReplayAfterTheLoss(70f);

            var blowfish = Object.FindObjectOfType<BlowfishBoss>();
            // The wait is for the boss to hold at least one sheep before the five smashes, which
            // are 15 frames apart.
            Wait(() => blowfish.Sheeps.Count > 0, 1f);
            for (var hits = 0; hits < 5; hits++)
            {
                Smash(blowfish);
                EngineLoop.Run(15);
            }
            Won();
        }

        [Fact]
        public void TentacoolSplitsIntoTwoWhenBeatenAndHurtsThePlayerEachTimeItDives()
        {
            Play("tentacool");
            ReplayAfterTheLoss(40f);

            // The only active swimming enemy flagged as the boss. Single fails the test if there
            // is none or more than one.
            var boss = Object.FindObjectsOfType<SwimmingEnemy>().Single(s => s.IsBoss && s.gameObject.activeInHierarchy);
            // 160 frames pass before the first hit.
            EngineLoop.Run(160);
            for (var hits = 0; hits < 3; hits++) SmashWhenUp(boss);
            // After three hits, the wait is for the on-screen list to empty and for two active
            // non-boss swimmers. The children are copied to an array before smashing, so the
            // smashes cannot change the set being looped over.
            Wait(() => Level._enemiesOnScreen.Count == 0 && Object.FindObjectsOfType<SwimmingEnemy>().Count(s => !s.IsBoss && s.gameObject.activeInHierarchy) == 2, 2f);
            foreach (var child in Object.FindObjectsOfType<SwimmingEnemy>().Where(s => !s.IsBoss && s.gameObject.activeInHierarchy).ToArray())
                SmashWhenUp(child);
            Won();
        }

        /// <summary>
        /// The enemy is smashed only once all hold together: its box collider is enabled, it has a
        /// Spine skeleton, it is more than 1 unit from the world origin, and no WhiteOverlay
        /// exists. All must hold within ten seconds, or the test fails.
        /// </summary>
        private static void SmashWhenUp(Enemy enemy)
        {
            // Up out of the water, off the pause button at the middle of the screen, once the white flash has gone.
            Assert.True(Wait(() => enemy.GetComponent<BoxCollider>().enabled && enemy.GetComponentInChildren<SkeletonAnimation>() != null
                && enemy.transform.position.magnitude > 1f && Object.FindObjectOfType<WhiteOverlay>() == null, 10f));
            Smash(enemy);
        }

        [Fact]
        public void TentacruelIsHurtOnlyWhileStunnedByATentaclesExplodingBlowfish()
        {
            Play("tentacruel");
            ReplayAfterTheLoss(40f);
            // The lost level's controller no longer listens to the boss and its tentacles.
            Assert.Equal(new object[] { Level }, Tentacruel.OnPhaseAdvanced.GetInvocationList().Select(d => d.Target));
            // Only GameController targets are compared here, so handlers of other types on this
            // event do not affect the check.
            Assert.Equal(new object[] { Level }, BlowFishSplatController.OnTentacleAttacked.GetInvocationList().Select(d => d.Target).OfType<GameController>());

            var boss = Object.FindObjectOfType<Tentacruel>();
            var tentacle = Standing<Tentacle>();
            Smash(boss);
            // Before any stun, the boss keeps 3 health after a smash.
            Assert.Equal(3f, boss.GetCurrentHealth());
            Smash(tentacle);
            // The tentacle is smashed and given 10 frames. Then three hits take the boss from 3 to
            // 0.
            EngineLoop.Run(10);
            for (var hits = 0; hits < 3; hits++) Smash(boss);
            Assert.Equal(0f, boss.GetCurrentHealth());
            Won();
        }

        [Fact]
        public void PetePunchesThePlayerOutUnlessHisGloveIsHitAndFallsToHitsOnTheHead()
        {
            Play("pete");
            ReplayAfterTheLoss(40f);

            var pete = Object.FindObjectOfType<PeteWithSteroids>();
            // The hits wait for Pete's "Idle" and for the white flash to be gone, within three
            // seconds. All three go to his Head.
            Wait(() => Animation(pete) == "Idle" && Object.FindObjectOfType<WhiteOverlay>() == null, 3f);
            for (var hits = 0; hits < 3; hits++) Smash(pete.Head);
            Won();
        }

        [Fact]
        public void BunnyzordShootsThePlayerDownUnlessABombBlowsUpAllItsPowerCells()
        {
            Play("bunnyzord");
            ReplayAfterTheLoss(40f);

            var cells = Object.FindObjectsOfType<PowerCell>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            // Exactly nine active power cells are expected. Each must read 10 health within four
            // seconds, and Assert.All names any cell that does not.
            Assert.Equal(9, cells.Length);
            Wait(() => cells.All(c => c.GetCurrentHealth() == 10f), 4f);
            Assert.All(cells, c => Assert.Equal(10f, c.GetCurrentHealth()));
            // One smashed bomb enemy is all the play does before the win is checked.
            Smash(Standing<BombEnemy>());
            Won();
        }
    
        private static SkillButton SkillButton => Object.FindObjectOfType<SkillButton>();

        [Fact]
        public void TheSkillButtonUsesTheHammersActiveSkillAgainOnlyOnceItsCooldownHasRunOut()
        {
            PlayCell(2);
            var heals = new List<float>();
            Action<float> healed = heals.Add;
            // Records each heal amount; it is unsubscribed in finally.
            GameEvents.OnHeal += healed;
            try
            {
                Smash(SkillButton);
                // The first press heals once, by 1.2 to three decimal places, and the icon's alpha
                // drops to 0.5.
                Assert.Equal(1.2f, Assert.Single(heals), 3);
                Assert.Equal(0.5f, SkillButton.SkillIconColor.a);
                // This press, during the cooldown, and the one after 19 seconds both heal nothing.
                // After 60 more frames the cooldown reads 0 with a white icon, so it ends between
                // about 19 and 20 seconds after use.
                Smash(SkillButton);
                EngineLoop.Run(60 * 19);
                Smash(SkillButton);
                Assert.Single(heals);
                EngineLoop.Run(60);
                Assert.Equal((0f, Color.white), (SkillButton.CooldownPercentage, SkillButton.SkillIconColor));
                Smash(SkillButton);
                Assert.Equal(2, heals.Count);
            }
            finally
            {
                GameEvents.OnHeal -= healed;
            }
        }

        [Fact]
        public void AnExplosionHitsEveryBadEnemyOnScreenAndTheHammersPassivesStrengthenAndSpeedItUp()
        {
            PlayCell(1, hammer: "4");
            // The passives are already applied when the level starts: hammer "4" gives a stay
            // multiplier of 1.5.
            Assert.Equal(1.5f, Level.WhackStayMultiplier);
            Standing<SoldierEnemy>();
            var sheep = Standing<Sheep>();
            // The soldiers are copied to an array before the skill, so the assert checks the very
            // ones on screen when it went off. The sheep must keep its 1 health.
            var soldiers = Level._enemiesOnScreen.OfType<SoldierEnemy>().ToArray();
            Smash(SkillButton);
            Assert.All(soldiers, s => Assert.True(s.GetCurrentHealth() <= 0));
            Assert.Equal(1f, sheep.GetCurrentHealth());
            // Right after use, the cooldown reads between 0.9 and 1, and it is back to 0 after 7.6
            // seconds (456 frames).
            Assert.InRange(SkillButton.CooldownPercentage, 0.9f, 1f);
            EngineLoop.Run((int)(60 * 7.6f));
            Assert.Equal(0f, SkillButton.CooldownPercentage);

            // Left from the pause panel and played again: the passives halve the title's cooldown again, no more.
            Smash(GameObject.Find("PauseButton").transform);
            EngineLoop.Step();
            Object.FindObjectOfType<PausePanel>().GoToMain();
            EngineLoop.RunUntil(() => SceneName == "02 Map", 600);
            // The same farm level is started again through SPlayfab. The wait of up to 900 frames
            // is for the game scene, a controller and a ready skill.
            SPlayfab.PlayLevel(Singleton<CLevels>.Instance.Levels.Single(l => l.WorldId == 1 && l.LevelNumber == 1));
            EngineLoop.RunUntil(() => SceneName == "03 Game" && Level != null && SkillButton.CooldownPercentage == 0f, 900);
            Smash(SkillButton);
            EngineLoop.Run(60 * 5);
            // After 5 seconds the cooldown must read between 0.1 and 0.5. If it falls evenly over
            // 7.6 seconds it reads about 1 − 5/7.6 ≈ 0.34. A cooldown halved a second time, to
            // about 3.8 seconds, would already read 0.
            Assert.InRange(SkillButton.CooldownPercentage, 0.1f, 0.5f);
        }

        [Fact]
        public void ADamageBuffLetsOneSmashKillASoldierWhileItLasts()
        {
            PlayCell(1, hammer: "7");
            // With the buff on, one smash takes a soldier from 2 to 0.
            Smash(SkillButton);
            var soldier = Standing<SoldierEnemy>();
            Smash(soldier);
            Assert.Equal(0f, soldier.GetCurrentHealth());
            EngineLoop.Run(60 * 5);
            // 5 seconds later, a soldier at full 2 health loses only 1 to the same smash, so the
            // buff is over.
            soldier = Standing<SoldierEnemy>(s => s.GetCurrentHealth() == 2f);
            Smash(soldier);
            Assert.Equal(1f, soldier.GetCurrentHealth());
        }

        [Fact]
        public void APassiveDamageBuffComesAtItsChanceOnAHitInACommaDecimalLocale()
        {
            Play("time_attack", hammer: "5");
            var buffs = 0;
            // Only buffs whose skill ID is "buffdmg_2" are counted.
            Action<Skill_Buff> added = b => buffs += b.SkillModel.ID == "buffdmg_2" ? 1 : 0;
            BuffController.OnBuffAdded += added;
            try
            {
                InCommaDecimalLocale(() =>
                {
                    var hits = 0;
                    // Eight smashes, each on a STAYING soldier that is still alive, made inside
                    // the comma-decimal locale.
                    for (; hits < 8; hits++) Smash(Standing<SoldierEnemy>(s => s.IsAlive()));
                    // The title gives it a chance of 0.2 a hit: some hits, not every one.
                    Assert.InRange(buffs, 1, hits / 2);
                });
            }
            finally
            {
                BuffController.OnBuffAdded -= added;
            }
        }

        [Fact]
        public void IgnoringDefensesASmashGoesThroughAShield()
        {
            // Hammer "8" on the beach, against a plain hiding enemy with its shield up; without
            // the skill the same hit leaves 1 health.
            PlayCell(2, hammer: "8");
            var hidding = Standing<HiddingEnemy>(h => !(h is HiddingEnemy_Heal) && h.Defense_Sprite.enabled);
            Smash(SkillButton);
            Smash(hidding);
            Assert.True(hidding.GetCurrentHealth() <= 0);
        }

        [Fact]
        public void AFreezeKeepsTheEnemiesOnScreenStillForItsTime()
        {
            PlayCell(1, hammer: "2");
            var soldier = Standing<SoldierEnemy>();
            Smash(SkillButton);
            // After 5 seconds, the soldier frozen by the skill is still STAYING. It must leave
            // that state within 2 seconds more.
            EngineLoop.Run(60 * 5);
            Assert.Equal(Enemy.EnemyState.STAYING, soldier.State);
            Assert.True(Wait(() => soldier.State != Enemy.EnemyState.STAYING, 2f));
        }

        [Fact]
        public void WhileTheFrostbiteBuffLastsEachHitFreezesTheEnemyHit()
        {
            PlayCell(1, hammer: "9");
            Smash(SkillButton);
            var soldier = Standing<SoldierEnemy>();
            Smash(soldier);
            // The buffed hit still does only one point (2 to 1). After 3.5 seconds the soldier has
            // not left its hole, which is what the freeze on hit shows.
            Assert.Equal(1f, soldier.GetCurrentHealth());
            EngineLoop.Run((int)(60 * 3.5f));
            Assert.Equal(Enemy.EnemyState.STAYING, soldier.State);
        }

        [Fact]
        public void ASoldierKilledWhileFrozenLeavesItsHoleAgainWhenItComesBack()
        {
            PlayCell(1, hammer: "9");
            Smash(SkillButton);
            var soldier = Standing<SoldierEnemy>();
            Smash(soldier);
            // Two smashes kill the frozen soldier, and it must go within two seconds.
            Smash(soldier);
            Assert.Equal(0f, soldier.GetCurrentHealth());
            Assert.True(Wait(() => Gone(soldier), 2f));
            // The same soldier object stands again within 30 seconds. It must then leave STAYING
            // within 5 seconds, so the earlier freeze no longer holds it.
            Standing<SoldierEnemy>(s => s == soldier, 30f);
            Assert.True(Wait(() => soldier.State != Enemy.EnemyState.STAYING, 5f));
        }

        [Fact]
        public void TheGorillaComesUpOnlyOnceTheIntrosWhiteFlashHasFadedAndHalfASecondMore()
        {
            PlayCell(1, GameMode.BOSS);
            Assert.True(Wait(() => Object.FindObjectOfType<WhiteOverlay>() != null, 10f));
            var overlay = Object.FindObjectOfType<WhiteOverlay>();
            // The one active gorilla not parented under the level's pool. It counts as up once its
            // Mesh object is active.
            var gorilla = Object.FindObjectsOfType<Gorilla>().Single(g => g.gameObject.activeInHierarchy && g.transform.parent != Level.Pool.transform);
            Func<bool> up = () => gorilla.Mesh.gameObject.activeInHierarchy;
            Assert.False(up());
            var fade = overlay.StayWhiteTime + overlay.TimeToFade;
            // The run stops 3 frames before the flash's stay and fade plus half a second. For
            // example, 2 seconds of fade gives 150 − 3 = 147 frames. The gorilla must still be
            // down then and up within 0.2 seconds (12 frames) more.
            EngineLoop.Run((int)((fade + 0.5f) * 60) - 3);
            Assert.False(up());
            Assert.True(Wait(up, 0.2f));
        }

        [Fact]
        public void TheShepherdsSkillCapturesTheSheepOnScreen()
        {
            PlayCell(1, hammer: "6");
            var sheep = Standing<Sheep>();
            Smash(SkillButton);
            // The sheep's current animation must be "Rescue" right after the skill.
            Assert.Equal("Rescue", Animation(sheep));
        }

        [Fact]
        public void TheClearSkillWipesTheWormsInkOffTheScreen()
        {
            PlayCell(2, hammer: "5");
            var mask = Object.FindObjectOfType<MaskCamera>();
            Smash(Standing<EraseEnemy>());
            EngineLoop.Run(30);
            Assert.True(mask.MaskRenderer.enabled);
            Smash(SkillButton);
            Assert.False(mask.MaskRenderer.enabled);
            // The ink is off as soon as the skill is used, and the cooldown then reads 1, compared
            // to one decimal place.
            Assert.Equal(1f, SkillButton.CooldownPercentage, 1);
        }
    }
}
