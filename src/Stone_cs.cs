/*
 * Flies straight ahead at speed units per second until life_time runs out. Each frame it raycasts
 * one step ahead: a Ball-tagged hit destroys both ball and stone, an object whose _item type is
 * bounce reflects the stone off its surface, and anything else is passed as the stone moves on.
 */
using UnityEngine;

public class Stone_cs : MonoBehaviour {
    public float speed = 10;
    public float life_time = 3;
    void Update(){
        life_time -= Time.deltaTime;
        if(life_time <= 0){
            Destroy(gameObject);
            return;
        }
        RaycastHit hit;
        float step = speed*Time.deltaTime;
        if(Physics.Raycast(transform.position,transform.forward,out hit,step,-1)){
            if(hit.transform.tag == "Ball"){
                hit.transform.GetComponent<Ball_cs>().BallHit();
                Destroy(gameObject);
                return;
            }
            _item item = hit.transform.GetComponent<_item>();
            if(item != null && item.type == "bounce"){
                transform.position = hit.point;
                transform.rotation = Quaternion.LookRotation(Vector3.Reflect(transform.forward,hit.normal),Vector3.up);
                return;
            }
        }
        transform.Translate(Vector3.forward*step);
    }
}
