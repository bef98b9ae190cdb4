/*
 * Deletes rows through the server's PHP endpoint. delete creates a throwaway host object, stores
 * the table, condition, bound values and callbacks, builds the DELETE text and starts the request
 * coroutine. An error calls only the fail callback. Success keeps the response in _out_json,
 * raises the shared delete event and then calls the complete callback. The host object is
 * destroyed either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace seltenex.server
{
    class _delete : MonoBehaviour
    {
        public delegate void Delegate();

        public Delegate _complete_delegat;
        public Delegate _fail_delegat;

        public bool loading = false;
        public string table;
        public string condition;
        public string[] condition_values = new string[0];
        public string _out_json;

        string sql = string.Empty;
        string insert_items;
        string value_items;
        string path;

        public static void delete(string table,string condition,Delegate onComplete,Delegate onFail, params string[] condition_values)
        {
            GameObject _this = new GameObject("lib delete object");
            _delete _script = _this.AddComponent<_delete>();

            _script.table = table;
            _script.condition = condition;
            _script.condition_values = condition_values;
            _script._complete_delegat = onComplete;
            _script._fail_delegat = onFail;
            _script.delete();
        }


        public void delete()
        {
            path = _server.server_php;

            // A space is placed before the condition, so "WHERE id=?" on table scores gives DELETE
            // FROM `scores` WHERE id=?, and each ? is filled from condition_values in order.
            sql = "DELETE"
           + " FROM"
                + " " + _server._name(table)
            + " " + condition;

            StartCoroutine(php());
        }

        public IEnumerator php()
        {
            loading = true;

            WWWForm form = new WWWForm();
            form.AddField("PROC", "DELETE");
            form.AddField("DB", _server._db_name);
            form.AddField("SQL", sql);
            foreach (string value in condition_values)
            {
                // Repeating the PARAMS[] name sends the values as an ordered list, matching the ?
                // placeholders from left to right.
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
                print(PHP.text);
                _out_json = PHP.text;
                seltenex.server._events.delete_complete();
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
