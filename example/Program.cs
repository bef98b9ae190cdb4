// The start: the engine's part and no more. It builds the scene that game_cs expects, registers it
// as scene 0, runs frames at a fixed step and reads commands, one a line, from standard input.
// Time runs in the commands only: click, swipe and press run their frames, wait runs more.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using seltenex.server;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Frame length in seconds: every Frame advances Time.time by this and sleeps (int)(1000/30) =
    /// 33 ms, so thirty frames take about one second of both game and wall time.
    /// </summary>
    public const float Step = 1f / 30;
    /// <summary>
    /// The game_cs on the camera of the current scene; Build replaces it, also when a level load
    /// rebuilds the scene, so commands always reach the newest one.
    /// </summary>
    public static game_cs game;

    public static void Main()
    {
        Configure();
        Build();
        // About sixty frames: the first calls every Start, and coroutines begun there get time to
        // run before the prompt appears.
        Wait(2);
        Console.WriteLine("commands: click X Y | swipe X1 Y1 X2 Y2 | press NAME [ARG] | wait SECONDS | look | quit");
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Every word after the command becomes a float, read with the invariant culture; a
            // word that does not parse becomes 0, so "click a 5" clicks at 0 5.
            float[] n = words.Skip(1).Select(w => float.TryParse(w, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
            // A blank line has no first word and is skipped; a known command with the wrong count
            // of numbers fails its guard and is echoed with ? like an unknown one.
            switch (words.FirstOrDefault())
            {
                case "click" when n.Length == 2: Click(n[0], n[1]); break;
                case "swipe" when n.Length == 4: Swipe(n[0], n[1], n[2], n[3]); break;
                case "press" when words.Length > 1: Press(words[1], words.ElementAtOrDefault(2)); break;
                case "wait" when n.Length == 1: Wait(n[0]); break;
                case "look": Console.Write(Look()); break;
                case null: break;
                default: Console.WriteLine("? " + line); break;
            }
        }
    }

    /// <summary>Points the game at its server: GAME_SERVER, or this machine.</summary>
    public static void Configure()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8765";
        _server.server_php = address + "/db/db.php";
        _server._upload_image_php_path = address + "/db/upload_image.php";
        _server._check_internet_url = address + "/";
        // The index is ignored: any Application.LoadLevel call rebuilds this same scene once Host
        // has cleared the old one at the end of that frame.
        Host.sceneLoader = index => Build();
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // The constructor already adds the components and runs their Awake; the parent is set
        // afterwards, and since the parent setter keeps the world pose, the new object stays at
        // the world origin.
        var o = new GameObject(name, components);
        o.transform.parent = parent;
        return o;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Prefab(string name, string tag, params Type[] components)
    {
        // Removed from Host's object list, so the prefab and its children get no Update and are
        // not found; clones made with Instantiate go back into the scene and copy this tag.
        GameObject prefab = Host.MakePrefab(new GameObject(name, components));
        prefab.tag = tag;
        return prefab;
    }

    /// <summary>Scene 0: the camera above the playing field, the UI, the game objects and the prefabs.</summary>
    public static game_cs Build()
    {
        var camera = new GameObject("Main Camera", typeof(Camera));
        // Looking straight down from 20 units up, screen x follows world x and screen y follows
        // world z; the field's origin shows at 360 640 on the 720 by 1280 screen.
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // AddComponent runs any Awake of game_cs at once, before the fields below are set; its
        // Start waits for the first Frame, when all of them are filled.
        game = camera.AddComponent<game_cs>();
        game.geo_Game = new GameObject("Game");

        Transform canvas = new GameObject("Canvas").transform;
        canvas.position = new Vector3(0, -1000, 0);
        game.TotalOrbs_obj = Make("TotalOrbs", canvas, typeof(Text), typeof(Animation));
        game.txt_Total_Stars = game.TotalOrbs_obj.GetComponent<Text>();
        game.obj_Play_btn = Make("Play", canvas, typeof(Button), typeof(AudioSource), typeof(Animation));
        game.PlayText_obj = Label("PlayText", game.obj_Play_btn.transform, "PLAY").gameObject;
        game.obj_Level_Switch = Make("LevelSwitch", canvas);
        game.geo_level_ui = Make("Levels", canvas, typeof(Animation));
        Transform levels = game.geo_level_ui.transform;
        game.Chapter_text = Label("Chapter", levels);
        game.geo_levels = new GameObject[7];
        // Seven buttons, 100 units apart along local x; Look counts on the same seven.
        for (int i = 0; i < 7; i++)
        {
            GameObject button = Make("Level " + (i + 1), levels, typeof(Image), typeof(lvl_btn));
            button.transform.localPosition = new Vector3(100 * i, 0, 0);
            lvl_btn level = button.GetComponent<lvl_btn>();
            level.circle_obj = button.GetComponent<Image>();
            level.mask_trf = (RectTransform)Make("Mask", button.transform, typeof(RectTransform)).transform;
            game.geo_levels[i] = button;
        }
        game.geo_lvl_select = Make("Select", levels);
        game.Stars = Enumerable.Range(1, 3).Select(i => Make("Star " + i, levels)).ToArray();
        game.Chapter_Lock_ui = Make("ChapterLock", levels);
        game.Chapter_Lock_ui.SetActive(false);
        game.Chapter_Lock = Label("ChapterLockText", game.Chapter_Lock_ui.transform);
        game.underConstruction_obj = Label("UnderConstruction", canvas, "- UNDER CONSTRUCTION -").gameObject;
        game.underConstruction_obj.SetActive(false);
        game.CheckConnection_obj = Label("CheckConnection", canvas, "- CHECK CONNECTION -").gameObject;
        game.CheckConnection_obj.SetActive(false);
        game.editor_ui = Make("Editor", canvas);
        game.editor_ui.SetActive(false);
        game.infld_level_json = Make("LevelJson", game.editor_ui.transform, typeof(InputField)).GetComponent<InputField>();
        game.editor_grid = Make("Grid", canvas);
        game.editor_grid.SetActive(false);
        game.item_edits_list = new List<GameObject>();

        // The shoot, ball and bounce prefabs get a BoxCollider, so their clones can be hit by
        // raycasts and are listed by Look; the stone has none.
        game.pref_shoot = Prefab("Shoot", "Shoot", typeof(Renderer), typeof(BoxCollider), typeof(Ball_cs));
        game.pref_ball = Prefab("Ball", "Ball", typeof(Renderer), typeof(BoxCollider), typeof(Ball_cs));
        game.pref_bounce = Prefab("Bounce", "Untagged", typeof(Renderer), typeof(BoxCollider), typeof(Ball_cs));
        game.pref_stone = Prefab("Stone", "Stone", typeof(Renderer), typeof(Stone_cs));
        game.pref_shoot_sfx = Prefab("ShotSound", "Untagged", typeof(AudioSource));
        return game;
    }

    /// <summary>One frame, paced to the clock so that the server's answers come in game time.</summary>
    public static void Frame()
    {
        Host.Frame(Step);
        Thread.Sleep((int)(Step * 1000));
    }

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += Step) Frame();
    }

    public static void Click(float x, float y) => Swipe(x, y, x, y, 0);

    /// <summary>Presses at the first point, moves to the second over the given frames, and lets go.</summary>
    public static void Swipe(float x1, float y1, float x2, float y2, int moves = 10)
    {
        // The button goes down before the first frame, so scripts see GetMouseButtonDown there and
        // GetMouseButtonUp in the last; the default 10 moves make 12 frames in all.
        Input.mousePosition = new Vector3(x1, y1, 0);
        Input.SetMouseButton(0, true);
        Frame();
        for (int i = 1; i <= moves; i++)
        {
            Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves, 0);
            Frame();
        }
        Input.SetMouseButton(0, false);
        Frame();
    }

    /// <summary>A UI button: calls the game_cs method it calls. The play button answers only when it is on.</summary>
    public static void Press(string method, string argument = null)
    {
        // act_PlayLevel acts only while the play button is shown and enabled, so a press works
        // only where a click could; any other name is called in any state.
        if (method == "act_PlayLevel" && !PlayButtonOn()) return;
        var info = typeof(game_cs).GetMethod(method);
        if (info == null) Console.WriteLine("no button " + method);
        else info.Invoke(game, info.GetParameters().Length == 1 ? new object[] { argument } : null);
        Frame();
    }

    static bool PlayButtonOn() => game.obj_Play_btn.activeInHierarchy && game.obj_Play_btn.GetComponent<Button>().enabled;

    /// <summary>What the screen shows: the texts, the level selection, the play button and the objects a player can click.</summary>
    public static string Look()
    {
        var screen = new System.Text.StringBuilder();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) screen.AppendLine(text.text);
        if (game.geo_level_ui.activeInHierarchy)
        {
            Vector3 marker = game.geo_lvl_select.transform.position;
            // The selected level is the button nearest the selection marker, counted from 1;
            // OrderBy is stable, so a tie goes to the lower one.
            int selected = Enumerable.Range(0, 7).OrderBy(i => Vector3.Distance(game.geo_levels[i].transform.position, marker)).First() + 1;
            screen.AppendLine("level selected: " + selected + ", stars: " + string.Join(" ", game.Stars.Select(s => s.activeSelf ? "*" : "-"))
                + ", masks: " + string.Join(" ", game.geo_levels.Select(l => l.GetComponent<lvl_btn>().mask_trf.sizeDelta.y)));
        }
        screen.AppendLine("play button: " + (PlayButtonOn() ? "on" : "off"));
        Camera camera = game.GetComponent<Camera>();
        foreach (BoxCollider box in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
        {
            Vector3 p = camera.WorldToScreenPoint(box.transform.position);
            // Each object with a BoxCollider is named by its _item type when it has one, otherwise
            // by its object name, followed by its rounded screen position.
            screen.AppendLine((box.GetComponent<_item>()?.type ?? box.name) + " at " + Math.Round(p.x) + " " + Math.Round(p.y));
        }
        return screen.ToString();
    }
}
