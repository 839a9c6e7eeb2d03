// Stand-in for Stan's Assets Ultimate Mobile local notifications (SA.CrossPlatform.Notifications):
// the client records what is scheduled and what is removed; nothing is shown on a device.
using System;
using System.Collections.Generic;
using SA.Foundation.Events;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.CrossPlatform.Notifications
{
    public class UM_Notification
    {
        public string Title { get; private set; }

        public UM_Notification SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public UM_Notification SetBody(string body)
        {
            return this;
        }
    }

    public class UM_TimeIntervalNotificationTrigger
    {
        public long Interval { get; }

        public UM_TimeIntervalNotificationTrigger(long seconds)
        {
            Interval = seconds;
        }
    }

    public class UM_NotificationRequest
    {
        public int Identifier { get; }
        public UM_Notification Content { get; }
        public UM_TimeIntervalNotificationTrigger Trigger { get; }

        public UM_NotificationRequest(int identifier, UM_Notification content, UM_TimeIntervalNotificationTrigger trigger)
        {
            Identifier = identifier;
            Content = content;
            Trigger = trigger;
        }
    }

    public interface UM_iNotificationsClient
    {
        SA_Event<UM_NotificationRequest> OnNotificationClick { get; }
        UM_NotificationRequest LastOpenedNotificationt { get; }
        void AddNotificationRequest(UM_NotificationRequest request, Action<SA_Result> callback);
        void RemoveAllPendingNotifications();
        void RemoveAllDeliveredNotifications();
    }

    /// <summary>Keeps the pending requests (a new request with the same id replaces the old one) and a log.</summary>
    public class UM_NotificationsClient : UM_iNotificationsClient
    {
        public SA_Event<UM_NotificationRequest> OnNotificationClick { get; } = new SA_Event<UM_NotificationRequest>();

        /// <summary>Null: the app was not opened from a notification.</summary>
        public UM_NotificationRequest LastOpenedNotificationt => null;

        /// <summary>Requests scheduled and not removed.</summary>
        public readonly List<UM_NotificationRequest> Pending = new List<UM_NotificationRequest>();

        /// <summary>Every call, in order, e.g. "add 3 after 3600s: Title", "remove pending 2", "remove delivered".</summary>
        public readonly List<string> Log = new List<string>();

        public void AddNotificationRequest(UM_NotificationRequest request, Action<SA_Result> callback)
        {
            Pending.RemoveAll(r => r.Identifier == request.Identifier);
            Pending.Add(request);
            Log.Add($"add {request.Identifier} after {request.Trigger.Interval}s: {request.Content.Title}");
            EngineLoop.Post(() => callback?.Invoke(new SA_Result()));
        }

        public void RemoveAllPendingNotifications()
        {
            Log.Add("remove pending " + Pending.Count);
            Pending.Clear();
        }

        public void RemoveAllDeliveredNotifications()
        {
            Log.Add("remove delivered");
        }
    }

    public static class UM_NotificationCenter
    {
        private static UM_NotificationsClient s_Client;

        public static UM_NotificationsClient Client => s_Client ?? (s_Client = new UM_NotificationsClient());
    }
}
