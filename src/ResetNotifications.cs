/*
 * On click, raises the opened event for its id, which clears matching badge counts.
 */
using UnityEngine;

public class ResetNotifications : MonoBehaviour 
{
    public string Notification_Id;
    private void OnClick()
    {
        NotificationEvents.OpenedNotifications(Notification_Id);
    }
}
