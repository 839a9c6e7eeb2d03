// "02 Map": the world map. Each world of the title (worlds 1 and 2) is a disc of hexagon ground
// (isometric, flat-topped, 2 units wide): the world's base in its middle (its own seven hexagons),
// then its cells ring by ring, each ring one step further from the base (distance 1, 2, 3; the
// title's LevelCosts by distance), with two obstacles in the outer ring and a treasure cell in
// the first. Only the first world's first cell starts open. The second world lies right of the
// first, touching it; the player's home base lies left of the first world and the event area
// below it. The camera starts on the first world (CCamera's default view) and pans over the
// whole map. A tap on the map goes through the camera (CCamera) to the clickable cell, world,
// home base or event area; the map's panels are shown by its PanelController.
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Midelio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        public const string Name = "02 Map";
        public static readonly int[] WorldIds = { 1, 2 };
        /// <summary>Where the first world's base lies: CCamera's default view.</summary>
        public static readonly Vector3 FirstBase = new Vector3(43f, 16f, 0f);
        /// <summary>The rings of cells around a world's base (ring 1 is the base's own ground).</summary>
        public const int CellRings = 3;
        /// <summary>The second world's centre from the first's, in hexagon steps (q, r): its outer ring touches the first's.</summary>
        private static readonly (int q, int r) s_WorldStep = (9, -4);
        /// <summary>Indexes, in a world's outer ring, of its two obstacles, and of its treasure cell.</summary>
        private static readonly int[] s_ObstaclesInOuterRing = { 3, 15 };
        public const int TreasureCell = 6;

        public static void Build()
        {
            var cam = Scenes.Camera().gameObject.AddComponent<CCamera>();
            // The map's extent: from the home base to the second world's far cells, above and below the discs.
            cam.MinX = FirstBase.x - 9f;
            cam.MaxX = FirstBase.x + s_WorldStep.q * 1.5f + 7f;
            cam.MinY = FirstBase.y - 4f;
            cam.MaxY = FirstBase.y + 5f;
            cam.MinSize = cam.MaxSize = 10f;
            // Compared between one frame's finger and the next: a finger moving two pixels a frame pans.
            cam.StartDragDistance = 0.02f;
            // The pan is scaled by the frame time (1/60 s): the map follows the finger one to one.
            cam.Sensibility = 60f;
            Scenes.Add<EventSystem>("EventSystem");
            Scenes.Add<FinishedLoading>("FinishedLoading");
            var panels = Panels();
            ChestsAndHammers(panels);
            Shop(panels);
            Settings(panels);
            Tutorials();
            Profile(panels);

            var mapGo = Scenes.New("Map");
            var map = mapGo.AddComponent<CMap>();
            map.Pool = Scenes.Add<ObjectPool>("MapPool", mapGo.transform);
            map.Pool.ObjectPrefabs = new List<GameObject> { MapBubble(), PriceText(), FlyingParts() };

            var hexes = new Dictionary<(int, int), Component>();
            map.Worlds = WorldIds.Select((id, i) => World(id, mapGo.transform, (s_WorldStep.q * i, s_WorldStep.r * i), hexes)).ToArray();
            for (var i = 1; i < map.Worlds.Length; i++)
            {
                var next = map.Worlds[i];
                var touching = map.Worlds[i - 1].Levels.Where(l => Neighbours(hexes, l).Any(n => n is CLevelMap c && c.WorldId == next.WorldId)).ToArray();
                next.OtherWorldAdjacents = touching;
                foreach (var cell in touching) cell.AdjacentBase = next;
            }

            var eventsGo = Scenes.New("EventArea", mapGo.transform);
            eventsGo.transform.position = FirstBase + HexPosition(0, CellRings + 2);
            eventsGo.AddComponent<BoxCollider2D>().size = CellSize;
            map.Events = eventsGo.AddComponent<CEventMap>();
            hexes[(0, CellRings + 2)] = eventsGo.transform;
            map.Events.Adjacents = Neighbours(hexes, eventsGo.transform).OfType<CLevelMap>().ToArray();
            map.Events.Hexagons = new[] { Cell(eventsGo.transform) };
            map.Events.Overlay = Scenes.New("Overlay", eventsGo.transform);
            Events(panels, map.Events);

            HomeBase(mapGo.transform);
            panels.Panels.Add(Panel(IXTERELPanelNames.MapRewardFound, MapRewardFound));
        }

        /// <summary>The player's home base left of the first world: its ground, and a tap on it opens the profile.</summary>
        private static void HomeBase(Transform map)
        {
            var go = Scenes.New("HomeBase", map);
            go.transform.position = FirstBase + HexPosition(-(CellRings + 3), (CellRings + 3) / 2);
            go.AddComponent<BoxCollider2D>().size = new Vector2(3.2f, 2f);
            go.AddComponent<CInitialBaseMap>();
            foreach (var h in new[] { (q: 0, r: 0) }.Concat(Ring((0, 0), 1)))
            {
                Cell(go.transform, "Base").transform.localPosition = HexPosition(h.q, h.r);
            }
        }

        /// <summary>
        /// A cell with a treasure: the chest on it (child "Treasure") is opened by its animation when the
        /// cell is bought, and the opening's end (TreasureAnimEnded) gives the world's map reward.
        /// </summary>
        private static void Treasure(CLevelMap cell)
        {
            cell.HasChest = true;
            var treasure = Scenes.New("Treasure", cell.transform);
            treasure.AddComponent<SpriteRenderer>();
            treasure.AddComponent<Animator>().AddState("TreasureOpening", 1f, new AnimationEvent { functionName = "TreasureAnimEnded", time = 1f });
            treasure.AddComponent<TreasureAnim>();
        }

        /// <summary>The chest found on a treasure cell; a tap goes on to open it (ChestOpenUI).</summary>
        private static void MapRewardFound(GameObject go)
        {
            // Its own canvas, as the panels that animate out: hidden, it stays on to open the chest.
            go.AddComponent<Canvas>();
            go.AddComponent<PanelAnimatorUnity>().Anim = go.AddComponent<Animator>();
            var found = Scenes.Ui(go.AddComponent<VMapRewardFound>());
            var tap = Scenes.Image("TapToOpen", go.transform);
            tap.gameObject.AddComponent<Button>().onClick.AddListener(found.OnClick);
        }

        /// <summary>The parts that fly from a won cell to its world's base.</summary>
        private static GameObject FlyingParts()
        {
            return EngineLoop.Prefab("FlyingParts", go =>
            {
                var parts = go.AddComponent<FlyingPartsAnimation>();
                parts.Parts = new[] { 0, 1, 2 }.Select(i => Scenes.Add<SpriteRenderer>("Part" + i, go.transform)).ToArray();
                parts.Anim = go.AddComponent<Animator>();
                parts.Anim.enabled = false;
            });
        }

        /// <summary>The size of a cell's collider (CLevelMap.SetColliderSize): a tap at a cell's centre hits it alone.</summary>
        private static readonly Vector2 CellSize = new Vector2(1.95f, 0.87f);

        /// <summary>A hexagon's place from its axial coordinates (flat-topped, squashed to half its height).</summary>
        private static Vector3 HexPosition(int q, int r) => new Vector3(1.5f * q, 0.866f * (r + q / 2f), 0f);

        private static readonly (int q, int r)[] s_Directions = { (1, 0), (1, -1), (0, -1), (-1, 0), (-1, 1), (0, 1) };

        /// <summary>The hexagons at the given distance around the centre, in order around the ring.</summary>
        private static IEnumerable<(int q, int r)> Ring((int q, int r) centre, int radius)
        {
            var hex = (q: centre.q - radius, r: centre.r + radius);
            foreach (var d in s_Directions)
            {
                for (var j = 0; j < radius; j++)
                {
                    yield return hex;
                    hex = (hex.q + d.q, hex.r + d.r);
                }
            }
        }

        /// <summary>What lies on the hexagons next to the given one.</summary>
        private static IEnumerable<Component> Neighbours(Dictionary<(int, int), Component> hexes, Component of)
        {
            var at = hexes.First(h => h.Value == of).Key;
            return s_Directions.Select(d => hexes.TryGetValue((at.Item1 + d.q, at.Item2 + d.r), out var n) ? n : null).Where(n => n != null);
        }

        private static CWorldMap World(int id, Transform map, (int q, int r) centre, Dictionary<(int, int), Component> hexes)
        {
            var go = Scenes.New("World" + id, map);
            go.transform.position = FirstBase + HexPosition(centre.q, centre.r);
            var world = go.AddComponent<CWorldMap>();
            go.GetComponent<BoxCollider2D>().size = new Vector2(3.2f, 2f);
            world.WorldId = id;
            world.Overlay = Scenes.New("Overlay", go.transform);
            world.BackLight = Scenes.New("BackLight", go.transform);
            world.Obstacles = new List<CObstacleMap>();
            world.OtherWorldAdjacents = new CLevelMap[0];
            // The base's own ground: its middle and the ring around it.
            world.Hexagons = new[] { (q: centre.q, r: centre.r) }.Concat(Ring(centre, 1)).Select(h =>
            {
                var ground = Cell(go.transform, "Base");
                ground.transform.position = FirstBase + HexPosition(h.q, h.r);
                hexes[h] = world;
                return ground;
            }).ToArray();

            var levels = new List<CLevelMap>();
            for (var ring = 1; ring <= CellRings; ring++)
            {
                var around = Ring(centre, ring + 1).ToList();
                for (var k = 0; k < around.Count; k++)
                {
                    var h = around[k];
                    var hexagon = Cell(go.transform);
                    hexagon.transform.position = FirstBase + HexPosition(h.q, h.r);
                    if (ring == CellRings && s_ObstaclesInOuterRing.Contains(k))
                    {
                        hexagon.name = "Obstacle" + world.Obstacles.Count;
                        var obstacle = hexagon.gameObject.AddComponent<CObstacleMap>();
                        obstacle.WorldId = id;
                        world.Obstacles.Add(obstacle);
                        hexes[h] = obstacle;
                        continue;
                    }
                    var cell = hexagon.gameObject.AddComponent<CLevelMap>();
                    cell.name = "Level" + levels.Count;
                    cell.GetComponent<BoxCollider2D>().size = CellSize;
                    cell.WorldId = id;
                    cell.DistanceToBase = ring;
                    cell.State = id == WorldIds[0] && levels.Count == 0 ? LevelState.UNLOCKED : LevelState.LOCKED;
                    cell.Adjacents = new List<CLevelMap>();
                    cell.AdjacentObstacles = new List<CObstacleMap>();
                    if (ring == 1 && k == TreasureCell) Treasure(cell);
                    hexes[h] = cell;
                    levels.Add(cell);
                }
            }
            world.Levels = levels.ToArray();
            world.Adjacents = levels.Where(l => l.DistanceToBase == 1).ToArray();
            foreach (var cell in levels)
            {
                var next = Neighbours(hexes, cell).ToList();
                cell.Adjacents.AddRange(next.OfType<CLevelMap>().Where(c => c.WorldId == id));
                cell.AdjacentObstacles.AddRange(next.OfType<CObstacleMap>());
            }
            foreach (var obstacle in world.Obstacles)
            {
                obstacle.AdjacentLevels = Neighbours(hexes, obstacle).OfType<CLevelMap>().Where(c => c.WorldId == id).ToList();
            }
            return world;
        }

        /// <summary>The map's UI: one PanelController (id 0) with the panels the map shows, each made from a prefab; the back key closes the top one, or asks to quit.</summary>
        private static PanelController Panels()
        {
            var canvas = Scenes.New("MapCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var panels = canvas.AddComponent<PanelController>();
            panels.UseBackButton = true;
            panels.useExitPanel = true;
            panels.Panels = new List<Panel>
            {
                Panel(IXTERELPanelNames.AreYouSure, Ui<SmartDialog>(d =>
                {
                    var yes = Scenes.Image("Yes", d.Grid.transform);
                    yes.rectTransform.anchoredPosition = new Vector2(-150f, 0f);
                    yes.gameObject.AddComponent<Button>().onClick.AddListener(d.Yes);
                    var no = Scenes.Image("No", d.Grid.transform);
                    no.rectTransform.anchoredPosition = new Vector2(150f, 0f);
                    no.gameObject.AddComponent<Button>().onClick.AddListener(d.No);
                })),
                Panel(IXTERELPanelNames.AreaInfoUI, Ui<AreaInfoUI>()),
                Panel(IXTERELPanelNames.ChestOpenUI, Ui<ChestOpen>()),
                Panel(IXTERELPanelNames.LeaderboardPanel, Ui<LeaderboardController>(l =>
                    l.PlayerLeaderboardPrefab = EngineLoop.Prefab("PlayerLeaderboard", Ui<PlayerLeaderboardUI>()))),
                Panel(IXTERELPanelNames.EventsUI, EventsPanel),
                Panel(IXTERELPanelNames.UserNameTaken)
            };
            if (s_RowsRegistered) return panels;
            s_RowsRegistered = true;
            AssetBundleManager.RegisterAsset("ui/events", "Event", EngineLoop.Prefab("Event", Ui<Event_UI>(EventRow)));
            AssetBundleManager.RegisterAsset("ui/events", "DailyMission", EngineLoop.Prefab("DailyMission", Ui<Daily_UI>(MissionRow)));
            return panels;
        }

        private static bool s_RowsRegistered;

        private static Panel Panel(string name, System.Action<GameObject> build = null)
        {
            var prefab = EngineLoop.Prefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                build?.Invoke(go);
            });
            return new Panel { PanelName = name, Prefab = prefab, LoadingType = PanelLoadingType.Instantiate };
        }

        /// <summary>Adds the script with its inspector references set (Scenes.Ui), then the rest of its set-up.</summary>
        private static System.Action<GameObject> Ui<T>(System.Action<T> then = null) where T : MonoBehaviour
        {
            return go =>
            {
                var script = Scenes.Ui(go.AddComponent<T>());
                then?.Invoke(script);
            };
        }

        /// <summary>A list row's two background images.</summary>
        private static Image[] Row(Component row)
        {
            return new[] { Scenes.Image("Background0", row.transform), Scenes.Image("Background1", row.transform) };
        }

        /// <summary>A hexagon cell with its ground sprite.</summary>
        private static Hexagon Cell(Transform parent, string name = "Hexagon")
        {
            var go = Scenes.New(name, parent);
            var hexagon = go.AddComponent<Hexagon>();
            hexagon.Sprites = new[] { go.AddComponent<SpriteRenderer>() };
            hexagon.AddMaterial = new Material((Shader)null) { name = "Add" };
            return hexagon;
        }

        /// <summary>The bubble shown over a playable cell.</summary>
        private static GameObject MapBubble()
        {
            return EngineLoop.Prefab("MapBubble", go =>
            {
                var bubble = go.AddComponent<VMapBubbleV2>();
                bubble.Bg = Scenes.New("Bg", go.transform).AddComponent<SpriteRenderer>();
                bubble.Icon = Scenes.New("Icon", go.transform).AddComponent<SpriteRenderer>();
                bubble.Icon2 = Scenes.New("Icon2", go.transform).AddComponent<SpriteRenderer>();
                bubble.Anim = go.AddComponent<Animator>();
                bubble.GrayMat = new Material((Shader)null) { name = "Gray" };
            });
        }

        /// <summary>The price shown over a cell that can be bought.</summary>
        private static GameObject PriceText()
        {
            return EngineLoop.Prefab("PriceText", go => go.AddComponent<TextMeshPro>());
        }
    }
}
