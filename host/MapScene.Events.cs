// "02 Map", its events part: the events panel (the events' rows on the left, the daily missions'
// rows on the right, each list laid out from the top down), the LevelInfo panel that a tap on an
// event's Play opens before the event's level starts, the panels' close buttons, and the daily
// badge over the event area (shown while a finished mission waits to be collected).
using System.Collections.Generic;
using Midelio;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class MapScene
    {
        /// <summary>Adds the events' panels and badge to the map's PanelController and event area.</summary>
        private static void Events(PanelController panels, CEventMap eventArea)
        {
            panels.Panels.Add(Panel(IXTERELPanelNames.LevelInfo));
            foreach (var panel in panels.Panels)
            {
                if (panel.PanelName == IXTERELPanelNames.EventsUI || panel.PanelName == IXTERELPanelNames.LeaderboardPanel) CloseButton(panel.Prefab.transform);
            }

            var badge = eventArea.gameObject.AddComponent<NotificationController>();
            badge.Notification_Ids = new List<string> { "daily" };
            badge.Notification = Scenes.New("DailyBadge", eventArea.transform, false);
            badge.Notification.transform.localPosition = new Vector3(0.5f, 0.5f, 0f);
            badge.Notification.AddComponent<SpriteRenderer>();
        }

        /// <summary>The events panel: the events' list and the daily missions' list side by side.</summary>
        private static void EventsPanel(GameObject go)
        {
            List("EventTable", go.AddComponent<Event_Controller>(), -270f, (c, t) => c.EventTable = t);
            List("MissionTable", go.AddComponent<Daily_Controller>(), 270f, (c, t) => c.EventTable = t);
        }

        private static void List<T>(string name, T controller, float x, System.Action<T, Transform> set) where T : Component
        {
            var table = Scenes.New(name, controller.transform);
            table.AddComponent<RectTransform>().anchoredPosition = new Vector2(x, 700f);
            table.AddComponent<VerticalLayoutGroup>();
            set(controller, table.transform);
        }

        /// <summary>An event's row: its play button (OnActionClick) and its leaderboard button (ShowLeaderboard, shown for a special event).</summary>
        private static void EventRow(Event_UI e)
        {
            e.Backgrounds = Backgrounds(e);
            RowButton(e.LeaderboardButton, -150f, e.ShowLeaderboard);
            RowButton(e.PlayButton, 150f, e.OnActionClick);
            e.LeaderboardButton.SetActive(false);
        }

        /// <summary>A daily mission's row: its collect button (BtnCollectReward), shown when the mission is done.</summary>
        private static void MissionRow(Daily_UI d)
        {
            d.Backgrounds = Backgrounds(d);
            RowButton(d.BtnCompleted, 150f, d.BtnCollectReward);
        }

        /// <summary>The row's backgrounds, behind the rest of the row.</summary>
        private static Image[] Backgrounds(Component row)
        {
            row.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(500f, 75f);
            var backgrounds = Row(row);
            for (var i = backgrounds.Length - 1; i >= 0; i--) backgrounds[i].transform.SetSiblingIndex(0);
            return backgrounds;
        }

        private static void RowButton(GameObject go, float x, UnityEngine.Events.UnityAction click)
        {
            ((RectTransform)go.transform).anchoredPosition = new Vector2(x, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 70f);
            go.AddComponent<Image>();
            go.AddComponent<Button>().onClick.AddListener(click);
        }

        /// <summary>The panel's close button at its top right: back to what was shown before.</summary>
        private static void CloseButton(Transform panel)
        {
            var close = Scenes.Image("CloseButton", panel);
            close.rectTransform.anchoredPosition = new Vector2(450f, 850f);
            close.gameObject.AddComponent<Button>().onClick.AddListener(() => BFEventsGameFlow.Back());
        }
    }
}
