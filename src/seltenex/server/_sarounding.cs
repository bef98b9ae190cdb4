/*
 * Senses what lies around a player each frame with twelve short raycasts from its position: six
 * along the fixed world axes and six along the player's own axes. Each ray reaches _in_radius
 * times its own factor. Each direction's public fields hold the nearest hit object and its
 * distance, plus the surface normal for world rays, or null and zeros on a miss. With _draw set,
 * every ray is also drawn.
 */
using UnityEngine;


namespace seltenex.server
{
    class _sarounding : MonoBehaviour
    {
        public GameObject _player;
        /// <summary>
        /// Shared base range. Example: 1.1 with a factor of 1 reaches 1.1 units, and with a factor
        /// of 2 it reaches 2.2.
        /// </summary>
        public float _in_radius = 1.1f;
        /// <summary>
        /// World factors scale rays along fixed axes, so their reach ignores how the player is
        /// turned.
        /// </summary>
        public float _in_radius_world_f = 1f;//foward
        public float _in_radius_world_b = 1f;//back
        public float _in_radius_world_l = 1f;//left
        public float _in_radius_world_r = 1f;//right
        public float _in_radius_world_u = 1f;//up
        public float _in_radius_world_d = 1f;//down

        /// <summary>
        /// Local factors scale rays along the player's own axes, so these rays turn with it.
        /// </summary>
        public float _in_radius_local_f = 1f;//foward
        public float _in_radius_local_b = 1f;//back
        public float _in_radius_local_l = 1f;//left
        public float _in_radius_local_r = 1f;//right
        public float _in_radius_local_u = 1f;//up
        public float _in_radius_local_d = 1f;//down


        /// <summary>
        /// -1 sets every bit, so by default every layer is hit.
        /// </summary>
        public LayerMask _in_mask = -1;
        public float _in_ray_draw_length = 3;
        public bool _draw;

        /// <summary>
        /// Nearest hit in each world direction; the object, distance and normal are rewritten
        /// together every frame.
        /// </summary>
        public GameObject _world_front;
        /// <summary>
        /// Distance from the player's position to the hit point, between 0 and the ray's reach. It
        /// is also 0 on a miss, so test the object for null to tell a miss apart.
        /// </summary>
        public float _world_front_dist;
        public Vector3 _world_front_normal;

        public GameObject _world_back;
        public float _world_back_dist;
        public Vector3 _world_back_normal;

        public GameObject _world_up;
        public float _world_up_dist;
        public Vector3 _world_up_normal;

        public GameObject _world_down;
        public float _world_down_dist;
        public Vector3 _world_down_normal;

        public GameObject _world_left;
        public float _world_left_dist;
        public Vector3 _world_left_normal;

        public GameObject _world_right;
        public float _world_right_dist;
        public Vector3 _world_right_normal;

        /// <summary>
        /// Local directions keep only the object and distance, with no normal.
        /// </summary>
        public GameObject _local_front;
        public float _local_front_dist;

        public GameObject _local_back;
        public float _local_back_dist;

        public GameObject _local_up;
        public float _local_up_dist;

        public GameObject _local_down;
        public float _local_down_dist;

        public GameObject _local_left;
        public float _local_left_dist;

        public GameObject _local_right;
        public float _local_right_dist;



