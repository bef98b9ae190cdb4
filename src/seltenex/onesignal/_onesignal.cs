/*
 * Static front for sending pushes: _send_notification passes its arguments to the
 * _onesignal_object held in a static field. init_obj replaces that field with the component on the
 * scene object named "tan onesignal object". When no such object exists, it prints a setup hint
 * and returns false.
 */
using UnityEngine;
using OneSignalPush.MiniJSON;

namespace seltenex.onesignal
{
    class _onesignal : MonoBehaviour
    {


        static GameObject onesignal_obj;
        static _onesignal_object onesignal = new _onesignal_object();
        static bool init_obj()
        {
            onesignal_obj = GameObject.Find("tan onesignal object");
            if (onesignal_obj != null)
            {
                onesignal = onesignal_obj.GetComponent<_onesignal_object>();
                return true;
            }
            else
            {
                print("Make sure you have initialization: \"_onesignal._init();\"");
                return false;
            }
        }
        public static void _send_notification(string target_id, string message, string data, int delay = 0)
        {
            onesignal.SendNotification(target_id, message, data, delay);
        }
    }
}
