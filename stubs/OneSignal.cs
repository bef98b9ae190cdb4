// Stand-in for the OneSignal push service (not its code), for this one device: EndInit subscribes
// the device under an id made from its device id; a post that names that id reaches the received
// handler, then onSuccess; a post that names no subscribed id gets onFailure. Nothing leaves the machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum OSNotificationPermission { NotDetermined, Denied, Authorized }

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSPermissionState
{
    public bool hasPrompted;
    public OSNotificationPermission status;
}

public class OSSubscriptionState
{
    public bool subscribed;
    public bool userSubscriptionSetting;
    public string userId;
    public string pushToken;
}

public class OSPermissionSubscriptionState
{
    public OSPermissionState permissionStatus = new OSPermissionState();
    public OSSubscriptionState subscriptionStatus = new OSSubscriptionState();
}

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    /// <summary>
    /// Never read in this stub; in OneSignal it chooses how a notification that arrives while the
    /// app is open is shown.
    /// </summary>
    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    static NotificationReceived received;
    static string playerId;

    /// <summary>The notifications that reached this device, as they were posted.</summary>
    public static readonly List<Dictionary<string, object>> delivered = new List<Dictionary<string, object>>();

    public sealed class Builder
    {
        NotificationReceived handler;
        public Builder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            handler = inNotificationReceivedDelegate;
            return this;
        }
        public void EndInit()
        {
            received = handler;
            playerId = new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).ToString();
        }
    }

    /// <summary>
    /// The app id is ignored here; the real SDK uses it to register the device with that app.
    /// </summary>
    public static Builder StartInit(string appID) => new Builder();

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        var state = new OSPermissionSubscriptionState();
        state.permissionStatus.hasPrompted = playerId != null;
        // Permission counts as granted as soon as EndInit has run, without asking, where the real
        // SDK reports what the user allowed.
        state.permissionStatus.status = playerId != null ? OSNotificationPermission.Authorized : OSNotificationPermission.NotDetermined;
        state.subscriptionStatus.subscribed = state.subscriptionStatus.userSubscriptionSetting = playerId != null;
        state.subscriptionStatus.userId = playerId;
        state.subscriptionStatus.pushToken = playerId?.Replace("-", "");
        return state;
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess, OnPostNotificationFailure inOnPostNotificationFailure)
    {
        var ids = ((IEnumerable)data["include_player_ids"]).Cast<object>().Select(id => id.ToString());
        if (playerId == null || !ids.Contains(playerId))
        {
            inOnPostNotificationFailure?.Invoke(new Dictionary<string, object> { { "errors", new[] { "All included players are not subscribed" } } });
            return;
        }
        delivered.Add(data);
        var notification = new OSNotification();
        notification.payload.body = ((IDictionary)data["contents"])["en"]?.ToString();
        notification.payload.additionalData = data.TryGetValue("data", out object extra) ? (Dictionary<string, object>)extra : null;
        Debug.Log("[push] received: " + notification.payload.body);
        received?.Invoke(notification);
        inOnPostNotificationSuccess?.Invoke(new Dictionary<string, object> { { "id", Guid.NewGuid().ToString() }, { "recipients", 1 } });
    }
}