        public void Update()
        {

            // With no player assigned, this object is adopted and casting starts on the next
            // frame.
            if (_player == null)
            {
                _player = this.gameObject;
            }
            else
            {
                //if got player
                RaycastHit wf_hitInfo;
                // Vector3.forward is world +z, whatever the player's rotation.
                Vector3 world_front_ray = Vector3.forward * _in_radius * _in_radius_world_f;
                // A ray starting inside a collider does not report that collider, so the player's
                // own collider is skipped when its position lies inside it. Example: player at the
                // origin, a wall at z 0.8 and reach 1.1 give a hit at distance 0.8; a wall at z
                // 1.5 gives a miss.
                if (Physics.Raycast(_player.transform.position, world_front_ray, out wf_hitInfo, _in_radius * _in_radius_world_f, _in_mask.value))
                {
                    // RaycastHit.transform is the attached Rigidbody's transform when there is
                    // one, so a collider on a child reports its body's object.
                    _world_front = wf_hitInfo.transform.gameObject;
                    _world_front_dist = Vector3.Distance(_player.transform.position, wf_hitInfo.point);
                    _world_front_normal = wf_hitInfo.normal;
                }
                else
                {
                    // Clearing on a miss keeps a hit from an earlier frame from lingering.
                    _world_front = null;
                    _world_front_dist = 0;
                    _world_front_normal = Vector3.zero;
                }
                // Debug.DrawRay shows in the Scene view, and in the Game view only with gizmos on,
                // for one frame.
                if (_draw)
                {
                    // The drawn vector is the cast itself: the direction scaled by the range.
                    Debug.DrawRay(_player.transform.position, world_front_ray, Color.white);
                }


                RaycastHit wb_hitInfo;
                // World back is -z. With equal factors, front and back together span twice the
                // reach through the player, 2.2 units at the defaults.
                Vector3 world_back_ray = Vector3.back * _in_radius * _in_radius_world_b;
                if (Physics.Raycast(_player.transform.position, world_back_ray, out wb_hitInfo, _in_radius * _in_radius_world_b, _in_mask.value))
                {
                    _world_back = wb_hitInfo.transform.gameObject;
                    _world_back_dist = Vector3.Distance(_player.transform.position, wb_hitInfo.point);
                    _world_back_normal = wb_hitInfo.normal;
                }
                else
                {
                    _world_back = null;
                    _world_back_dist = 0;
                    _world_back_normal = Vector3.zero;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, world_back_ray, Color.white);
                }


                RaycastHit wu_hitInfo;
                // World up is +y even when the player is tilted.
                Vector3 world_up_ray = Vector3.up * _in_radius * _in_radius_world_u;
                if (Physics.Raycast(_player.transform.position, world_up_ray, out wu_hitInfo, _in_radius * _in_radius_world_u, _in_mask.value))
                {
                    _world_up = wu_hitInfo.transform.gameObject;
                    _world_up_dist = Vector3.Distance(_player.transform.position, wu_hitInfo.point);
                    _world_up_normal = wu_hitInfo.normal;
                }
                else
                {
                    _world_up = null;
                    _world_up_dist = 0;
                    _world_up_normal = Vector3.zero;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, world_up_ray, Color.white);
                }


                RaycastHit wd_hitInfo;
                // World down is -y. At the defaults, a floor more than 1.1 units below the
                // player's position reads as a miss, with _world_down null.
                Vector3 world_down_ray = Vector3.down * _in_radius * _in_radius_world_d;
                if (Physics.Raycast(_player.transform.position, world_down_ray, out wd_hitInfo, _in_radius * _in_radius_world_d, _in_mask.value))
                {
                    _world_down = wd_hitInfo.transform.gameObject;
                    _world_down_dist = Vector3.Distance(_player.transform.position, wd_hitInfo.point);
                    _world_down_normal = wd_hitInfo.normal;
                }
                else
                {
                    _world_down = null;
                    _world_down_dist = 0;
                    _world_down_normal = Vector3.zero;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, world_down_ray, Color.white);
                }


