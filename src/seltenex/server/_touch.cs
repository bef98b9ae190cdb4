/*
 * Places prefab copies where the mouse points, by drag. _instance_on_click polls the mouse, so it
 * must be called every frame. While the left button is held, it raycasts from the camera, works
 * out a position with optional per-axis grid snapping plus _pivot, and moves a single preview copy
 * there. On release the preview is destroyed and the prefab is instantiated at the last position.
 */
using UnityEngine;

namespace seltenex.server
{
    class _touch : MonoBehaviour
    {
                            /// <summary>
                            /// True from the first hit of a hold until release, so only one preview
                            /// exists per hold.
                            /// </summary>
                            bool preview_instanced;
                    
        public GameObject _last_instance;

        public GameObject _preview_instance;
        Vector3 inst_pos;
        Vector3 hp, _h_normal;
		/// <summary>
		/// Kept across frames, so a snapped axis holds its last grid value until the ray reaches
		/// the next one.
		/// </summary>
		float _x, _y, _z;
        Quaternion orient = new Quaternion();

        public void _instance_on_click(Camera _cam, GameObject _prefab)
        {
            instance_click(_cam, _prefab, null, Vector3.zero, Vector3.forward);
        }

        public void _instance_on_click(Camera _cam, GameObject _prefab, GameObject _preview)
        {
            instance_click(_cam, _prefab, _preview, Vector3.zero, Vector3.forward);
        }

        public void _instance_on_click(Camera _cam, GameObject _prefab, GameObject _preview, Vector3 _pivot)
        {
            instance_click(_cam, _prefab, _preview, _pivot, Vector3.forward);
        }

        public void _instance_on_click(Camera _cam, GameObject _prefab, GameObject _preview, Vector3 _pivot, Vector3 _orient, bool _snap_x, bool _snap_y, bool _snap_z)
        {
            instance_click(_cam, _prefab, _preview,_pivot,_orient, _snap_x,_snap_y,_snap_z,1);
        }
        public void _instance_on_click(Camera _cam, GameObject _prefab, GameObject _preview, Vector3 _pivot, Vector3 _orient, bool _snap_x, bool _snap_y, bool _snap_z, float _unit_snap)
        {
            instance_click(_cam, _prefab, _preview,_pivot,_orient, _snap_x,_snap_y,_snap_z,_unit_snap);
        }
        void instance_click(Camera _cam, GameObject _prefab, GameObject _preview, Vector3 _pivot, Vector3 _orient,bool _snap_x = false ,bool _snap_y = false,bool _snap_z = false,float _unit_snap=1 )
        {

            if (Input.GetMouseButton(0))
            {
                // The rotation given to both the preview and the placed copy; Vector3.forward
                // gives no rotation.
                orient = Quaternion.LookRotation(_orient, Vector3.up);
                RaycastHit _h;
                Ray ray = _cam.ScreenPointToRay(Input.mousePosition);

                // On a miss nothing is updated, so the preview and inst_pos stay where they were.
                if(Physics.Raycast(ray, out _h))
                {
                    hp = _h.point;
                    inst_pos = hp;
                    _h_normal = _h.normal;

                    float val_x = 0, val_y = 0, val_z = 0;
                    if (_snap_x)
                    {
                        // Truncates toward zero, then takes the remainder, so the axis moves only
                        // when the whole-number coordinate is a multiple of _unit_snap. Example
                        // with 2: x 4.7 gives 4, remainder 0, so _x becomes 4; x 5.3 gives 5,
                        // remainder 1, so _x stays 4.
                        val_x = (int)hp.x % _unit_snap;
                        if(val_x == 0)
                        {
                            _x = (int)hp.x;
                        }
                    }else
                    {
                        _x = hp.x;
                    }
                    if (_snap_y)
                    {
                        val_y = (int)hp.y % _unit_snap;
                        if (val_y == 0)
                        {
                            _y = (int)hp.y;
                        }
                    }else
                    {
                        _y = hp.y;
                    }
                    if (_snap_z)
                    {
                        val_z = (int)hp.z % _unit_snap;
                        if (val_z == 0)
                        {
                            _z = (int)hp.z;
                        }
                    }else
                    {
                        _z = hp.z;
                    }
                    inst_pos = new Vector3(_x,_y,_z)+ _pivot;

                    if(_preview != null)
                    {
                        if(preview_instanced == false)
                        {
                            preview_instanced = true;
                            _preview_instance = Instantiate(_preview,inst_pos,orient);
                        }
                        // A preview destroyed elsewhere tests false here and is not recreated
                        // until the next hold.
                        if(preview_instanced == true && _preview_instance)
                        {
                            _preview_instance.transform.position = inst_pos;
                            
                        }
                    }
                }

                // hp keeps the last hit point, so on a miss the line points at the previous hit.
                Debug.DrawLine(_cam.transform.position, hp, Color.green);

            }
            if (Input.GetMouseButtonUp(0))
            {
                if(preview_instanced == true)
                {
                    preview_instanced = false;
                    Destroy(_preview_instance);
                }

                // Every release spawns a copy at inst_pos as last set; if no ray hit during the
                // hold, that is the earlier position.
                _last_instance = Instantiate(_prefab, inst_pos, orient);
            }
        }
    }
}
