/*
 * Holds the shared server settings and a static event hub used by the database workers. _server
 * supplies the database name, the endpoint addresses and _name, which every worker uses to quote
 * table and column names. Through _events, any code can subscribe to the completion of selects,
 * inserts, updates and deletes, which the workers raise after a successful response. It can also
 * subscribe to confirm and cancel notifications, whose subscribers can be dropped all at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

namespace seltenex.server
{     
    struct _server
    {
        public static string _db_name = "MagicOrbs";
        public static string server_php = @"http://api.example/db/db.php";

        public static string _upload_image_php_path = @"http://api.example/db/upload_image.php";

        public static string _check_internet_url = @"http://google.com";

        public static string _encryption_password = "password";

        /// <summary>A table or column name, quoted for SQL.</summary>
        public static string _name(string name)
        {
            // Wraps the name in backticks and doubles any backtick inside it, so a`b becomes
            // `a``b` and cannot close the quoted name early.
            return "`" + name.Replace("`", "``") + "`";
        }
    }

    class _events : MonoBehaviour
    {
        public delegate void _delegate();
        public static event _delegate _select_complete;
        public static event _delegate _insert_complete;
        public static event _delegate _update_complete;
        public static event _delegate _delete_complete;

        public static void select_complete()
        {
            // Each raiser checks for null first, because an event with no subscribers is null and
            // invoking it would throw.
            if (_select_complete != null)
            {
                _select_complete();
            }
        }
        public static void insert_complete()
        {
            if (_insert_complete != null)
            {
                _insert_complete();
            }
        }
        public static void update_complete()
        {
            if (_update_complete != null)
            {
                _update_complete();
            }
        }
        public static void delete_complete()
        {
            if (_delete_complete != null)
            {
                _delete_complete();
            }
        }

        //Notifications//////////////////////////////////////////////////////////////////////
        public static event _delegate _notification_confirm;
        public static event _delegate _notification_cancel;

        public static void notification_confirm(){
            if (_notification_confirm != null)
            {
                _notification_confirm();
            }
        }
        public static void notification_cancel(){
            if (_notification_cancel != null)
            {
                _notification_cancel();
            }
        }

        public static void clearNotification_subscribers()
        {
            if(_notification_confirm != null)
            {
                // GetInvocationList returns a separate array, so removing handlers while looping
                // over it works, and the event is null again afterwards.
                var _del_list = _notification_confirm.GetInvocationList();
                for (int i = 0; i < _del_list.Length; i++)
                {
                    _notification_confirm -= _del_list[i] as _delegate;
                }                
            }

            if (_notification_cancel != null)
            {
                var _del_list = _notification_cancel.GetInvocationList();
                for (int i = 0; i < _del_list.Length; i++)
                {
                    _notification_cancel -= _del_list[i] as _delegate;
                }
            }
        }
    }
}
