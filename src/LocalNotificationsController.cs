/*
 * Schedules local notifications from configured entries and keeps each one's due time in
 * PlayerPrefs, so it can tell whether a notification is still pending and reschedule it. Once both
 * localization and player progress have loaded, it schedules the login list one entry at a time,
 * each after the previous request succeeds. The Enabled switch is persisted and either reschedules
 * pending notifications or removes all pending ones.
 */
using System;
using Midelio;
using SA.CrossPlatform.Notifications;
using SA.Foundation.Templates;
using UnityEngine;

[Serializable]
public class LocalNotification {
  /// <summary>
  /// RequestId goes to the platform request, while id keys the stored due time as
  /// "&lt;id&gt;_time".
  /// </summary>
  public int RequestId;
  public string id;
  public string TitleKey;
  public string MessageKey;
}

[Serializable]
public class LocalNotificationSchedule {
  public string Id;
  public int Seconds;
}

public class LocalNotificationsController : Singleton<LocalNotificationsController> {
  public LocalNotification[] LocalNotifications;
  public LocalNotificationSchedule[] LocalNotificationToScheduleOnLogin; 
  
  /// <summary>
  /// Read from PlayerPrefs at Start, defaulting to on.
  /// </summary>
  private int _setting; // 0 - off, 1 - on
  private UM_iNotificationsClient _client;
  private bool _localizationInited;
  private bool _progressLoaded;
  private int _indexLogin;

  public bool Enabled {
    get => _setting == 1;
    set {
      _setting = 0;
      if (value) {
        _setting = 1;
        ReschedulePendingNotifications();
      }
      else {
        _client.RemoveAllPendingNotifications();
      }

      PlayerPrefs.SetInt("NotificationsSetting", _setting);
    }
  }

  void Start() {
    _setting = PlayerPrefs.GetInt("NotificationsSetting", 1);
    
    _client = UM_NotificationCenter.Client;
    _client.OnNotificationClick.AddListener((request) => {
    });
    
    var lastNot = _client.LastOpenedNotificationt;
    if (lastNot != null) {
    }

    // Notifications already delivered are cleared each time this starts.
    _client.RemoveAllDeliveredNotifications();

    InitLocalization.OnLocalizationInited += TryLogin;
    CPlayerProgress.OnPlayerProgressLoaded += PlayerProgressLoaded;
  }
  
  private void OnDestroy()
  {
    InitLocalization.OnLocalizationInited -= TryLogin;
    CPlayerProgress.OnPlayerProgressLoaded -= PlayerProgressLoaded;
  }

  private void TryLogin() {
    // Login needs both events; whichever arrives second starts it, and the index is reset so the
    // chain begins at the first entry.
    _indexLogin = 0;
    _localizationInited = true;
    if (_progressLoaded) Login();
  }

  private void PlayerProgressLoaded() {
    _progressLoaded = true; 
    if (_localizationInited) Login();
  }

  private void Login() {
    SchedulePersistantNotification(LocalNotificationToScheduleOnLogin[_indexLogin].Id, LocalNotificationToScheduleOnLogin[_indexLogin].Seconds, callback: LoginCallback);
  }

  /// <summary>
  /// The chain advances only on a succeeded request. A failure, notifications being off, or an
  /// unknown id ends it at that entry.
  /// </summary>
  private void LoginCallback() {
    _indexLogin++;
    if (_indexLogin < LocalNotificationToScheduleOnLogin.Length) {
      Login();
    }
  }

  private void ReschedulePendingNotifications() {
    for (int i = 0; i < LocalNotifications.Length; ++i) {
      if (HasPendingNotification(LocalNotifications[i].id)) {
        string notTime = GetNotificationTime(LocalNotifications[i].id);
        DateTime dateTime = DateTime.Parse(notTime);
        // Seconds left until the stored time, measured against the server clock; the stored time
        // is then rewritten from that count, so it stays the same moment.
        int sec = (int) (dateTime - SPlayfab.GetServerUtcTime()).TotalSeconds;
        
        string title = Localization.Get(LocalNotifications[i].TitleKey);
        string message = Localization.Get(LocalNotifications[i].MessageKey);
        
        SchedulePersistantNotification(LocalNotifications[i].RequestId, title, message, sec, null);
        SetNotificationTime(LocalNotifications[i].id, sec);
      }
    }
  }

  public bool HasPendingNotification(string id) {
    var time = GetNotificationTime(id);
    var hasPending = false;
    // No stored time means not pending, and a stored time in the past also counts as not pending.
    if (!string.IsNullOrEmpty(time)) {
      DateTime dateTime = DateTime.Parse(time);
      if (dateTime > SPlayfab.GetServerUtcTime()) {
        hasPending = true;
      }
    }
    return hasPending;
  }

  private string GetNotificationTime(string id) {
    string key = string.Format("{0}_time", id);
    return PlayerPrefs.GetString(key, string.Empty);
  }

  private void SetNotificationTime(string id, int seconds) {
    string key = string.Format("{0}_time", id);
    DateTime dateTime = SPlayfab.GetServerUtcTime().AddSeconds(seconds);
    // Stored as DateTime.ToString() text and read back with DateTime.Parse.
    PlayerPrefs.SetString(key, dateTime.ToString());
  }

  public void SchedulePersistantNotification(string id, int seconds, bool reschedule = true, System.Action callback = null) {
    var ln = FindLocalNotification(id);
    if (ln != null) {
      // Skipped while still pending unless reschedule is true. With notifications off the due time
      // is still stored, so turning them on later reschedules it.
      if (!HasPendingNotification(id) || reschedule) {
        string title = Localization.Get(ln.TitleKey);
        string message = Localization.Get(ln.MessageKey);
        if (Enabled) {
          SchedulePersistantNotification(ln.RequestId, title, message, seconds, callback);
        }
        
        SetNotificationTime(id, seconds);
      }
    }
  }

  private void SchedulePersistantNotification(int requestId, string title, string message, int seconds, System.Action callback) {
    UM_Notification notification = new UM_Notification();
    notification.SetTitle(title);
    notification.SetBody(message);

    // Fires after the given number of seconds from now.
    UM_TimeIntervalNotificationTrigger trigger = new UM_TimeIntervalNotificationTrigger(seconds);
    UM_NotificationRequest request = new UM_NotificationRequest(requestId, notification, trigger);
    _client.AddNotificationRequest(request, result => {
      if (result.IsSucceeded) {
        callback?.Invoke();
      }
      else {
        Debug.Log(result.Error.FullMessage);
      }
    });
  }

  private LocalNotification FindLocalNotification(string id) {
    foreach (var ln in LocalNotifications) {
      if (ln.id == id) {
        return ln;
      }
    }

    return null;
  }
}
