/*
 * Updates rows through the server's PHP endpoint. update creates a throwaway host object and
 * builds an UPDATE whose SET list has one ? per column. The coroutine binds the new values first
 * and the condition values after them, matching the placeholder order in the text. Success stores
 * the response wrapped under an Items key and raises the shared update event before the complete
 * callback. Failure calls the fail callback, and the host object is destroyed either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace seltenex.server
{
    class _update : MonoBehaviour
    {
        public delegate void Delegate();

        public Delegate _complete_delegat;
        public Delegate _fail_delegat;

        public bool loading = false;
        string table;
        string[,] items;
        string condition;
        string[] condition_values;
        public string _out_json;

        string sql = string.Empty;
        string path;

        public static void update(string table, string[,] items, string condition,Delegate onComplete,Delegate onFail, params string[] condition_values)
        {
            GameObject _this = new GameObject("lib update object");
            _update _script = _this.AddComponent<_update>();

            _script.table = table;
            _script.items = items;
            _script.condition = condition;
            _script.condition_values = condition_values;

            _script._complete_delegat = onComplete;
            _script._fail_delegat = onFail;
            _script.update();
        }
        public void update()
        {

            path = _server.server_php;

            string update_vars = string.Empty;

            // items has two entries per row, so Length / 2 counts the column-value pairs.
            for (int i = 0; i < items.Length / 2; i++)
            {
                if (i == 0)
                {
                    update_vars += _server._name(items[i, 0]) + "=?";
                }
                else
                {
                    update_vars += "," + _server._name(items[i, 0]) + "=?";
                }
            }

            // Items {{"score","10"}} on table t with condition "WHERE id=?" and value 4 give
            // UPDATE `t` SET `score`=? WHERE id=?, bound as 10 and then 4.
            sql = "UPDATE " + _server._name(table) + " SET "
            + update_vars
            + " " + condition;

            StartCoroutine(php());
        }

        public IEnumerator php()
        {
            loading = true;

            WWWForm form = new WWWForm();
            form.AddField("PROC", "UPDATE");
            form.AddField("DB", _server._db_name);
            form.AddField("SQL", sql);
            for (int i = 0; i < items.Length / 2; i++)
            {
                form.AddField("PARAMS[]", items[i, 1]);
            }
            // When no condition values are passed, params yields an empty array, so this loop adds
            // nothing.
            foreach (string value in condition_values)
            {
                form.AddField("PARAMS[]", value);
            }

            print(sql);

            WWW PHP = new WWW(path, form);
            yield return PHP;

            if (!string.IsNullOrEmpty(PHP.error))
            {
                print("Error : " + PHP.error);
                if (_fail_delegat != null)
                {
                    _fail_delegat();
                }

            }
            else
            {
                _out_json = "{\"Items\": " + PHP.text + "}";
                seltenex.server._events.update_complete();
                if (_complete_delegat != null)
                {
                    _complete_delegat();
                }
            }

            PHP.Dispose();
            loading = false;
            Destroy(gameObject);
        }
     

    }
}
