// "03 Game": the enemy kinds and bosses the title's levels name, each in the bundle its config names
// (enemies_info), with what its script uses; the bosses' levels (bundle "enemy/<name>") with their
// controllers; and the hammer's hold effect.
using System;
using System.Linq;
using AssetBundles;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>The hammer's effect on an enemy held down (src/Hammer.cs Hold).</summary>
        private static void HoldEffect()
        {
            // Scenes must already hold an object named "Hammer" with a Hammer script, and Build
            // calls Hammer() just before this. If Find returns null, GetComponent throws a
            // NullReferenceException.
            GameObject.Find("Hammer").GetComponent<Hammer>().HoldPfx = EngineLoop.Prefab("HoldPfx", go => go.AddComponent<ParticleSystem>());
        }

        /// <summary>The link enemy and its linked end, which the map tutorial's level also keeps in its pool.</summary>
        private static GameObject s_Link, s_LinkChild;

        private static void Register(string bundle, GameObject prefab)
        {
            // The prefab's own name is the asset name, so the name given to Enemy<T> or
            // EngineLoop.Prefab is the name the bundle is searched by, e.g. "Ordered2" or
            // "LinkChild".
            AssetBundleManager.RegisterAsset(bundle, prefab.name, prefab);
        }

        /// <summary>An enemy's parts on an object: on any object (Enemy&lt;T&gt; makes a prefab of it), e.g. a child of a boss level.</summary>
        private static T EnemyOn<T>(GameObject go, string name, params string[] moreAnimations) where T : Enemy
        {
            // The collider and AutoScale go on the object itself, so a later
            // GetComponent<BoxCollider>() on it finds this collider, as PeteLevel and Bunnyzord
            // use.
            go.AddComponent<BoxCollider>();
            go.AddComponent<AutoScale>();
            var skeleton = Scenes.Add<SkeletonAnimation>("Skeleton", go.transform);
            skeleton.gameObject.AddComponent<MeshRenderer>();
            // Every enemy gets the five base animations first, with the caller's extras appended.
            // Skeleton adds each name as its own 0.3 s animation and does not drop duplicates.
            skeleton.skeletonDataAsset = Skeleton(new[] { "Appears", "Idle", "Hit", "Die", "Disappear" }.Concat(moreAnimations));
            var enemy = go.AddComponent<T>();
            // EnemyOn returns before any caller-specific setup, so Enemy<T>'s set action runs on
            // an enemy that already has its collider, skeleton and name.
            enemy.NameInPlayfab = name;
            return enemy;
        }

        /// <summary>
        /// RegisterScenarios calls this. It fills s_Link and s_LinkChild, which MapTutorial puts
        /// into the pool, so it must run before the scene is built, or the pool's list holds nulls.
        /// </summary>
        public static void RegisterEnemies()
        {
            Register("enemies/bomb", Enemy<BombEnemy>("Bomb", bomb =>
            {
                bomb.BombCenter = Scenes.New("BombCenter", bomb.transform).transform;
                bomb.FxMaterial = new Material((Shader)null);
                bomb.HitColor = Color.red;
                bomb.NormalColor = Color.black;
                bomb.HitFXDuration = 0.2f;
                // The particles are only made a child of the bomb; no field holds them.
                Particles("Explosion", bomb.transform);
            }, "LittleBlowfish", "Explode"));
            Register("enemies/shake", Enemy<ShakeEnemy>("Shake", shake =>
            {
                shake.ShakeTreshold = 0.5f;
                shake.Shake_Defense = Scenes.Add<SpriteRenderer>("Defense", shake.transform);
            }));
            // Sibling is a second Soldier prefab built here and held only by reference. It is a
            // different object from the Soldier that RegisterScenarios puts in "enemies/soldier".
            Register("enemies/hold", Enemy<HoldEnemy>("Hold", hold => hold.Sibling = Enemy<SoldierEnemy>("Soldier", null, "Hit 2", "Idle 2"), "Hold"));
            Register("enemies/holdmultiple", Enemy<HoldMultipleEnemy>("HoldMultiple", hold => hold.Sibling = Enemy<HoldMultipleEnemy>("HoldMultipleSibling")));
            Register("enemies/spawner", Enemy<SpawnerEnemy>("Spawner"));
            // Child shares Spawner's bundle, so loading that bundle brings in both.
            Register("enemies/spawner", Enemy<ChildEnemy>("Child"));
            Register("enemy/worm", Enemy<EraseEnemy>("Erase"));
            // The worm's bundle holds the Erase enemy and the ink mask it is paired with.
            Register("enemy/worm", EngineLoop.Prefab("MaskCamera", MaskCamera));
            Register("enemies/hidding", Enemy<HiddingEnemy>("Hidding", Hidding));
            Register("enemies/hidding", Enemy<HiddingEnemy_Heal>("HiddingHeal", heal =>
            {
                // HiddingHeal gets the same hide and show setup as Hidding, and then its own heal
                // amount.
                Hidding(heal);
                heal.AmountToHeal = 1;
            }));
            // The master finds its other end by SiblingBundle and SiblingPrefab. These must match
            // the registration on the LinkChild line, so renaming either prefab breaks the lookup.
            Register("enemies/link", s_Link = Enemy<LinkEnemy>("Link", link =>
            {
                Link(link);
                link.IsMaster = true;
                link.SiblingBundle = "enemies/link";
                link.SiblingPrefab = "LinkChild";
                link.LinkPrefab = EngineLoop.Prefab("Link", LinkController);
            }));
            // The child end gets only the LinkStart point; IsMaster and the sibling fields keep
            // their defaults.
            Register("enemies/link", s_LinkChild = Enemy<LinkEnemy>("LinkChild", Link));
            Register("enemies/arrow", Enemy<ArrowEnemy>("Arrow", Arrow));
            for (var order = 1; order <= 3; order++)
            {
                // A for loop's variable is shared by every closure made in it. Without this copy,
                // a callback run after the loop would see order as 4 instead of 1, 2 or 3.
                var number = order;
                Register("enemies/ordered", Enemy<OrderedEnemy>("Ordered" + order, ordered =>
                {
                    ordered.OrderNumber = number;
                    // Only Ordered1 lists the others. For example, order 2 gets an empty array, so
                    // Ordered2 and Ordered3 name no siblings.
                    ordered.SiblingNames = number == 1 ? new[] { "Ordered2", "Ordered3" } : new string[0];
                }, "Block", "Taunt"));
            }
            // Cover is a plain child object that the script holds as CoveringObj; the five extra
            // animations are the defense and uncover states.
            Register("enemies/miniboxer", Enemy<EnemyMiniBoxerV2>("MiniBoxer", boxer => boxer.CoveringObj = Scenes.New("Cover", boxer.transform),
                "defense", "defense_to_uncover", "uncover", "hit_defense", "hit_uncover"));
            // Bosses come last, after every ordinary enemy is registered.
            RegisterBosses();
        }

        private static void Hidding(HiddingEnemy hidding)
        {
            // Hiding and showing each take one second.
            hidding.TimeToHide = 1f;
            hidding.TimeToShow = 1f;
            hidding.Defense_Sprite = Scenes.Add<SpriteRenderer>("Defense", hidding.transform);
        }

        private static void Arrow(ArrowEnemy arrow)
        {
            var t = arrow.transform;
            arrow.ArrowCenter = Scenes.New("ArrowCenter", t).transform;
            arrow.Arrow = Scenes.Add<SpriteRenderer>("Arrow", t);
            arrow.ArrowMaterial = new Material((Shader)null);
            // The sprites are stored in the order right, left, up, down. Reordering the array
            // changes which sprite each index picks.
            arrow.Directions = new[] { "right", "left", "up", "down" }.Select(d => Sprite("arrow_" + d)).ToArray();
            arrow.ArrowFxGo = Scenes.New("ArrowFx", t, false);
            arrow.ArrowFxMain = Scenes.Add<F3DLightning>("Lightning", arrow.ArrowFxGo.transform);
            arrow.ArrowFxMain.gameObject.AddComponent<LineRenderer>();
        }

        /// <summary>
        /// The worm's ink splash over the screen: hidden until a worm is smashed, then a finger
        /// rubbed over it erases it (the mask camera draws the erased spots).
        /// </summary>
        private static void MaskCamera(GameObject go)
        {
            // The camera sits at z -10. The splash is placed 5 units in front of it along +z, at
            // world z -5 when the prefab stands at the origin.
            go.transform.position = new Vector3(0f, 0f, -10f);
            var mask = go.AddComponent<MaskCamera>();
            mask.MaskCam = go.AddComponent<Camera>();
            // The mask image is 100 by 100, and the erasing is done once 30 percent has been
            // cleared.
            mask.PercentageUntilDone = 30;
            mask.ImageWidth = 100;
            mask.ImageHeight = 100;
            // The eraser brush is a blank 40 by 40 texture.
            mask.EraserMaterial = new Material((Shader)null) { mainTexture = new Texture2D(40, 40) };
            var splash = Scenes.Add<SpriteRenderer>("Splash", go.transform);
            splash.transform.localPosition = new Vector3(0f, 0f, 5f);
            // Zero scale, a disabled renderer and a disabled collider together keep the splash
            // invisible and untouchable until the MaskCamera script turns them on.
            splash.transform.localScale = Vector3.zero;
            splash.sprite = UnityEngine.Sprite.Create(new Texture2D(600, 600), new Rect(0f, 0f, 600f, 600f), new Vector2(0.5f, 0.5f));
            splash.enabled = false;
            mask.MaskRenderer = splash;
            mask.MaskCollider = splash.gameObject.AddComponent<BoxCollider>();
            // The collider's size is local, so with the zero scale above it covers nothing until
            // the splash is scaled up.
            mask.MaskCollider.size = new Vector3(10f, 10f, 0.1f);
            mask.MaskCollider.enabled = false;
        }

        /// <summary>
        /// The bosses: each boss level's prefab (its controller) and its enemies, in bundle
        /// "enemy/&lt;name&gt;"; the glass cracks of a punch (bundle "bosses").
        /// </summary>
        private static void RegisterBosses()
        {
            // Only the crack sprite goes into "bosses"; each boss has its own bundle below.
            Register("bosses", EngineLoop.Prefab("GlassCrack", go => go.AddComponent<SpriteRenderer>()));

            Register("enemy/blowfish", EngineLoop.Prefab("BlowfishLevel", go =>
            {
                // The blowfish is built on a child of the level, and the controller on the root
                // holds it.
                var blowfish = EnemyOn<BlowfishBoss>(Scenes.New("Blowfish", go.transform), "BlowfishBoss");
                go.AddComponent<BlowfishBossController>().Blowfish = blowfish;
                // This works because EnemyOn names its skeleton child "Skeleton".
                blowfish.BlowfishSkeleton = blowfish.transform.Find("Skeleton");
                blowfish.Corner1 = Scenes.New("Corner1", go.transform).transform;
                // The corners are set as world positions, not local ones, spanning x from -2.5 to
                // 2.5 and y from -4 to 2.
                blowfish.Corner1.position = new Vector3(-2.5f, -4f, 0f);
                blowfish.Corner2 = Scenes.New("Corner2", go.transform).transform;
                blowfish.Corner2.position = new Vector3(2.5f, 2f, 0f);
            }));
            Register("enemy/sheep", EngineLoop.Prefab("Sheep4", go =>
            {
                // A trigger collider reports overlaps but does not block physics.
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.AddComponent<SheepKeepAlive>().Skeleton = Scenes.Add<SkeletonAnimation>("Skeleton", go.transform).gameObject;
            }));
            // The splat shares the blowfish bundle.
            Register("enemy/blowfish", EngineLoop.Prefab("BlowFishSplat", BlowFishSplat));

            Register("enemy/tentacool", EngineLoop.Prefab("TentacoolLevel", go => go.AddComponent<TentacoolController>()));
            // The boss and its child differ only in IsBoss. Both use SwimmingAnimations for the
            // body as well as for the water.
            Register("enemy/tentacool", Enemy<SwimmingEnemy>("Tentacool", tentacool => Swimming(tentacool, true), SwimmingAnimations));
            Register("enemy/tentacool", Enemy<SwimmingEnemy>("TentacoolChild", child => Swimming(child, false), SwimmingAnimations));

            Register("enemy/tentacruel", EngineLoop.Prefab("TentacruelLevel", go =>
            {
                go.AddComponent<TentacruelController>();
                // The mask's local height of 3 is the same as the height set on the Tentacruel
                // below.
                Scenes.New("bossMask", go.transform).transform.localPosition = new Vector3(0f, 3f, 0f);
            }));
            Register("enemy/tentacruel", Enemy<Tentacruel>("Tentacruel", boss =>
            {
                boss.gameObject.AddComponent<HitFxController>();
                boss.transform.position = new Vector3(0f, 3f, 0f);
            }, "Defeated"));
            // Tentacle goes into "enemy/blowfish", not into the tentacruel bundle.
            Register("enemy/blowfish", Enemy<Tentacle>("Tentacle", tentacle =>
            {
                tentacle.BlowFish = Scenes.Add<SkeletonAnimation>("BlowFish", tentacle.transform);
                tentacle.BlowFish.gameObject.AddComponent<MeshRenderer>();
                // This is the blowfish the tentacle carries, a separate skeleton from the body's
                // "Skeleton" child.
                tentacle.BlowFish.skeletonDataAsset = Skeleton(new[] { "Idle", "Hit", "Explode" });
                // The tentacle's blow lands a moment into its attack.
                tentacle.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).FindAnimation("Attack")
                    .Events.Add(new Spine.Event(0.2f, new Spine.EventData("Attack")));
            }, "Attack"));

            Register("enemy/pete", EngineLoop.Prefab("PeteLevel", go =>
            {
                // Unlike the blowfish, Pete is built on the level's root itself, so the level's
                // controller and Pete's script share one object.
                var pete = EnemyOn<PeteWithSteroids>(go, "PeteWithSteroids", "Intro", "Defeated", "Left Prepare", "Left Prepare Idle",
                    "Left Prepare Hit", "Left Prepare to Idle", "Left Punch", "Right Prepare", "Right Prepare Idle", "Right Prepare Hit",
                    "Right Prepare to Idle", "Right Punch");
                go.AddComponent<HitFxController>();
                go.AddComponent<PeteWithSteroidsController>();
                // This is the BoxCollider that EnemyOn added to the same object.
                pete.HitCollider = go.GetComponent<BoxCollider>();
                pete.Head = Scenes.New("Head", go.transform).transform;
                // The head sits 2 up. The fists at ±1.5 across and 1 down mirror each other.
                pete.Head.localPosition = new Vector3(0f, 2f, 0f);
                pete.Left = Scenes.New("Left", go.transform).transform;
                pete.Left.localPosition = new Vector3(-1.5f, -1f, 0f);
                pete.Right = Scenes.New("Right", go.transform).transform;
                pete.Right.localPosition = new Vector3(1.5f, -1f, 0f);
            }));

            Register("enemy/bunnyzord", EngineLoop.Prefab("BunnyzordLevel", go => go.AddComponent<BunnyzordController>()));
            Register("enemy/bunnyzord", Enemy<Bunnyzord>("Bunnyzord", bunny =>
            {
                bunny.gameObject.AddComponent<HitFxController>();
                // Raising the collider's center by 4 lifts the hit area above the prefab's origin.
                bunny.GetComponent<BoxCollider>().center = new Vector3(0f, 4f, 0f);
                // Its nine power cells, one over each hole, each a target of the bombs around it.
                for (var i = 0; i < SpawnPositions; i++)
                {
                    var cell = EnemyOn<PowerCell>(Scenes.New("PowerCell" + i, bunny.transform), "PowerCell");
                    // Integer division gives a 3 by 3 grid 1.5 apart. For example, i = 0 lands at
                    // (-1.5, -1.5), i = 4 at (0, 0) and i = 8 at (1.5, 1.5), all at z 1.
                    cell.transform.localPosition = new Vector3((i % 3 - 1f) * 1.5f, (i / 3 - 1f) * 1.5f, 1f);
                    cell.CellEnabled = Scenes.New("Enabled", cell.transform);
                    // The Enabled and Disabled objects are the cell's two visible states.
                    cell.CellDisabled = Scenes.New("Disabled", cell.transform, false);
                    cell.ElectroConnections = new Transform[0];
                }
            }, "Charge", "Shot"));
            Register("enemy/bunnyzord", Enemy<BombEnemy>("BunnyBomb", bomb =>
            {
                // Unlike "Bomb", the center is the bomb itself, there are no explosion particles,
                // and no colors are set.
                bomb.BombCenter = bomb.transform;
                bomb.FxMaterial = new Material((Shader)null);
                bomb.HitFXDuration = 0.2f;
            }, "LittleBlowfish", "Explode"));
        }

        /// <summary>
        /// This one array serves as the swimmers' extra body animations and as the water skeleton's
        /// full list.
        /// </summary>
        private static readonly string[] SwimmingAnimations = { "Move Right", "Moving Right", "Move Up and Down", "Moving Up and Down" };

        private static void Swimming(SwimmingEnemy swimming, bool isBoss)
        {
            swimming.IsBoss = isBoss;
            swimming.WaterAnimation = Scenes.Add<SkeletonAnimation>("Water", swimming.transform);
            swimming.WaterAnimation.gameObject.AddComponent<MeshRenderer>();
            swimming.WaterAnimation.skeletonDataAsset = Skeleton(SwimmingAnimations);
            // The water skeleton starts inactive.
            swimming.WaterAnimation.gameObject.SetActive(false);
        }

        /// <summary>The blowfish splashed on the screen by a tentacle's attack, a few per quarter, each with a crack.</summary>
        private static void BlowFishSplat(GameObject go)
        {
            go.AddComponent<RectTransform>();
            var splat = go.AddComponent<BlowFishSplatController>();
            // Each call makes two fish for one quarter, each fish with a Crack child. The names
            // run from Fish1_0 to Fish4_1, eight fish in all.
            Func<int, System.Collections.Generic.List<GameObject>> quadrant = q => Enumerable.Range(0, 2).Select(i =>
            {
                var fish = Scenes.Image("Fish" + q + "_" + i, go.transform, false).gameObject;
                Scenes.Image("Crack", fish.transform, false);
                return fish;
            }).ToList();
            // The quarter number only goes into the names; the four lists are filled in order 1 to
            // 4.
            splat.BlowFishesQuadrant1 = quadrant(1);
            splat.BlowFishesQuadrant2 = quadrant(2);
            splat.BlowFishesQuadrant3 = quadrant(3);
            splat.BlowFishesQuadrant4 = quadrant(4);
        }
    }
}
