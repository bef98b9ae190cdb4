/*
 * Runs a Unity game from one behaviour attached to the camera. It tracks chapter and level, keeps
 * per-level progress in PlayerPrefs, gets level layouts from a remote Levels table or a
 * PlayerPrefs cache, spawns them, and runs play until a finish condition is met. The string field
 * state switches Update between menu swiping ("menu" or "finish") and in-game raycast shooting
 * ("game"). act_LoadLevel must run after any Chapter or Level change, because it rebuilds the
 * keys, star displays, orb total and chapter lock that the play, finish and sync code read. An
 * editor mode reuses the same spawn list to place items and save layouts locally or to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using seltenex.onesignal;
using seltenex.server;

public class game_cs : MonoBehaviour {
    void Awake(){
        // Raises the frame-rate cap to 300 before Start runs.
        Application.targetFrameRate = 300;
    }
    #region Variables:
    /// <summary>
    /// Static, so other scripts can read editor mode. While it is true, Update skips the finish
    /// checks and shots don't spend Count.
    /// </summary>
    public static bool edit;
    Camera mainCam;
    /// <summary>
    /// Holds the last shoot_degree whose whole part was a multiple of 15; only this snapped angle
    /// feeds tx and ty.
    /// </summary>
    public int snap_degree;
    /// <summary>
    /// Together with ty, an aim vector of length 7 derived from snap_degree and recomputed every
    /// frame.
    /// </summary>
    public float tx;
    public float ty;
    /// <summary>
    /// Number of "ball" items spawned by instance_scene. The finish score is Orbs minus the balls
    /// still tagged at finish.
    /// </summary>
    public int Orbs;
    /// <summary>
    /// Refreshed every frame by tag lookup, so these arrays hold what existed when the current
    /// Update began.
    /// </summary>
    public GameObject[] Balls_left;
    public GameObject[] Stones_ar;
    public GameObject[] Shoot_ar;
    /// <summary>
    /// Angle in degrees, changed by horizontal drags in Slide and starting at 180.
    /// </summary>
    public float shoot_degree = 180;
    public int H_deg;
    public int H_factor;
    public int H_deg_n;
    public float lvl_H = .61f;
    public float lvl_S = .5f;
    public float lvl_V = 1;
    /// <summary>
    /// Decremented once per shot outside edit mode.
    /// </summary>
    public int Count = 3;
    /// <summary>
    /// Latches after one level swipe so a single held drag changes the level only once; it is
    /// cleared when sliding ends.
    /// </summary>
    private bool haveSwipe;
    /// <summary>
    /// True while the pointer is held and vec_A holds the press point.
    /// </summary>
    public bool have_pos;
    /// <summary>
    /// Set once the drag passes half a tenth of the screen width. It blocks shooting and enables
    /// level swipes.
    /// </summary>
    public bool isSliding;
    public Vector3 vec_A;
    public Vector3 vec_B;
    public Vector3 drag_vec;
    public float start_degree;
    public Color32 level_color;
    public bool isShooting;
    public GameObject[] Stars;
    /// <summary>
    /// Cooldown timer in seconds between shots; it counts down from 1 while isShooting is set.
    /// </summary>
    public float shoot_t = 1;
    /// <summary>
    /// Takes the values "menu", "game" or "finish" in this code. Any value other than "game" allows
    /// level swiping.
    /// </summary>
    public string state = "menu";
    public GameObject pref_ball;
    public GameObject pref_shoot;
    public GameObject pref_bounce;
    public GameObject pref_shoot_sfx;
    public GameObject geo_aim;
    public GameObject pref_stone;
    public GameObject obj_Play_btn;
    public GameObject obj_Level_Finish;
    public GameObject obj_Level_Switch;
    public Text txt_Level_status;
    public int Level_Stars;
    public int Level_StarsTotal;
    public int TotalPlays;
    /// <summary>
    /// Count of interstitial loads, persisted under "ad_show" and sent with the user row.
    /// </summary>
    public int ad_show;
    public Text txt_Total_Stars;
    public GameObject[] geo_levels;
    public GameObject geo_lvl_select;
    public GameObject geo_level_ui;
    public Text Chapter_text;
    public GameObject Chapter_Lock_ui;
    public GameObject PlayText_obj;
    public GameObject TotalOrbs_obj;
    public Text Chapter_Lock;
    /// <summary>
    /// Set by LevelDisabled when the chapter needs more orbs than the player has collected. While
    /// it is set, act_Level_plus won't advance.
    /// </summary>
    private bool LockChapter;
    public bool canSwipe;
    public int level_total_data;
    public int level_colect_data;
    /// <summary>
    /// Sum of best orb counts over chapters 1–50 and levels 1–7, rebuilt by act_LoadLevel.
    /// </summary>
    public int total_stars;
    public GameObject underConstruction_obj;
    public GameObject CheckConnection_obj;
    public GameObject geo_Game;
    public int Chapter = 1;
    public int Level = 1;
    /// <summary>
    /// Default layout string. It is replaced by the fetched or cached level before instance_scene
    /// parses its Items array.
    /// </summary>
    public string Level_json = "{\"pivot\":{\"x\":0.0,\"y\":0.0,\"z\":0.0},\"radius\":3.5,\"speed\":1.5}";
    /// <summary>
    /// PlayerPrefs keys for the current chapter and level, rebuilt by act_LoadLevel. For example,
    /// chapter 2 level 5 gives "level_C_2_L_5", "total_C_2_L_5" and "colect_C_2_L_5".
    /// </summary>
    public string level_key = string.Empty;
    public string level_total_key = string.Empty;
    public string level_colect_key = string.Empty;
    public string level_data = string.Empty;
    /// <summary>
    /// Guards act_PlayLevel so a second press during loading is ignored; every outcome of the fetch
    /// clears it.
    /// </summary>
    bool loading_level;
    public int adShow_interval;
    /// <summary>
    /// Items added in the editor, in the order they were added, so btn_remove_bal_edit can undo the
    /// most recent one.
    /// </summary>
    public List<GameObject> item_edits_list;
    public GameObject pref_ball_edit;
    public GameObject pref_shoot_edit;
    public GameObject item_edit_grp;
    /// <summary>
    /// Every spawned level or editor item. These are destroyed on finish and serialized by the save
    /// and update buttons.
    /// </summary>
    public List<GameObject> Instance_list = new List<GameObject>();
    public List<string> level_list = new List<string>();
    public GameObject editor_ui;
    public GameObject editor_grid;
    public InputField infld_level_json;
    public static _item selected = null;
    #endregion
    /// <summary>
    /// Restores progress before the first frame. The ad counter resets to zero on each launch, and
    /// chapter and level come from the last played level. act_LoadLevel runs before the server
    /// sync, so total_stars is already summed when it is sent.
    /// </summary>
    void Start(){
        edit = false;
        PlayerPrefs.SetInt("ad_interval",0);
        gameObject.AddComponent<_onesignal_object>();
        TotalPlays = PlayerPrefs.GetInt("total_play",0);
        ad_show = PlayerPrefs.GetInt("ad_show",0);
        Level = PlayerPrefs.GetInt("lvl",1);
        Chapter = PlayerPrefs.GetInt("ctr",1);
        act_LoadLevel();
        mainCam = gameObject.GetComponent<Camera>();
        TotalOrbs_obj.GetComponent<Animation>().Play("total_orbs_in");
        if(state == "menu"){
            act_show_level_selection();
            act_show_play();
            obj_Level_Switch.SetActive(true);
        }
        // Runs only when have_user reads 0, which includes an absent key. It looks up this
        // device's row, updates it if one exists, and otherwise inserts a row with the device id,
        // orb total and push id.
        if(PlayerPrefs.GetInt("have_user") == 0){
            _select.select(
                "Users",
                new string[]{
                    "device_id"
                },
                "WHERE device_id = ?",
                "id",
                "ASC",
                onQuery=>{
                    var results = _data._json_array(onQuery, "Items");
                    if(results.Length > 0){
                        _update.update(
                            "Users",
                            new string[,]{
                                { "device_id", SystemInfo.deviceUniqueIdentifier },
                                { "orbs", total_stars.ToString() },
                                { "played", TotalPlays.ToString() },
                                { "ad_show", ad_show.ToString() },
                                { "onesignal", PlayerPrefs.GetString("onesignal_id") }
                            },
                            "WHERE device_id = ?",
                            null,
                            null,
                            SystemInfo.deviceUniqueIdentifier
                        );
                    }else{
                        _insert.insert(
                        "Users",
                        new string[,]{
                            {"device_id", SystemInfo.deviceUniqueIdentifier},
                            {"orbs", total_stars.ToString()},
                            {"onesignal", PlayerPrefs.GetString("onesignal_id")}
                        },
                        onInsert=>{
                        }, onFailInsert=>{
                        });
                    }
                    
                },
                onFail => {
                },
                SystemInfo.deviceUniqueIdentifier
            );
        }
    }
    /// <summary>
    /// Handles menu display, win checks, shooting and swiping each frame. Slide runs last, so the
    /// swipe and shot checks here see the previous frame's drag state.
    /// </summary>
    void Update(){
        txt_Total_Stars.text = "- "+total_stars.ToString()+" Total Orbs -";
        Balls_left = GameObject.FindGameObjectsWithTag("Ball");
        Stones_ar = GameObject.FindGameObjectsWithTag("Stone");
        Shoot_ar = GameObject.FindGameObjectsWithTag("Shoot");
        // Example of the snap: shoot_degree 183.7 truncates to 183, and 183 % 15 = 3, so
        // snap_degree keeps its old value. At 195.2 the remainder is 0, so snap_degree becomes
        // 195.
        float intsnap = (int)shoot_degree % 15;
        if(intsnap == 0){
            snap_degree = (int)shoot_degree;
        }
        // At a snap of 180 this gives tx ≈ 0 and ty = -7.
        tx = Mathf.Sin(Mathf.Deg2Rad * snap_degree)*7;
        ty = Mathf.Cos(Mathf.Deg2Rad * snap_degree)*7;

        // Wraps the hue into 0–360. Chapter 1 gives 260, factor 1, hue 260, so lvl_H is 0.722.
        // Chapter 3 gives 380, factor 2, hue 20, so lvl_H is 0.056. Each chapter shifts the hue by
        // 60 degrees.
        H_deg = Chapter*60+200;
        H_factor = (H_deg/360)+1;
        H_deg_n = H_deg-((H_factor-1)*360);
        lvl_H = (H_deg_n)/360f;
        level_color = Color.HSVToRGB(lvl_H,lvl_S,lvl_V);
        foreach(GameObject obj in geo_levels){
            // Level buttons take the chapter colour at alpha 125.
            obj.GetComponent<lvl_btn>().circle_obj.color = new Color32(level_color.r,level_color.g,level_color.b,125);
        }
        // Moves the selector smoothly toward the current level's button. Level must stay in 1–7 to
        // index geo_levels.
        geo_lvl_select.transform.position = Vector3.Lerp(geo_lvl_select.transform.position,geo_levels[Level-1].transform.position,5*Time.deltaTime);
        Chapter_text.text = "- Chapter "+Chapter.ToString()+" -";
        if(edit == false){
            // The level ends when all balls are gone, or when balls remain but no shooters are
            // left and no stone is in flight.
            if(Balls_left.Length == 0 && state == "game"){
                act_finish();
            }
            if( Balls_left.Length > 0 && Shoot_ar.Length == 0 && Stones_ar.Length == 0 && state == "game"){
                act_finish();
            }
        }
        if(state != "game"){
            if(isSliding && haveSwipe == false&& canSwipe == true){
                // The threshold divides as integers first: a width of 1080 gives 108 × 0.5 = 54
                // pixels. A leftward drag advances the level, and a rightward drag goes back.
                if(drag_vec.x < -Screen.width/10*.5f){
                    print ("L");
                    act_Level_plus();
                    haveSwipe = true;
                }
                if(drag_vec.x > Screen.width/10*.5f){
                    print ("R");
                    act_Level_minus();
                    haveSwipe = true;
                }
            }
        }
        if(isSliding == false){
            haveSwipe = false;
        }
        if(state == "game"){
            // Throttles shots to one per second of shoot_t countdown.
            if(isShooting == true){
                shoot_t-=1*Time.deltaTime;
                if(shoot_t <= 0){
                    shoot_t = 1;
                    isShooting = false;
                }
            }
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // A shot fires on release over a collider tagged Shoot within 100 units. act_shoot
            // still refuses while isSliding is set from the previous frame, so releasing a drag
            // over a shooter only aims.
            if(Physics.Raycast(ray,out hit, 100)){
                GameObject objectHit = hit.transform.gameObject;
                Debug.DrawLine(ray.origin, hit.point);
                if (Input.GetMouseButtonUp (0)){
                    if(objectHit.tag == "Shoot"){
                        geo_aim = objectHit;
                        act_shoot();
                    }
                }
            }
        }
        Slide();
	}
    /// <summary>
    /// Turns a held drag into rotation using shoot_degree = start_degree − dx / width × 180, so a
    /// full-screen drag turns 180 degrees. For example, a width of 1080 and dx of +270 subtract 45
    /// from the start angle.
    /// </summary>
    public void Slide(){
        if(Input.GetMouseButton (0)){
            if(!have_pos){
                start_degree = shoot_degree;
                have_pos = true;
                vec_A = Input.mousePosition;
            }
        }
        if(Input.GetMouseButton (0)){
            if(have_pos == true){
                vec_B = Input.mousePosition;
                drag_vec = vec_B - vec_A;
            }
        }
        // Zeroing the drag on release keeps a stale drag vector from setting isSliding again
        // below.
        if(!Input.GetMouseButton (0)){
            if(have_pos == true){
                have_pos = false;
                drag_vec = Vector3.zero;
            }
        }
        if(!Input.GetMouseButton (0)){
            if(isSliding){
                isSliding = false;
            }
        }
        // Uses the same 54-pixel threshold as the swipe check, for a width of 1080.
        if(drag_vec.magnitude > Screen.width/10*.5f){
            isSliding = true;
        }
        if(have_pos){
            shoot_degree = start_degree - (drag_vec.x / Screen.width * 180);
        }
    }
    /// <summary>
    /// Spawns a stone one unit ahead of the shooter along its forward axis, with the shooter's
    /// rotation. It then plays the sound prefab and destroys the shooter, so each shooter fires
    /// once. Nothing happens during cooldown, during a slide, or when the pointer is over UI.
    /// </summary>
    void act_shoot(){
        if(isShooting == false){
            if(!isSliding){
            if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()){
                print("shoot");
                Instantiate(pref_stone,geo_aim.transform.position + geo_aim.transform.TransformDirection(Vector3.forward),geo_aim.transform.rotation);
                Instantiate (pref_shoot_sfx);
                Destroy(geo_aim);
                if(!edit){
                    Count--;
                }
                isShooting = true;
            }

            }
        }
    }
    /// <summary>
    /// Syncs progress, may preload an ad, returns to the menu UI, clears the level and records the
    /// best score. Balls_left is the array from this frame's Update, so the score counts balls that
    /// were present before BallHit is called on them.
    /// </summary>
    void act_finish(){
        adShow_interval = PlayerPrefs.GetInt("ad_interval",0);

        _update.update(
            "Users",
            new string[,]{
                { "device_id", SystemInfo.deviceUniqueIdentifier },
                { "orbs", total_stars.ToString() },
                { "played", TotalPlays.ToString() },
                { "ad_show", ad_show.ToString() },
                { "onesignal", PlayerPrefs.GetString("onesignal_id") }
            },
            "WHERE device_id = ?",
            null,
            null,
            SystemInfo.deviceUniqueIdentifier
        );
        // Loads an interstitial without showing it once three or more plays have passed since the
        // last one, so ShowAd can find it ready later.
        if(adShow_interval >= 3){
            EasyMobile.Advertising.LoadInterstitialAd();
            ad_show++;
            PlayerPrefs.SetInt("ad_show",ad_show);
        }
        state = "finish";
        act_show_play();
        act_show_level_selection();
        obj_Level_Switch.SetActive(true);
        TotalOrbs_obj.GetComponent<Animation>().Play("total_orbs_in");
        foreach(GameObject ball in Balls_left){
            ball.GetComponent<Ball_cs>().BallHit();
        }

        foreach(GameObject instance in Instance_list){
            Destroy(instance);
        }

        // Keeps the best score per level. For example, Orbs 3 with 1 ball left gives 2, which
        // replaces a stored 1 but not a stored 3.
        int orbs_corrent = Orbs - Balls_left.Length;
        if(orbs_corrent > PlayerPrefs.GetInt(level_colect_key)){
            PlayerPrefs.SetInt(level_colect_key,orbs_corrent);
        }
        // Reloading refreshes stars, masks and total_stars with the new score.
        act_LoadLevel();
        print("finish");
    }
    public void btn_Restart(){
        Application.LoadLevel(0);
    }
    void act_show_level_selection(){
        canSwipe = true;
        geo_level_ui.SetActive(true);
        geo_level_ui.GetComponent<Animation>().Play("levels_pop_in");
    }
    void act_hide_level_selection(){
        geo_level_ui.GetComponent<Animation>().Play("levels_pop_out");
        StartCoroutine(wfs_hide_level_selection());
    }
    /// <summary>
    /// Keeps the panel active for 1.5 s after its pop-out animation starts.
    /// </summary>
    IEnumerator wfs_hide_level_selection(){
        yield return new WaitForSeconds(1.5f);
        geo_level_ui.SetActive(false);
    }
    /// <summary>
    /// Disables the button at once so it can't be pressed twice, then hides it 2.5 s later.
    /// </summary>
    void act_click_play(){
        obj_Play_btn.GetComponent<Button>().enabled = false;
        obj_Play_btn.GetComponent<AudioSource>().Play();
        obj_Play_btn.GetComponent<Animation>().CrossFade("btn_play_click",.5f);
        StartCoroutine(wfs_click_play());
    }
    IEnumerator wfs_click_play(){
        yield return new WaitForSeconds(2.5f);
        obj_Play_btn.SetActive(false);
    }
    /// <summary>
    /// The button is visible but not clickable for 1.5 s, then it is enabled with its loop
    /// animation.
    /// </summary>
    void act_show_play(){
        obj_Play_btn.SetActive(true);
        obj_Play_btn.GetComponent<Button>().enabled = false;
        obj_Play_btn.GetComponent<Animation>().Play("btn_play_in");
        StartCoroutine(wfs_show_play());
    }
    IEnumerator wfs_show_play(){
        yield return new WaitForSeconds(1.5f);
        obj_Play_btn.GetComponent<Button>().enabled = true;
        obj_Play_btn.GetComponent<Animation>().CrossFade("btn_play_loop",.5f);
    }
    /// <summary>
    /// Blocks forward navigation and play for a chapter that needs target_stars orbs, and shows
    /// that count.
    /// </summary>
    void LevelDisabled(int target_stars){
        print("LevelDisabled(int target_stars)");
        LockChapter = true;
        obj_Play_btn.GetComponent<Button>().enabled = false;
        Chapter_Lock_ui.SetActive(true);
        PlayText_obj.SetActive(false);
        underConstruction_obj.SetActive(false);
        Chapter_Lock.text = "- " + target_stars.ToString()+ " ORBS - ";
    }
    /// <summary>
    /// Resets the lock UI before act_LoadLevel, which locks again if the new chapter still needs
    /// more orbs. Past level 7 it wraps to level 1 of the next chapter. While LockChapter is set,
    /// the level stays where it is.
    /// </summary>
    public void act_Level_plus(){
        print("act_Level_plus()");
        obj_Play_btn.GetComponent<Button>().enabled = true;
        Chapter_Lock_ui.SetActive(false);
        PlayText_obj.SetActive(true);
        underConstruction_obj.SetActive(false);
        if(!LockChapter){
            Level += 1;
            if (Level > 7){
                Chapter += 1;
                Level = 1;
            }
        }
        act_LoadLevel();
    }
    /// <summary>
    /// Goes back a level regardless of the lock. Level 1 of chapter 2 goes to level 7 of chapter 1,
    /// while level 1 of chapter 1 stays put.
    /// </summary>
    public void act_Level_minus(){
        print("act_Level_minus");
        obj_Play_btn.GetComponent<Button>().enabled = true;
        Chapter_Lock_ui.SetActive(false);
        PlayText_obj.SetActive(true);
        underConstruction_obj.SetActive(false);
        Level -= 1;
        if(Level <= 0){
            Level = 7;
            if(Chapter > 1){
                Chapter-=1;
            }else{
                Level = 1;
            }
        }
        act_LoadLevel();
    }
    /// <summary>
    /// Must be called after any Chapter or Level change, since everything below derives from them.
    /// </summary>
    public void act_LoadLevel(){
        level_key = "level_C_"+ Chapter.ToString()+"_L_"+Level.ToString();
        level_total_key = "total_C_"+ Chapter.ToString()+"_L_"+Level.ToString();
        level_colect_key = "colect_C_"+ Chapter.ToString()+"_L_"+Level.ToString();
        level_data = PlayerPrefs.GetString(level_key,string.Empty);
        level_total_data = PlayerPrefs.GetInt(level_total_key,0);
        level_colect_data = PlayerPrefs.GetInt(level_colect_key,0);
        // Sets star icons by best orbs: 0 shows none, 1 shows the middle star, 2 shows the outer
        // two, and 3 shows all. Other values leave the icons as they were. A level that was never
        // cached shows none.
        if(level_data != string.Empty){
            if(level_colect_data == 0){
                Stars[0].SetActive(false);
                Stars[1].SetActive(false);
                Stars[2].SetActive(false);
            }
            if(level_colect_data == 1){
                Stars[0].SetActive(false);
                Stars[1].SetActive(true);
                Stars[2].SetActive(false);
            }
            if(level_colect_data == 2){
                Stars[0].SetActive(true);
                Stars[1].SetActive(false);
                Stars[2].SetActive(true);
            }
            if(level_colect_data == 3){
                Stars[0].SetActive(true);
                Stars[1].SetActive(true);
                Stars[2].SetActive(true);
            }
        }else{
            Stars[0].SetActive(false);
            Stars[1].SetActive(false);
            Stars[2].SetActive(false);
        }
        
        total_stars = 0;
        // Reads 50 × 7 = 350 keys, so progress in chapters past 50 or levels past 7 isn't counted.
        for(int i = 1;i <= 50;i++){
            for(int j=1;j<=7;j++){
                string count_key = "colect_C_" + i.ToString()+"_L_"+j.ToString();
                int count = PlayerPrefs.GetInt(count_key,0);
                total_stars = total_stars + count;
            }
        }

        // Sets each level button's fill height to 0, 15, 30 or 55 for 0–3 orbs.
        for(int k = 1;k <=7;k++){
            string Level_colec_string = "colect_C_"+Chapter+"_L_"+k.ToString();
            int Level_colec_int = PlayerPrefs.GetInt(Level_colec_string,0);
            float mask_height = 0;
            if(Level_colec_int == 0){
                mask_height = 0f;
            }
            if(Level_colec_int == 1){
                mask_height = 15f;
            }
            if(Level_colec_int == 2){
                mask_height = 30f;
            }
            if(Level_colec_int == 3){
                mask_height = 55f;
            }
            geo_levels[k-1].GetComponent<lvl_btn>().mask_trf.sizeDelta = new Vector2(100,mask_height);
        }

        // Entering chapters 2–6 takes 15, 35, 57, 79 and 99 orbs. For chapters above 6 no branch
        // runs, so LockChapter keeps its previous value.
        if(Chapter == 1){
            LockChapter = false;
        }
        if(Chapter == 2){
            if(total_stars < 15){
                LevelDisabled(15);
            }else{
                LockChapter = false;
            }
        }
        if(Chapter == 3){
            if(total_stars < 35){
                LevelDisabled(35);
            }else{
                LockChapter = false;
            }
        }
        if(Chapter == 4){
            if(total_stars < 57){
                LevelDisabled(57);
            }else{
                LockChapter = false;
            }
        }
        if(Chapter == 5){
            if(total_stars < 79){
                LevelDisabled(79);
            }else{
                LockChapter = false;
            }
        }
        if(Chapter == 6){
            if(total_stars < 99){
                LevelDisabled(99);
            }else{
                LockChapter = false;
            }
        }
    }
    /// <summary>
    /// Hides the menu, then wfs_Play_level loads the level. loading_level blocks reentry until the
    /// load resolves.
    /// </summary>
    public void act_PlayLevel(){
        if(loading_level == false){
            canSwipe = false;
            loading_level = true;
            act_click_play();
            act_hide_level_selection();
            StartCoroutine(wfs_Play_level());
        }
    }
    /// <summary>
    /// After 1.5 s, loads the level only if a connection check succeeds, even when a cached copy
    /// exists. Without a cache it asks the Levels table for rows matching key, ordered by version
    /// descending and limited to one, which gives the newest upload.
    /// </summary>
    IEnumerator wfs_Play_level(){
        TotalOrbs_obj.GetComponent<Animation>().Play("total_orbs_out");
        yield return new WaitForSeconds(1.5f);
        string key = "C_" + Chapter.ToString()+"_L_" + Level.ToString();
        string condition = " WHERE level = ?";
        _check_internet.check(
            onConnection => {
                if(onConnection){
                    if(PlayerPrefs.GetString(level_key) == string.Empty){
                        _select.select(
                            "Levels",
                            new string[]{
                                "id",
                                "level",
                                "version",
                                "json"
                            },
                            condition,
                            "version",
                            "DESC LIMIT 1",
                            onQuery=>{
                                // Saves the played position before parsing, so the menu reopens on
                                // this level even if the layout turns out empty.
                                MemoriseLevel();
                                geo_Game.SetActive(true);
                                // The stored json column holds comma-joined items without a
                                // wrapper, as btn_update_level writes it, so it is wrapped as
                                // {"Items":[...]} here.
                                Level_json = "{\"Items\":["+string.Join(",",_data._json_array_item(onQuery,"json"))+"]}";
                                print (Level_json);
                                var results = _data._json_array(Level_json, "Items");
                                // An empty Items array means there is no layout, so the
                                // under-construction notice shows instead of the game.
                                if(Level_json != string.Empty && results.Length > 0){
                                    TotalPlays = PlayerPrefs.GetInt("total_play",0);
                                    TotalPlays++;
                                    PlayerPrefs.SetInt("total_play",TotalPlays);
                                    ShowAd();
                                    instance_scene();
                                    state = "game";
                                    print("load");
                                }else{
                                    print("construction!");
                                    StartCoroutine(wfs_Under_construction());
                                }
                                infld_level_json.text = Level_json;
                                loading_level = false;
                            },
                            onFail=>{
                                StartCoroutine(wfs_CheckConnection());
                                loading_level = false;
                            },
                            key
                        );
                    }else{
                        // Uses the layout cached by an earlier instance_scene call and handles it
                        // like the fetched one, without a server query.
                        MemoriseLevel();
                        geo_Game.SetActive(true);
                        Level_json = PlayerPrefs.GetString(level_key);
                        print (Level_json);
                        var results = _data._json_array(Level_json, "Items");
                        if(Level_json != string.Empty && results.Length > 0){
                            TotalPlays = PlayerPrefs.GetInt("total_play",0);
                            TotalPlays++;
                            PlayerPrefs.SetInt("total_play",TotalPlays);
                            ShowAd();
                            instance_scene();
                            state = "game";
                            print("local loaded");
                        }else{
                            print("construction!");
                            StartCoroutine(wfs_Under_construction());
                        }
                        infld_level_json.text = Level_json;
                        loading_level = false;
                    }
                }
                if(!onConnection){
                    StartCoroutine(wfs_CheckConnection());
                    loading_level = false;
                }

            }
        );
    }
    /// <summary>
    /// Shows the connection notice for 1.5 s, then restores the menu the same way act_finish does.
    /// </summary>
    IEnumerator wfs_CheckConnection(){
        CheckConnection_obj.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        CheckConnection_obj.SetActive(false);
        act_show_play();
        act_show_level_selection();
        TotalOrbs_obj.GetComponent<Animation>().Play("total_orbs_in");
    }
    /// <summary>
    /// Same menu restore as the connection notice, after 1.5 s of the under-construction notice.
    /// </summary>
    IEnumerator wfs_Under_construction(){
        underConstruction_obj.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        underConstruction_obj.SetActive(false);
        act_show_play();
        act_show_level_selection();
        TotalOrbs_obj.GetComponent<Animation>().Play("total_orbs_in");
    }
    void MemoriseLevel(){
        PlayerPrefs.SetInt("lvl",Level);
        PlayerPrefs.SetInt("ctr",Chapter);
    }
    /// <summary>
    /// Counts plays between interstitials. With the counter at 0, the first three plays raise it to
    /// 3. The next play shows an ad if one is ready and resets to 0; otherwise the counter keeps
    /// rising.
    /// </summary>
    void ShowAd(){
        adShow_interval = PlayerPrefs.GetInt("ad_interval",0);
        if(adShow_interval >= 3 && EasyMobile.Advertising.IsInterstitialAdReady()){
            EasyMobile.Advertising.ShowInterstitialAd();
            PlayerPrefs.SetInt("ad_interval",0);
        }else{
            adShow_interval += 1;
            PlayerPrefs.SetInt("ad_interval",adShow_interval);
        }
    }
    /// <summary>
    /// Spawns one prefab per item according to its type field and counts balls into Orbs; unknown
    /// types are skipped. Each prefab needs a Ball_cs component to receive its item json.
    /// Afterwards the layout and orb total are cached under the level keys, so later plays use the
    /// local copy.
    /// </summary>
    void instance_scene(){
        Orbs = 0;
        Instance_list.Clear();
        GameObject instance;
        var results = _data._json_array(Level_json, "Items");
        foreach (string item in results) {
            print("\n"+item);
            _item parsed_item = new _item();
            JsonUtility.FromJsonOverwrite(item,parsed_item); 
            if(parsed_item.type == "shoot"){
                instance = Instantiate(pref_shoot, new Vector3(0,0,-25), Quaternion.identity,geo_Game.transform);
                Instance_list.Add(instance);
                instance.AddComponent<_item>();
                instance.GetComponent<Ball_cs>().json = item;
            }else if(parsed_item.type == "bounce"){
                instance = Instantiate(pref_bounce, new Vector3(0,0,-25), Quaternion.identity,geo_Game.transform);
                Instance_list.Add(instance);
                instance.AddComponent<_item>();
                instance.GetComponent<Ball_cs>().json = item;
            }else if(parsed_item.type == "ball"){
                instance = Instantiate(pref_ball, new Vector3(0,0,-25), Quaternion.identity,geo_Game.transform);
                Instance_list.Add(instance);
                Orbs+=1;
                instance.AddComponent<_item>();
                instance.GetComponent<Ball_cs>().json = item;
            }
        }
        PlayerPrefs.SetString(level_key,Level_json);
        PlayerPrefs.SetInt(level_total_key,Orbs);
    }
    /// <summary>
    /// Toggles editor mode. Entering saves the position and hides the menu and play button; leaving
    /// only hides the editor panels.
    /// </summary>
    public void btn_open_editor(){
        if(edit == false){
            MemoriseLevel();
            canSwipe = false;
            edit = true;
            editor_ui.SetActive(true);
            editor_grid.SetActive(true);
            act_hide_level_selection();
            obj_Play_btn.SetActive(false);
        }else{
            edit = false;
            editor_ui.SetActive(false);
            editor_grid.SetActive(false);
        }
    }
    /// <summary>
    /// Adds a new item at the origin to both the scene list and the editor undo list. An unknown
    /// type adds nothing.
    /// </summary>
    public void btn_add_item_edit(string type){
        
        GameObject instance = null;
        if(type == "shoot"){
            instance = Instantiate(pref_shoot, new Vector3(0,0,0), Quaternion.identity,geo_Game.transform);
            Instance_list.Add(instance);
            _item item = instance.AddComponent<_item>();
            item.type = type;
        }
        if(type == "ball"){
            instance = Instantiate(pref_ball, new Vector3(0,0,0), Quaternion.identity,geo_Game.transform);
            Instance_list.Add(instance);
            _item item = instance.AddComponent<_item>();
            item.type = type;
        }
        if(type == "bounce"){
            instance = Instantiate(pref_bounce, new Vector3(0,0,0), Quaternion.identity,geo_Game.transform);
            Instance_list.Add(instance);
            _item item = instance.AddComponent<_item>();
            item.type = type;
        }
        if(instance != null){
            item_edits_list.Add(instance);
        }
        
    }
    /// <summary>
    /// Destroys and forgets the most recently added editor item; it does nothing when the list is
    /// empty.
    /// </summary>
    public void btn_remove_bal_edit(){
        int last = item_edits_list.Count-1;
        if(last >= 0){
            Destroy(item_edits_list[last]);
            item_edits_list.RemoveAt(last);
        }
    }
    /// <summary>
    /// Loads a layout saved by btn_save_level. These json_C_ keys are separate from the level_C_
    /// cache used for play, and nothing happens if none was saved.
    /// </summary>
    public void btn_generate_json(){
        var key = "json_C_"+Chapter.ToString()+"_L_"+Level.ToString();
        Level_json = PlayerPrefs.GetString(key);
        print(Level_json);
        if(Level_json != string.Empty){
            act_hide_level_selection();
            obj_Play_btn.SetActive(false);
            instance_scene();
            state = "game";
        }
        
    }
    /// <summary>
    /// Destroyed entries stay in Instance_list; Unity's null comparison on destroyed objects lets
    /// the save methods skip them.
    /// </summary>
    public void btn_clear_level(){
        foreach(GameObject instance in Instance_list){
            Destroy(instance);
        }
    }
    /// <summary>
    /// Builds {"Items":[...]} from each live item's current_json and stores it under the editor key
    /// for this chapter and level.
    /// </summary>
    public void btn_save_level(){
        var key = "json_C_"+Chapter.ToString()+"_L_"+Level.ToString();
        string jsonFull = "{\"Items\":[";
        int count = 0;
            foreach(GameObject instance in Instance_list){
                if(instance != null){
                    if(count == 0){
                        jsonFull+= instance.GetComponent<Ball_cs>().current_json;
                    }else{
                        jsonFull = jsonFull+","+ instance.GetComponent<Ball_cs>().current_json;
                    }
                    count++;
                }
            }
        jsonFull += "]}";
        print(jsonFull);
        PlayerPrefs.SetString(key,jsonFull);
    }
    /// <summary>
    /// Erases all PlayerPrefs, including progress, cached levels and editor saves.
    /// </summary>
    public void btn_restart_player_data(){
        PlayerPrefs.DeleteAll();
    }
    /// <summary>
    /// Uploads a new Levels row for this chapter and level, with items comma-joined and no wrapper.
    /// </summary>
    public void btn_update_level(){
        var key = string.Empty;
        var jsonFull = string.Empty;
        int count = 0;
        foreach(GameObject instance in Instance_list){
            if(instance == null){
                continue;
            }
            if(count == 0){
                jsonFull+= instance.GetComponent<Ball_cs>().current_json;
            }else{
                jsonFull = jsonFull+","+ instance.GetComponent<Ball_cs>().current_json;
            }
            count++;
        }
        key = "C_"+Chapter.ToString()+"_L_"+Level.ToString();
        var _year = DateTime.Now.Year.ToString();
        var _mon = DateTime.Now.Month.ToString("00");
        var _day = DateTime.Now.Day.ToString("00");
        var _hr = DateTime.Now.Hour.ToString("00");
        var _min = DateTime.Now.Minute.ToString("00");
        var _sec = DateTime.Now.Second.ToString("00");
        // The version is local time written as eight date digits, a dash, then six time digits.
        // Its fixed zero-padded width makes descending string order put the newest version first.
        var version = _year+_mon+_day+"-"+_hr+_min+_sec;
        _insert.insert(
            "Levels",
            new string[,]{
                { "level", key },
                { "version", version },
                { "json", jsonFull },
            },
            null,
            null
        );
    }
}
