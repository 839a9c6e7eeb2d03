/*
 * Static hub for notification events. Each raise method invokes its delegate only when a handler
 * is attached, so raising with no listeners does nothing.
 */
using System;
using UnityEngine;

public static class NotificationEvents 
{
    public static Action<string> OnNewNotification;
    public static Action<string> OnOpenedNotifications;

    public static void NewNotification(string id)
    {
        if (OnNewNotification != null)
        {
            OnNewNotification(id);
        }
    }

    public static void OpenedNotifications(string id)
    {
        if (OnOpenedNotifications != null)
        {
            OnOpenedNotifications(id);
        }
    }
}
