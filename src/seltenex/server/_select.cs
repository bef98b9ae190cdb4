/*
 * Runs a SELECT through the server's PHP endpoint and hands back the rows as JSON. select creates
 * a throwaway host object and builds the query from quoted column and table names, the caller's
 * condition and an optional ORDER BY; the coroutine posts it with the bound values. On success the
 * response is wrapped under an Items key, the shared select event fires and the complete callback
 * receives the text. On failure the fail callback receives the error. The host object is destroyed
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace seltenex.server
{
    class _select : MonoBehaviour
    {
        public delegate void Delegate(string json);

        public Delegate _complete_delegat;
        public Delegate _fail_delegat;

        public bool loading = false;
        public string table;
        public string[] items_ar;
        /// <summary>
        /// Appended straight after the table name with no space added, so it must bring its own
        /// leading space, as in " WHERE level=?".
        /// </summary>
        public string condition;
        public string sort_by;
        public string order_by;
        public string[] condition_values = new string[0];

        public string out_json;

        string select_items;

        string sql = string.Empty;

        string path;

        public static void select(string table,string[] items_ar, string condition, string sort_by, string order_by, Delegate onComplete,Delegate onFail, params string[] condition_values)
        {
            GameObject _this = new GameObject("lib select object");
            _select _script = _this.AddComponent<_select>();

            _script.table = table;
            _script.items_ar = items_ar;
            _script.condition = condition;
            _script.sort_by = sort_by;
            _script.order_by = order_by;
            _script.condition_values = condition_values;

            _script._complete_delegat = onComplete;
            _script._fail_delegat = onFail;         

            _script.select();
        }
        public void select()
        {
            path = _server.server_php;

            sql = string.Empty;
            select_items = string.Empty;
            int _i = 0;
            foreach (string item in items_ar)
            {
                string _comma = string.Empty;
                if (_i == 0)
                {
                    _comma = string.Empty;
                }
                else
                {
                    _comma = ",";
                }
                select_items += _comma + _server._name(item);
                _i++;

            }
            
            // Pass string.Empty to skip ordering. The clause is appended to condition itself, so
            // it lands after any WHERE.
            if (sort_by != string.Empty)
            {
                condition += " ORDER BY "+_server._name(sort_by)+" "+order_by;
            }

            // Columns {"id","score"}, table scores, condition " WHERE level=?", sort_by score and
            // order_by DESC give SELECT `id`,`score` FROM `scores` WHERE level=? ORDER BY `score`
            // DESC.
            sql = "SELECT "+ select_items + " FROM " + _server._name(table) + condition;

            StartCoroutine(_select_php());
        }

        public IEnumerator _select_php()
        {
            loading = true;

            print(sql);

            WWWForm form = new WWWForm();
            form.AddField("PROC", "SELECT ORIGINAL");
            form.AddField("DB", _server._db_name);
            form.AddField("SQL",sql);            
            foreach (string value in condition_values)
            {
                form.AddField("PARAMS[]", value);
            }

            WWW PHP = new WWW(path, form);
            yield return PHP;

            if (!string.IsNullOrEmpty(PHP.error))
            {
                print("Error : " + PHP.error);
                if(_fail_delegat != null)
                {
                    _fail_delegat(PHP.error);
                }
            }
            else
            {
                print("Result : " + PHP.text);
                // Wrapping under Items gives the shape that _data._json_array_item and _json_array
                // read by default.
                out_json = "{\"Items\": "+PHP.text+"}";
                seltenex.server._events.select_complete();
                if (_complete_delegat != null)
                {
                    _complete_delegat(out_json);
                }
            }

            PHP.Dispose();
            loading = false;
            Destroy(gameObject);
        }

        
    }
}