                RaycastHit wl_hitInfo;
                // World left and right below are -x and +x.
                Vector3 world_left_ray = Vector3.left * _in_radius * _in_radius_world_l;
                if (Physics.Raycast(_player.transform.position, world_left_ray, out wl_hitInfo, _in_radius * _in_radius_world_l, _in_mask.value))
                {
                    _world_left = wl_hitInfo.transform.gameObject;
                    _world_left_dist = Vector3.Distance(_player.transform.position, wl_hitInfo.point);
                    _world_left_normal = wl_hitInfo.normal;
                }
                else
                {
                    _world_left = null;
                    _world_left_dist = 0;
                    _world_left_normal = Vector3.zero;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, world_left_ray, Color.white);
                }


                RaycastHit wr_hitInfo;
                Vector3 world_right_ray = Vector3.right * _in_radius * _in_radius_world_r;
                if (Physics.Raycast(_player.transform.position, world_right_ray, out wr_hitInfo, _in_radius * _in_radius_world_r, _in_mask.value))
                {
                    _world_right = wr_hitInfo.transform.gameObject;
                    _world_right_dist = Vector3.Distance(_player.transform.position, wr_hitInfo.point);
                    _world_right_normal = wr_hitInfo.normal;
                }
                else
                {
                    _world_right = null;
                    _world_right_dist = 0;
                    _world_right_normal = Vector3.zero;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, world_right_ray, Color.white);
                }
                ///////////////////////////////////
                RaycastHit lf_hitInfo;
                // TransformDirection applies only the player's rotation, not its scale, so the
                // reach stays _in_radius times the factor on a scaled player.
                Vector3 local_front_ray = _player.transform.TransformDirection(Vector3.forward * _in_radius * _in_radius_local_f);
                if (Physics.Raycast(_player.transform.position, local_front_ray, out lf_hitInfo, _in_radius * _in_radius_local_f, _in_mask.value))
                {
                    _local_front = lf_hitInfo.transform.gameObject;
                    _local_front_dist = Vector3.Distance(_player.transform.position, lf_hitInfo.point);
                }
                else
                {
                    _local_front = null;
                    _local_front_dist = 0;
                }
                if (_draw)
                {
                    // Local rays use colors (front blue, up green, left red, the other three
                    // yellow), while world rays are white.
                    Debug.DrawRay(_player.transform.position, local_front_ray, Color.blue);
                }

                RaycastHit lb_hitInfo;
                // Local back points opposite the player's facing; with the player unrotated it
                // matches the world back ray.
                Vector3 local_back_ray = _player.transform.TransformDirection(Vector3.back * _in_radius * _in_radius_local_b);
                if (Physics.Raycast(_player.transform.position, local_back_ray, out lb_hitInfo, _in_radius * _in_radius_local_b, _in_mask.value))
                {
                    _local_back = lb_hitInfo.transform.gameObject;
                    _local_back_dist = Vector3.Distance(_player.transform.position, lb_hitInfo.point);
                }
                else
                {
                    _local_back = null;
                    _local_back_dist = 0;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, local_back_ray, Color.yellow);
                }

                RaycastHit lu_hitInfo;
                // Local up follows the player's tilt; with the player rolled 90 degrees about z,
                // it points along world -x.
                Vector3 local_up_ray = _player.transform.TransformDirection(Vector3.up * _in_radius * _in_radius_local_u);
                if (Physics.Raycast(_player.transform.position, local_up_ray, out lu_hitInfo, _in_radius * _in_radius_local_u, _in_mask.value))
                {
                    _local_up = lu_hitInfo.transform.gameObject;
                    _local_up_dist = Vector3.Distance(_player.transform.position, lu_hitInfo.point);
                }
                else
                {
                    _local_up = null;
                    _local_up_dist = 0;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, local_up_ray, Color.green);
                }

                RaycastHit ld_hitInfo;
                // Local down is the opposite of local up, so with equal factors the two rays form
                // one line through the player.
                Vector3 local_down_ray = _player.transform.TransformDirection(Vector3.down * _in_radius * _in_radius_local_d);
                if (Physics.Raycast(_player.transform.position, local_down_ray, out ld_hitInfo, _in_radius * _in_radius_local_d, _in_mask.value))
                {
                    _local_down = ld_hitInfo.transform.gameObject;
                    _local_down_dist = Vector3.Distance(_player.transform.position, ld_hitInfo.point);
                }
                else
                {
                    _local_down = null;
                    _local_down_dist = 0;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, local_down_ray, Color.yellow);
                }

                RaycastHit ll_hitInfo;
                // Local left turns with yaw: after a 90 degree turn about y, it points along world
                // +z.
                Vector3 local_left_ray = _player.transform.TransformDirection(Vector3.left * _in_radius * _in_radius_local_l);
                if (Physics.Raycast(_player.transform.position, local_left_ray, out ll_hitInfo, _in_radius * _in_radius_local_l, _in_mask.value))
                {
                    _local_left = ll_hitInfo.transform.gameObject;
                    _local_left_dist = Vector3.Distance(_player.transform.position, ll_hitInfo.point);
                }
                else
                {
                    _local_left = null;
                    _local_left_dist = 0;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, local_left_ray, Color.red);
                }

                RaycastHit lr_hitInfo;
                // After that same 90 degree turn, local right points along world -z.
                Vector3 local_right_ray = _player.transform.TransformDirection(Vector3.right * _in_radius * _in_radius_local_r);
                if (Physics.Raycast(_player.transform.position, local_right_ray, out lr_hitInfo, _in_radius * _in_radius_local_r, _in_mask.value))
                {
                    _local_right = lr_hitInfo.transform.gameObject;
                    _local_right_dist = Vector3.Distance(_player.transform.position, lr_hitInfo.point);
                }
                else
                {
                    _local_right = null;
                    _local_right_dist = 0;
                }
                if (_draw)
                {
                    Debug.DrawRay(_player.transform.position, local_right_ray, Color.yellow);
                }
                /////////////////////////////////
            }
        }

    }
}
