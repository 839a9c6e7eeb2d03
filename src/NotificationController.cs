/*
 * Shows a badge object while the count of pending notifications for its own ids is above zero.
 * Each new-notification event with a matching id adds one. An opened event for any matching id
 * cancels the whole count.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationController : MonoBehaviour 
{
    public GameObject Notification;

    [HideInInspector]
    public int AmountNotifications;

    public List<string> Notification_Ids;

    private void OnEnable()
    {
        NotificationEvents.OnNewNotification += NewNotification;
        NotificationEvents.OnOpenedNotifications += OpenedNotifications;
    }

    private void OnDisable()
    {
        NotificationEvents.OnNewNotification -= NewNotification;
        NotificationEvents.OnOpenedNotifications -= OpenedNotifications;
    }

    private void NewNotification(string id)
    {
        // Ids outside Notification_Ids are ignored, and a repeated event for the same id counts
        // again.
        if (Notification_Ids.Contains(id))
        {
            ChangeNotificationAmount(1);
        }
    }

    private void OpenedNotifications(string id)
    {
        if (Notification_Ids.Contains(id))
        {
            // Negating the full count clears it in one step, so 3 pending becomes 0.
            ChangeNotificationAmount(AmountNotifications * -1);
        }
    }

    private void ChangeNotificationAmount(int amount)
    {
        AmountNotifications += amount;
        if (AmountNotifications > 0)
        {
            Notification.SetActive(true);
        }
        else
        {
            Notification.SetActive(false);
        }
    }
}
