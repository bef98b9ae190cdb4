/*
 * Wraps the OneSignal SDK for one scene object. Start initializes the SDK with app_key and
 * registers the received-notification handler. It then copies the permission and subscription
 * state into the public fields and stores the player id in PlayerPrefs. SendNotification builds a
 * request dictionary for one player id and posts it, and the two result callbacks only print.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OneSignalPush.MiniJSON;
using UnityEngine.UI;

namespace seltenex.onesignal
{
    public class _onesignal_object : MonoBehaviour
    {

        Delegate _event_delegate;
        /// <summary>
        /// Read only in Start, so it must hold the real app id before Start runs; changing it later
        /// does not re-initialize the SDK.
        /// </summary>
        public string app_key = "YOUR_ONESIGNAL_APP_ID";
        /// <summary>
        /// These six fields are a snapshot filled by getSubscriptionState and change only when it
        /// is called again.
        /// </summary>
        public bool _hasPrompted;
        public OSNotificationPermission _status;
        public bool _subscribed;
        public bool _userSubscriptionSetting;
        public string _userId;
        public string _pushToken;

        private void Start()
        {
            OneSignal.StartInit(app_key)
                .HandleNotificationReceived(HandleNotificationReceived)
                .EndInit();


            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            getSubscriptionState();
        }

        // Gets called when the player opens the notification.
        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            var payload = result.notification.payload;

            var message = payload.body;

            Dictionary<string, object> additionalData = payload.additionalData;
            string data = string.Empty;
            // With no extra data, data stays the empty string; otherwise it holds the JSON text of
            // the dictionary.
            if (additionalData == null)
            {
                Debug.Log("[HandleNotificationReceived] Additional Data == null");

            }
            else
            {
                data = Json.Serialize(additionalData);
            }
        }

        static void HandleNotificationReceived(OSNotification notification)
        {
            var payload = notification.payload;

            var message = payload.body;

            Dictionary<string, object> additionalData = payload.additionalData;
            string data = string.Empty;
            if (additionalData == null)
            {
                Debug.Log("[HandleNotificationReceived] Additional Data == null");

            }
            else
            {
                data = Json.Serialize(additionalData);
            }
        }

        public void getSubscriptionState()
        {
            // Gets the current subscription state. Example of possible use: to have the user toggle push settings inside the app.
            var state = OneSignal.GetPermissionSubscriptionState();
            _hasPrompted = state.permissionStatus.hasPrompted;
            _status = state.permissionStatus.status;
            _subscribed = state.subscriptionStatus.subscribed;
            _userSubscriptionSetting = state.subscriptionStatus.userSubscriptionSetting;
            _userId = state.subscriptionStatus.userId;
            _pushToken = state.subscriptionStatus.pushToken;

            // GetString gives the empty default for a missing key, so the id is written only while
            // the stored value is empty; once set, later ids never replace it, and an empty
            // _userId leaves the key empty for the next call to try again.
            if (PlayerPrefs.GetString("onesignal_id") == string.Empty)
            {
                PlayerPrefs.SetString("onesignal_id", _userId);
            }
        }


        /// <summary>
        /// Builds the push request for one target player. Example: delay 60 sets send_after to one
        /// minute past the current UTC time, as "2026-12-14 10:01:00 GMT+0000" whatever the culture.
        /// </summary>
        public void SendNotification(string target_id, string message, string data, int delay = 0)
        {
            print("notification sent to id: " + target_id + " , message: " + message);
            var inc = new List<string>() { target_id };
            var noti = new Dictionary<string, object>();
            // contents maps language codes to text; only the "en" entry is sent.
            noti["contents"] = new Dictionary<string, string>() { { "en", message } };
            noti["include_player_ids"] = inc;
            noti["send_after"] = DateTime.Now.ToUniversalTime().AddSeconds(delay).ToString("yyyy-MM-dd HH:mm:ss 'GMT+0000'", System.Globalization.CultureInfo.InvariantCulture);
            // The string is nested under the key "data", so the request's data object has that one
            // entry.
            noti["data"] = new Dictionary<string, object>() { { "data", data } };
            // PostNotification reports back through sent_complete or sent_fail with the response
            // dictionary; both only log.
            OneSignal.PostNotification(noti, sent_complete, sent_fail);
        }

        private void sent_fail(Dictionary<string, object> response)
        {
            print("notification fail");
        }
        private void sent_complete(Dictionary<string, object> response)
        {
            print("notification sent");
        }
    }
}
