/*
 * Converts a GameObject's components to JSON text, applies such JSON back onto a GameObject or a
 * plain object, and pulls arrays out of JSON result strings. Transform, Camera and Rigidbody are
 * copied by hand through small private snapshot classes, while other components go through
 * JsonUtility directly. Every parse stores its tree in the static data field, which
 * ifEngineClasses then reads. A parse must therefore come before that lookup, and each static
 * helper replaces whatever tree the last call left.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;
using System;

namespace seltenex.server
{
    class _data : MonoBehaviour
    {
        /// <summary>
        /// Snapshot of the values that are written and restored: name, tag, layer, world position,
        /// local rotation angles and local scale.
        /// </summary>
        private class j_Transform
        {
            public string name;
            public string tag;
            public int layer;
            public Vector3 position;
            public Vector3 localEulerAngles;
            public Vector3 localScale;
        }

        private class j_Camera
        {
            public Color backgroundColor;
            public int cullingMask;
            public float fieldOfView;
            public float nearClipPlane;
            public float farClipPlane;
            public float depth;
        }

        private class j_RigidBody
        {
            public float mass;
            public float drag;
            public float angularDrag;
            public bool useGravity;
            public bool isKinematic;
        }

        /// <summary>
        /// Shared by instance and static methods alike, and overwritten by each parse.
        /// </summary>
        private static JSONNode data;

        private string json_transform = string.Empty;
        private string json_camera = string.Empty;
        private string json_rigidbody = string.Empty;

        private string _json = string.Empty;

        public void _s_transform(GameObject _object)
        {
            j_Transform _j_transform = new j_Transform();
            _j_transform.name = _object.transform.name;
            _j_transform.tag = _object.tag;
            _j_transform.layer = _object.layer;
            _j_transform.position = _object.transform.position;
            _j_transform.localEulerAngles = _object.transform.localEulerAngles;
            _j_transform.localScale = _object.transform.localScale;
            json_transform = JsonUtility.ToJson(_j_transform);
        }

        public void _s_camera(GameObject _object)
        {
            j_Camera _j_camera = new j_Camera();
            _j_camera.backgroundColor = _object.GetComponent<Camera>().backgroundColor;
            _j_camera.cullingMask = _object.GetComponent<Camera>().cullingMask;
            _j_camera.fieldOfView = _object.GetComponent<Camera>().fieldOfView;
            _j_camera.nearClipPlane = _object.GetComponent<Camera>().nearClipPlane;
            _j_camera.farClipPlane = _object.GetComponent<Camera>().farClipPlane;
            _j_camera.depth = _object.GetComponent<Camera>().depth;
            json_camera = JsonUtility.ToJson(_j_camera);
        }

        public void _s_rigidbody(GameObject _object)
        {
            j_RigidBody _j_rigidbody = new j_RigidBody();
            _j_rigidbody.mass = _object.GetComponent<Rigidbody>().mass;
            _j_rigidbody.drag = _object.GetComponent<Rigidbody>().drag;
            _j_rigidbody.angularDrag = _object.GetComponent<Rigidbody>().angularDrag;
            _j_rigidbody.useGravity = _object.GetComponent<Rigidbody>().useGravity;
            _j_rigidbody.isKinematic = _object.GetComponent<Rigidbody>().isKinematic;
            json_rigidbody = JsonUtility.ToJson(_j_rigidbody);
        }

        public void _serilaze_game_object(GameObject _object)
        {
            // Fetches every attached component, Transform included, for the generic pass below.
            Component[] components = _object.GetComponents(typeof(Component));
            // The object is assembled by string concatenation. Transform always comes first
            // without a leading comma, so every later entry can start with one.
            _json = "{";
            
            _s_transform(_object);
			_json += "\"Transform\":" + json_transform;
            if (_object.GetComponent<Camera>())
            {
                _s_camera(_object);
                _json += ",\"Camera\":" + json_camera;
            }
            if (_object.GetComponent<Rigidbody>())
            {
                _s_rigidbody(_object);
                _json += ",\"Rigidbody\":" + json_rigidbody;
            }

            foreach (var item in components)
            {
                // Type.ToString gives the namespace-qualified name, so these keys differ from the
                // plain "Transform", "Camera" and "Rigidbody" keys written above.
                var target_comp = item.GetType();                
                
                // Components that JsonUtility cannot serialize throw here and are left out, with
                // only a log line to show for it.
                try
                {
                    var field_json = JsonUtility.ToJson(item);
                    _json += ",\"" + target_comp +"\":"+ field_json;
                }
                catch
                {
                    print("skiped: "+target_comp);
                }
            }

            _json += "}";
            // The finished text stays in _json and is written to the log; the method returns
            // nothing.
            Debug.Log(_json);
        }

        public void _deserilaze_game_object(GameObject _object, string path = "")
        {
            string json;
            // An empty path falls back to a fixed file location.
            if (path == string.Empty)
            {
                json = File.ReadAllText("C:/user/class_json.txt");
            }
            else
            {
                json = File.ReadAllText(path);
            }

            print(json);

            // Must be assigned before the loop, because ifEngineClasses reads its per-key
            // sub-objects from this field.
            data= JSON.Parse(json);
            foreach (var item in data)
            {
                print(item.Key);
                
                Component _component = _object.GetComponent(item.Key);
                
                // ifEngineClasses applies the three engine keys. Any other key either overwrites
                // the matching component's fields or, when no such component is attached, adds a
                // component of the type Type.GetType finds for that name.
                if (ifEngineClasses(item.Key, _object) == false)
                {

                    if (_component != null)
                    {
                        string _data = data[item.Key].ToString();
                        JsonUtility.FromJsonOverwrite(_data, _component);
                    } 
                    else
                    {
                        // Type.GetType with a bare name searches only the calling assembly and the
                        // core library, so types elsewhere need an assembly-qualified key.
                        Type _type = Type.GetType(item.Key);
                        _component = _object.AddComponent(_type);
                        string _data = data[item.Key].ToString();
                        JsonUtility.FromJsonOverwrite(_data, _component);
                    }
                }
            }
        }

        public static void _deserilaze_object(object _object,string json = "")
        {            
            data = JSON.Parse(json);
            // Every top-level value is applied to the same object in turn, so fields in later keys
            // overwrite those set by earlier ones.
            foreach (var item in data)
            {
                string _data = data[item.Key].ToString();
                print(_data);
                JsonUtility.FromJsonOverwrite(_data, _object);
            }
        }

        /// <summary>
        /// Expects the {"Items": [...]} shape that _select produces and returns one field per
        /// element: {"Items":[{"id":"4"},{"id":"7"}]} with _item "id" returns ["4","7"].
        /// </summary>
        public static string[] _json_array_item(string json, string _item)
        {
            data = JSON.Parse(json);
            string[] _exit = null;
            print(json);


            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (JSONNode item in data["Items"])
            {
                string s = item[_item].Value;
                list.Add(s);
            }
            _exit = (string[])list.ToArray(typeof(string));

            return _exit;
        }

        /// <summary>
        /// Returns each element under key as its own JSON text rather than a single field, so
        /// callers can parse rows one at a time.
        /// </summary>
        public static string[] _json_array(string json, string key = "Items")
        {
            data = JSON.Parse(json);
            string[] _exit = null;

            System.Collections.ArrayList list = new System.Collections.ArrayList();
            foreach (JSONNode item in data[key])
            {
                string s = item.ToString();
                list.Add(s);
            }
            _exit = (string[])list.ToArray(typeof(string));

            return _exit;
        }

        public static string _read_file(string path = "")
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Returns true only for "Transform", "Camera" and "Rigidbody", after writing the snapshot
        /// stored under that key onto the object; any other name changes nothing and returns false.
        /// </summary>
        private bool ifEngineClasses(string _type, GameObject _object)
        {
            bool _exit = false;
            switch (_type)
            {
                case "Transform":

                    _exit = true;

                    j_Transform _j_transform = new j_Transform();

                    JsonUtility.FromJsonOverwrite(data[_type].ToString(), _j_transform);

                    _object.transform.name = _j_transform.name;
                    _object.tag = _j_transform.tag;
                    _object.layer = _j_transform.layer;
                    // Position is in world space while angles and scale are local, matching how
                    // _s_transform recorded them, so a round trip keeps the same pose.
                    _object.transform.position = _j_transform.position;
                    _object.transform.localEulerAngles = _j_transform.localEulerAngles;
                    _object.transform.localScale = _j_transform.localScale;

                    break;

                case "Camera":
                    _exit = true;

                    // A missing Camera is added first so the property writes below have a target;
                    // the Rigidbody case does the same.
                    if (_object.GetComponent<Camera>() == null)
                    {
                        _object.AddComponent<Camera>();
                    }

                    j_Camera _j_camera = new j_Camera();

                    JsonUtility.FromJsonOverwrite(data[_type].ToString(), _j_camera);

                    _object.GetComponent<Camera>().backgroundColor = _j_camera.backgroundColor;
                    _object.GetComponent<Camera>().cullingMask = _j_camera.cullingMask;
                    _object.GetComponent<Camera>().fieldOfView = _j_camera.fieldOfView;
                    _object.GetComponent<Camera>().nearClipPlane = _j_camera.nearClipPlane;
                    _object.GetComponent<Camera>().farClipPlane = _j_camera.farClipPlane;
                    _object.GetComponent<Camera>().depth = _j_camera.depth;

                    break;

                case "Rigidbody":
                    _exit = true;

                    if (_object.GetComponent<Rigidbody>() == null)
                    {
                        _object.AddComponent<Rigidbody>();
                    }

                    j_RigidBody _j_rigidbody = new j_RigidBody();

                    JsonUtility.FromJsonOverwrite(data[_type].ToString(), _j_rigidbody);

                    _object.GetComponent<Rigidbody>().mass = _j_rigidbody.mass;
                    _object.GetComponent<Rigidbody>().drag = _j_rigidbody.drag;
                    _object.GetComponent<Rigidbody>().angularDrag = _j_rigidbody.angularDrag;
                    _object.GetComponent<Rigidbody>().useGravity = _j_rigidbody.useGravity;
                    _object.GetComponent<Rigidbody>().isKinematic = _j_rigidbody.isKinematic;

                    break;                
                default:
                    
                    break;
            }
            return _exit;
        }
    }
}
