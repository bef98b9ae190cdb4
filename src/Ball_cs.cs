/*
 * Moves the object each frame on a circle around its _item's pivot, at that radius and at speed
 * radians per second, facing the pivot. Start first loads the _item from json when json is set,
 * and current_json mirrors the _item every frame.
 */
using UnityEngine;

public class Ball_cs : MonoBehaviour {
    public string json;
    public string current_json;
    float angle;
    void Start(){
        if(!string.IsNullOrEmpty(json)){
            JsonUtility.FromJsonOverwrite(json,GetComponent<_item>());
        }
    }
    void Update(){
        _item item = GetComponent<_item>();
        angle += item.speed*Time.deltaTime;
        transform.position = item.pivot + new Vector3(Mathf.Cos(angle),0,Mathf.Sin(angle))*item.radius;
        transform.LookAt(item.pivot,Vector3.up);
        current_json = JsonUtility.ToJson(item);
    }
    public void BallHit(){
        Destroy(gameObject);
    }
}
