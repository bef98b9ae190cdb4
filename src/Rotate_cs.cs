/*
 * Turns its object by axis as Euler degrees per second, scaled by each frame's time.
 */
using UnityEngine;

public class Rotate_cs : MonoBehaviour
{

    public Vector3 axis;


    void Start()
    {

    }


    void Update()
    {
        transform.Rotate(axis * Time.deltaTime);
    }
}
