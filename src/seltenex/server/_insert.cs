/*
 * Inserts one row through the server's PHP endpoint. insert creates a throwaway host object and
 * builds an INSERT with one ? per column; the coroutine then posts the column values as bound
 * parameters. Success stores the response, raises the shared insert event and passes the response
 * text to the complete callback. Failure passes the error text to the fail callback. The host
 * object is destroyed after either outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace seltenex.server
{
    class _insert : MonoBehaviour
    {
        public delegate void Delegate(string json);

        public Delegate _complete_delegat;
        public Delegate _fail_delegat;
        
        public bool loading = false;
               
        public string table;
        /// <summary>
        /// Rows of column-name and value pairs: [i,0] is the column, and [i,1] is the value bound
        /// to its placeholder.
        /// </summary>
        public string[,] items;
        public string _out_json;

        string sql = string.Empty;
        string insert_items;
        string value_items;
        string path;

        public static void insert(string table,string[,] items,Delegate onComplete,Delegate onFail)
        {
            GameObject _this = new GameObject("lib insert object");
            _insert _script = _this.AddComponent<_insert>();
            _script.table = table;
            _script.items = items;

            _script._complete_delegat = onComplete;
            _script._fail_delegat = onFail;
            _script.insert();
        }

        public void insert()
        {
            path = _server.server_php;

            insert_items = string.Empty;
            value_items = string.Empty;

            // A two-column array holds 2 entries per row, so Length / 2 is the row count.
            for (int i = 0; i < items.Length / 2; i++)
            {
                if (i == 0)
                {
                    insert_items += _server._name(items[i, 0]);
                    value_items += "?";
                }
                else
                {
                    insert_items += "," + _server._name(items[i, 0]);
                    value_items += ",?";
                }

            }

            // Items {{"score","10"},{"level","3"}} on table t build INSERT INTO
            // `t`(`score`,`level`) VALUES (?,?), and the loop in php sends 10 and then 3.
            sql = "INSERT INTO " + _server._name(table) + "(" + insert_items + ") "
            + "VALUES "
            + "(" + value_items + ")";


            StartCoroutine(php());
        }

        public IEnumerator php()
        {
            loading = true;

            WWWForm form = new WWWForm();
            form.AddField("PROC", "INSERT");
            form.AddField("DB", _server._db_name);
            form.AddField("SQL", sql);
            for (int i = 0; i < items.Length / 2; i++)
            {
                form.AddField("PARAMS[]", items[i, 1]);
            }

            print(path);
            print(sql);

            WWW PHP = new WWW(path, form);
            yield return PHP;

            if (!string.IsNullOrEmpty(PHP.error))
            {
                print("Error : " + PHP.error);
                if (_fail_delegat != null)
                {
                    _fail_delegat(PHP.error);
                }

            }
            else
            {
                print(PHP.text);
                _out_json = PHP.text;

                // The shared event fires before the per-call callback.
                seltenex.server._events.insert_complete();

                if (_complete_delegat != null)
                {
                    _complete_delegat(_out_json);
                }
            }

            PHP.Dispose();
            loading = false;
            Destroy(gameObject);
        }
        
        
    }
}
