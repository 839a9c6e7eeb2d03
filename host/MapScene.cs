// "02 Map": the world map. The map holds one area per world of the title (worlds 1 and 2), each a
// row of hexagon cells: the first two next to the world's base (the first open), the others locked,
// each one step further from the base. The event area sits next to the first world's last cell.
// A tap on the map goes through the camera (CCamera) to the clickable cell, world or event area;
// the map's panels (dialogs, area info, rewards, events, leaderboard) are shown by its PanelController.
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
        public const int CellsPerWorld = 4;

        public static void Build()
        {
            var cam = Scenes.Camera().gameObject.AddComponent<CCamera>();
            cam.MinX = cam.MaxX = 5f;
            cam.MinSize = cam.MaxSize = 10f;
            cam.StartDragDistance = 0.2f;
            cam.Sensibility = 1f;
            Scenes.Add<EventSystem>("EventSystem");
            Scenes.Add<FinishedLoading>("FinishedLoading");
            var panels = Panels();

            var mapGo = Scenes.New("Map");
            var map = mapGo.AddComponent<CMap>();
            map.Pool = Scenes.Add<ObjectPool>("MapPool", mapGo.transform);
            map.Pool.ObjectPrefabs = new List<GameObject> { MapBubble(), PriceText() };

            map.Worlds = WorldIds.Select((id, i) => World(id, mapGo.transform, new Vector3(i * 6f, 0f, 0f))).ToArray();
            for (var i = 1; i < map.Worlds.Length; i++)
            {
                map.Worlds[i].OtherWorldAdjacents = new[] { map.Worlds[i - 1].Levels.Last() };
                map.Worlds[i - 1].Levels.Last().AdjacentBase = map.Worlds[i];
            }

            var eventsGo = Scenes.New("EventArea", mapGo.transform);
            eventsGo.transform.localPosition = new Vector3(CellsPerWorld, -1f, 0f);
            eventsGo.AddComponent<BoxCollider2D>();
            map.Events = eventsGo.AddComponent<CEventMap>();
            map.Events.Adjacents = new[] { map.Worlds[0].Levels.Last() };
            map.Events.Hexagons = new[] { Cell(eventsGo.transform) };
            map.Events.Overlay = Scenes.New("Overlay", eventsGo.transform);
        }

        private static CWorldMap World(int id, Transform map, Vector3 position)
        {
            var go = Scenes.New("World" + id, map);
            go.transform.localPosition = position;
            var world = go.AddComponent<CWorldMap>();
            world.WorldId = id;
            world.Overlay = Scenes.New("Overlay", go.transform);
            world.BackLight = Scenes.New("BackLight", go.transform);
            world.Obstacles = new List<CObstacleMap>();
            world.Adjacents = new CLevelMap[0];
            world.OtherWorldAdjacents = new CLevelMap[0];
            world.Levels = new CLevelMap[CellsPerWorld];
            for (var i = 0; i < CellsPerWorld; i++)
            {
                var cell = Cell(go.transform).gameObject.AddComponent<CLevelMap>();
                cell.name = "Level" + i;
                cell.transform.localPosition = new Vector3(i + 1f, 0f, 0f);
                cell.WorldId = id;
                cell.DistanceToBase = System.Math.Max(1, i);
                cell.State = i == 0 ? LevelState.UNLOCKED : LevelState.LOCKED;
                cell.Adjacents = new List<CLevelMap>();
                cell.AdjacentObstacles = new List<CObstacleMap>();
                world.Levels[i] = cell;
            }
            for (var i = 0; i < CellsPerWorld; i++)
            {
                if (i > 0) world.Levels[i].Adjacents.Add(world.Levels[i - 1]);
                if (i < CellsPerWorld - 1) world.Levels[i].Adjacents.Add(world.Levels[i + 1]);
            }
            world.Adjacents = new[] { world.Levels[0] };
            world.Hexagons = new[] { Cell(go.transform) }.Concat(world.Levels.Select(l => l.GetComponent<Hexagon>())).ToArray();
            return world;
        }

        /// <summary>The map's UI: one PanelController (id 0) with the panels the map shows, each made from a prefab.</summary>
        private static PanelController Panels()
        {
            var canvas = Scenes.New("MapCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var panels = canvas.AddComponent<PanelController>();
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
                Panel(IXTERELPanelNames.EventsUI, go => { Ui<Event_Controller>()(go); Ui<Daily_Controller>()(go); }),
                Panel(IXTERELPanelNames.UserNameTaken)
            };
            if (s_RowsRegistered) return panels;
            s_RowsRegistered = true;
            AssetBundleManager.RegisterAsset("ui/events", "Event", EngineLoop.Prefab("Event", Ui<Event_UI>(e =>
            {
                e.Backgrounds = Row(e);
                e.LeaderboardButton.SetActive(false);
            })));
            AssetBundleManager.RegisterAsset("ui/events", "DailyMission", EngineLoop.Prefab("DailyMission", Ui<Daily_UI>(d => d.Backgrounds = Row(d))));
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
        private static Hexagon Cell(Transform parent)
        {
            var go = Scenes.New("Hexagon", parent);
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
