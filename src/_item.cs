/*
 * Settings for an orbiting object: its type, the pivot it circles, the radius and the angular
 * speed in radians per second.
 */
using UnityEngine;

public class _item : MonoBehaviour {
    public string type;
    public Vector3 pivot = Vector3.zero;
    public float radius = 3.5f;
    public float speed = 1.5f;
}
