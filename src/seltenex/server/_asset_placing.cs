/*
 * Launches physics projectiles and computes direction vectors for aligning objects with surfaces.
 * _rocket_launcher clones a prefab at an origin's pose and gives the clone a one-off forward
 * velocity. _Math raycasts from a point, then tilts a chosen axis by its angle to the hit surface
 * so the result lies along that surface; it also flattens a from-to direction onto the horizontal
 * plane. The raycast methods write their measured angles into shared static fields, so each call
 * overwrites what the previous call left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace seltenex.server
{
    class _rocket_launcher : MonoBehaviour
    {
        public GameObject _in_origin;
        public GameObject _in_rocket;
        public float _in_force = 100;


        public void _launch()
        {
            GameObject _rocket = Instantiate(_in_rocket, _in_origin.transform.position, _in_origin.transform.rotation);
            Rigidbody _rigidbody = _rocket.AddComponent<Rigidbody>();
            _rocket.AddComponent<BoxCollider>();
            // VelocityChange ignores mass and adds _in_force straight to the velocity along the
            // clone's local forward, so the default 100 becomes an instant 100 units per second.
            _rigidbody.AddRelativeForce(Vector3.forward * _in_force, ForceMode.VelocityChange);
        }

    }

    struct _Math
    {
        /// <summary>
        /// -1 sets every bit of the mask, so the raycasts below test colliders on all layers.
        /// </summary>
        private static LayerMask _collision_layer = -1;

        public static float _front_angle;
        public static float _back_angle;
        public static float _left_angle;
        public static float _right_angle;

        public static Vector3 _normal_front_alignment(GameObject _object, Vector3 _ray_dir, Space _space = Space.Self, float _detect_distance = 1f, bool _visulise = true)
        {
            return _normal_alignment(Vector3.forward, _object, _ray_dir, _space, _detect_distance, _visulise);
        }
        public static Vector3 _normal_side_alignment(GameObject _object, Vector3 _ray_dir, Space _space = Space.Self, float _detect_distance = 1f, bool _visulise = true)
        {
            return _normal_alignment(Vector3.left, _object, _ray_dir, _space, _detect_distance, _visulise);
        }
        /// <summary>
        /// _exit_vec picks the tilted forward or the tilted right vector, and the two public
        /// wrappers fix it to forward or left; any other value, or a ray that hits nothing, returns
        /// Vector3.zero.
        /// </summary>
        private static Vector3 _normal_alignment(Vector3 _exit_vec, GameObject _object, Vector3 _ray_dir, Space _space = Space.Self, float _detect_distance = 1f, bool _visulise = true)
        {
            Vector3 exit = Vector3.zero;
            RaycastHit hit;
            Vector3 to_ray = Vector3.zero;
            // In Self space the ray direction is local and is turned into world space by the
            // object's rotation; in World space it is used as given. The reach of the ray comes
            // from the distance argument of Raycast, not from the length of to_ray.
            if (_space == Space.Self)
            {
                to_ray = _object.transform.TransformDirection(_ray_dir) * _detect_distance;
            }
            if (_space == Space.World)
            {
                to_ray = _ray_dir * _detect_distance;
            }

            Vector3 surface_vec_front = Vector3.zero;
            Vector3 surface_vec_right = Vector3.zero;
            if (Physics.Raycast(_object.transform.position, to_ray, out hit, _detect_distance, _collision_layer.value))
            {
                // Flipping the normal makes it point into the surface, so an axis aimed straight
                // at the surface measures 0 degrees against it.
                Vector3 normal_hit = -hit.normal;
                // 90 minus that angle is how far forward must turn to lie along the surface:
                // squarely facing a vertical wall gives 0 degrees, so forward turns 90 degrees
                // about the object's left axis and runs up the wall.
                _front_angle = 90 - Vector3.Angle(_object.transform.TransformDirection(Vector3.forward), normal_hit);
                surface_vec_front = _object.transform.TransformDirection(Vector3.forward);
                surface_vec_front = Quaternion.AngleAxis(_front_angle, _object.transform.TransformDirection(Vector3.left)) * surface_vec_front;
                _right_angle = 90 - Vector3.Angle(_object.transform.TransformDirection(Vector3.right), normal_hit);
                surface_vec_right = _object.transform.TransformDirection(Vector3.right);
                surface_vec_right = Quaternion.AngleAxis(_right_angle, _object.transform.TransformDirection(Vector3.forward)) * surface_vec_right;
            }

            if (_exit_vec == Vector3.forward)
            {
                exit = surface_vec_front;
                if (_visulise == true)
                {
                    //visuals,
                    Debug.DrawRay(_object.transform.position, to_ray, Color.green);
                    Debug.DrawRay(_object.transform.position, surface_vec_front * _detect_distance, Color.blue);
                }
            }
            if (_exit_vec == Vector3.left)
            {
                exit = surface_vec_right;
                if (_visulise == true)
                {
                    //visuals,
                    Debug.DrawRay(_object.transform.position, to_ray, Color.green);
                    Debug.DrawRay(_object.transform.position, surface_vec_right * _detect_distance, Color.red);
                }
            }

            return exit;
        }

        /// <summary>
        /// Works like _normal_alignment but takes any start point and a world-space ray, and tilts
        /// _exit_vec about a horizontal hinge. A miss returns _exit_vec unchanged rather than zero.
        /// A hit also overwrites the shared _front_angle.
        /// </summary>
        public static Vector3 _vector_to_normal_alignment(Vector3 _exit_vec, Vector3 _origin ,Vector3 _ray_dir ,float _detect_distance = 1f, bool _visulise = true)
        {
            Vector3 exit = Vector3.zero;
            RaycastHit hit;
            Vector3 to_ray = Vector3.zero;
            to_ray = _ray_dir * _detect_distance;

            Vector3 surface_vec = Vector3.zero;
            if (Physics.Raycast(_origin, to_ray, out hit, _detect_distance, _collision_layer.value))
            {
                Vector3 normal_hit = -hit.normal;
                _front_angle = 90 - Vector3.Angle(_exit_vec, normal_hit);
                surface_vec = _exit_vec;
                // Rotating _exit_vec by -90 degrees about world up gives the horizontal axis at
                // right angles to it, which serves as the hinge.
                surface_vec = Quaternion.AngleAxis(_front_angle, _rotate_vector(_exit_vec,-90,Vector3.up)) * surface_vec;
            }
            else
            {
                surface_vec = _exit_vec;
            }

            exit = surface_vec;
            if (_visulise == true)
            {
                //visuals,
                Debug.DrawRay(_origin, to_ray, Color.green);
                Debug.DrawRay(_origin, surface_vec * _detect_distance, Color.yellow);
            }

            return exit;
        }
        public static Vector3 _view_alignment_front(Vector3 from, Vector3 to)

        {
            Vector3 difference = to - from;
            // Dropping y keeps only the horizontal heading: from (0,0,0) to (3,5,4) gives (3,0,4),
            // normalized to (0.6,0,0.8). Points that share x and z yield a zero vector.
            Vector3 direction = new Vector3(difference.x, 0f, difference.z).normalized;
            Debug.DrawRay(to, direction*5f, Color.blue);
            return direction;
        }

        public static Vector3 _view_alignment_side(Vector3 from, Vector3 to)

        {
            Vector3 difference = to - from;
            Vector3 direction = new Vector3(difference.x, 0f, difference.z).normalized;
            // A 90-degree turn about world up maps the heading (0.6,0,0.8) to (0.8,0,-0.6), the
            // horizontal direction to its right.
            Vector3 right = (Quaternion.AngleAxis(90, Vector3.up) * direction).normalized;
            Debug.DrawRay(to, right *5f, Color.red);

            return right;
        }

        public static Vector3 _rotate_vector(Vector3 vector, float angle, Vector3 axis)
        {
            return Quaternion.AngleAxis(angle, axis) * vector;
        }


    }
}
