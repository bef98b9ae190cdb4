/*
 * Exercises the library's scene helpers and scripts directly on a bare host, without the game
 * scene. Each test builds its own objects, then advances time in fixed 1/30 s frames through
 * Host.Frame and reads transforms, fields or console output. Run, Click, Drag and Samples wrap
 * that frame loop: keys and mouse buttons are set before a frame and cleared after it, so a script
 * sees a press for exactly the frames it spans. Expected values are worked from the placed
 * positions, such as box faces half a unit from their centres.
 */
using System;
using System.IO;
using System.Linq;
using seltenex.server;
using UnityEngine;
using Xunit;

/// <summary>The library's scene helpers and the spin scripts, on the engine stand-in's frame loop.</summary>
public class HelperTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on an emptied host.
    /// </summary>
    public HelperTests() => Host.Clear();

    static void Run(float seconds)
    {
        // Frame count is seconds × 30 rounded; for example, 0.5 s gives 15 frames of 1/30 s.
        for (int i = 0; i < Math.Round(seconds * 30); i++) Host.Frame(1 / 30f);
    }

    static GameObject Box(Vector3 position, Vector3 scale = default, Quaternion rotation = default)
    {
        var box = new GameObject("box", typeof(BoxCollider), typeof(Renderer));
        box.transform.position = position;
        // default(Quaternion) is all zeros and not a rotation, so w 0 is taken as identity; a zero
        // scale likewise becomes one.
        box.transform.rotation = rotation.w == 0 ? Quaternion.identity : rotation;
        box.transform.localScale = scale == Vector3.zero ? Vector3.one : scale;
        return box;
    }

    /// <summary>
    /// The button is held for one frame and released for the next, so scripts see both the press
    /// and the release while the given keys stay held.
    /// </summary>
    static void Click(Vector3 screenPoint, params KeyCode[] held)
    {
        Array.ForEach(held, k => Input.SetKey(k, true));
        Input.mousePosition = screenPoint;
        Input.SetMouseButton(0, true);
        Host.Frame(1 / 30f);
        Input.SetMouseButton(0, false);
        Host.Frame(1 / 30f);
        Array.ForEach(held, k => Input.SetKey(k, false));
    }

    [Theory]
    [InlineData(typeof(Orbit_cs))]
    [InlineData(typeof(Rotate_cs))]
    public void Spin_scripts_turn_by_their_axis_in_degrees_a_second(Type script)
    {
        var spinner = new GameObject("spinner");
        Component spin = spinner.AddComponent(script);
        // Both script types expose a public axis field, so it is set by reflection; 90 on y is
        // read as 90 degrees a second.
        script.GetField("axis").SetValue(spin, new Vector3(0, 90, 0));
        Run(0.5f);
        // 15 frames × 90/30 degrees = 45 degrees.
        Assert.Equal(45, spinner.transform.localEulerAngles.y, 2);
    }

    static float[] Samples(_costum_wave wave, float seconds) =>
        Enumerable.Range(0, (int)Math.Round(seconds * 30)).Select(i => { Host.Frame(1 / 30f); return wave._out(); }).ToArray();

    [Fact]
    public void Wave_follows_its_half_sines_around_the_default_for_its_repeats()
    {
        var wave = new GameObject("wave").AddComponent<_costum_wave>();
        // Before _initiate, the output stays at the default of 1.
        Assert.All(Samples(wave, 0.2f), v => Assert.Equal(1, v));
        wave._initiate();
        float[] samples = Samples(wave, 2);
        // The default wave swings 0.5 either way around 1, so it peaks at 1.5 and dips to 0.5.
        Assert.Equal((1.5f, 0.5f), ((float)Math.Round(samples.Max(), 2), (float)Math.Round(samples.Min(), 2)));
        // After the first 31 samples, just over one second, the repeats are spent and the output
        // is back at 1.
        Assert.All(samples.Skip(31), v => Assert.Equal(1, v));

        wave._in_repeats = 0;
        wave._initiate();
        // With zero repeats, the test expects the wave still to be swinging after two seconds,
        // reaching close to 1.5.
        Assert.InRange(Samples(wave, 3).Skip(60).Max(), 1.4f, 1.5f);

        var custom = new GameObject("custom").AddComponent<_costum_wave>();
        custom._in_costume_amplitude = true;
        // Custom amplitudes 1 and -0.25 around the default 1 give a top of 2 and a bottom of 0.75.
        custom._in_amplitude_ar = new[] { 1f, -0.25f };
        custom._initiate();
        samples = Samples(custom, 2);
        Assert.Equal((2f, 0.75f), ((float)Math.Round(samples.Max(), 2), (float)Math.Round(samples.Min(), 2)));
        // The amplitude array must come back unchanged from _initiate.
        Assert.Equal(new[] { 1f, -0.25f }, custom._in_amplitude_ar);
    }

    static (Transform camera, Func<float> distance) Navigation()
    {
        var camera = new GameObject("camera", typeof(Camera), typeof(_navigation));
        Host.Frame(1 / 30f);
        // Distance is read at each call, so it tracks later moves of the camera and of the object
        // named Cube.
        return (camera.transform, () => Vector3.Distance(camera.transform.position, GameObject.Find("Cube").transform.position));
    }

    /// <summary>
    /// Alt and the button are held while the mouse moves by (dx, dy) on each of the frames; one
    /// more frame then runs with both released.
    /// </summary>
    static void Drag(int button, float dx, float dy, int frames = 5)
    {
        Input.SetKey(KeyCode.LeftAlt, true);
        Input.SetMouseButton(button, true);
        for (int i = 0; i < frames; i++)
        {
            Input.mousePosition += new Vector3(dx, dy, 0);
            Host.Frame(1 / 30f);
        }
        Input.SetMouseButton(button, false);
        Input.SetKey(KeyCode.LeftAlt, false);
        Host.Frame(1 / 30f);
    }

    [Fact]
    public void Navigation_orbits_zooms_and_pans_with_alt_held()
    {
        var (camera, distance) = Navigation();
        // The camera is expected to start at (0, 3, 3) looking along (0, -1, -1), towards the
        // origin.
        Assert.Equal(new Vector3(0, 3, 3), camera.position);
        Assert.Equal(new Vector3(0, -1, -1).normalized, camera.forward);

        Drag(0, 10, 0);
        Assert.NotEqual(new Vector3(0, 3, 3), camera.position);
        // Orbiting keeps the starting distance √18 ≈ 4.243, the length of (0, 3, 3), leaves the
        // camera unparented and keeps it facing the origin: forward plus normalised position is
        // zero.
        Assert.Equal(Math.Sqrt(18), distance(), 3);
        Assert.Null(camera.parent);
        Assert.Equal(Vector3.zero, camera.forward + camera.position.normalized);

        Drag(1, 1, 0);
        // A right drag of five pixels zooms in from about 4.24 to between 3 and 4.1.
        Assert.InRange(distance(), 3.0, 4.1);

        Vector3 before = camera.position;
        float kept = distance();
        Drag(2, 0, 10);
        // A middle drag of 5 frames × 10 px at 0.5 a pixel moves the camera 25 units down along
        // its own up; the test expects the distance to Cube to stay the same.
        Assert.Equal(before.y - 5 * 10 * 0.5f * camera.TransformDirection(Vector3.up).y, camera.position.y, 3);
        Assert.Equal(kept, distance(), 3);
    }

    [Fact]
    public void Navigation_clicks_select_objects_and_f_frames_them()
    {
        var (camera, _) = Navigation();
        Camera view = camera.GetComponent<Camera>();
        var material = new Material(Shader.Find("Standard"));
        GameObject a = Box(new Vector3(2, 0, 0)), b = Box(new Vector3(-2, 0, 0));
        a.GetComponent<Renderer>().sharedMaterial = b.GetComponent<Renderer>().sharedMaterial = material;
        // An object counts as selected once its shared material has been swapped away from the
        // test's material.
        Func<GameObject, bool> selected = o => o.GetComponent<Renderer>().sharedMaterial != material;

        Click(view.WorldToScreenPoint(a.transform.position));
        Assert.Equal(Color.green, a.GetComponent<Renderer>().sharedMaterial.color);
        // A shift-click adds b to the selection, and a second shift-click on b takes it out again.
        Click(view.WorldToScreenPoint(b.transform.position), KeyCode.LeftShift);
        Assert.True(selected(a) && selected(b));
        Click(view.WorldToScreenPoint(b.transform.position), KeyCode.LeftShift);
        Assert.True(selected(a) && !selected(b));

        void Frame()
        {
            Input.SetKey(KeyCode.F, true);
            Host.Frame(1 / 30f);
            Input.SetKey(KeyCode.F, false);
        }
        Frame();
        // With a alone selected, F places the camera 15 units from a.
        Assert.Equal(15, Vector3.Distance(camera.position, a.transform.position), 3);

        GameObject c = Box(new Vector3(2, 3, 0));
        c.GetComponent<Renderer>().sharedMaterial = material;
        Click(view.WorldToScreenPoint(b.transform.position), KeyCode.LeftShift);
        Click(view.WorldToScreenPoint(c.transform.position), KeyCode.LeftShift);
        Assert.True(selected(a) && selected(b) && selected(c));
        Frame();
        // The three boxes average to ((2 − 2 + 2)/3, (0 + 0 + 3)/3, 0) = (2/3, 1, 0), and F frames
        // that point from 15 units.
        Assert.Equal(15, Vector3.Distance(camera.position, new Vector3(2 / 3f, 1, 0)), 3);

        // A click near the screen corner hits no box and clears the selection.
        Click(new Vector3(1, 1, 0));
        Assert.False(selected(a) || selected(b));
    }

    [Fact]
    public void Surrounding_records_what_each_world_and_local_direction_hits()
    {
        var player = new GameObject("player");
        // A 90° yaw turns the player's local front to world +x and its local left to world +z.
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        var sensing = player.AddComponent<_sarounding>();
        GameObject front = Box(new Vector3(0, 0, 1)), right = Box(new Vector3(1, 0, 0));
        Run(0.1f);
        // The front box at z 1 is one unit deep, so its near face is at z 0.5, which gives
        // distance 0.5 and normal back.
        Assert.Equal((front, 0.5f, Vector3.back), (sensing._world_front, sensing._world_front_dist, sensing._world_front_normal));
        Assert.Equal((right, Vector3.left), (sensing._world_right, sensing._world_right_normal));
        // Because of the yaw, the right box is the local front and the front box is the local
        // left.
        Assert.Equal((right, front, 0.5f), (sensing._local_front, sensing._local_left, sensing._local_front_dist));
        Assert.Null(sensing._world_back);

        front.transform.position = new Vector3(0, 0, 3);
        Run(0.1f);
        // With the near face moved out to z 2.5, nothing is recorded ahead: no object, distance 0
        // and a zero normal.
        Assert.Equal((null, 0f, Vector3.zero), (sensing._world_front, sensing._world_front_dist, sensing._world_front_normal));
        Assert.Null(sensing._local_left);
    }

    [Fact]
    public void Touch_previews_while_pressed_and_places_on_release()
    {
        var camera = new GameObject("camera", typeof(Camera));
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // A 20 × 20 ground box whose top sits at y 0, for the touch ray to hit.
        Box(new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        GameObject prefab = Host.MakePrefab(new GameObject("tree")), preview = Host.MakePrefab(new GameObject("ghost"));
        var touch = new GameObject("touch").AddComponent<_touch>();
        Action frame = () =>
        {
            touch._instance_on_click(camera.GetComponent<Camera>(), prefab, preview, new Vector3(0, 0.5f, 0), Vector3.right, true, false, false, 2);
            Host.Frame(1 / 30f);
        };

        Input.mousePosition = camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(6.2f, 0, 1.3f));
        Input.SetMouseButton(0, true);
        frame();
        // The preview sits at the hit point raised by the (0, 0.5, 0) offset; with these arguments
        // x lands on 6 for both 6.2 and 7.3, while z follows the pointer.
        Assert.Equal(new Vector3(6, 0.5f, 1.3f), touch._preview_instance.transform.position);
        Input.mousePosition = camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(7.3f, 0, 2));
        frame();
        Assert.Equal(new Vector3(6, 0.5f, 2), touch._preview_instance.transform.position);
        Input.SetMouseButton(0, false);
        frame();
        // Releasing the button removes the preview and places a prefab clone at the preview's last
        // position, facing the given direction.
        Assert.True(touch._preview_instance == null);
        Assert.Equal("tree(Clone)", touch._last_instance.name);
        Assert.Equal(new Vector3(6, 0.5f, 2), touch._last_instance.transform.position);
        Assert.Equal(Vector3.right, touch._last_instance.transform.forward);
    }

    [Fact]
    public void Launch_fires_the_rocket_along_the_origins_forward()
    {
        var origin = new GameObject("origin");
        origin.transform.position = new Vector3(0, 1, 0);
        origin.transform.rotation = Quaternion.Euler(0, 90, 0);
        var launcher = origin.AddComponent<_rocket_launcher>();
        launcher._in_origin = origin;
        launcher._in_rocket = Host.MakePrefab(new GameObject("rocket"));
        launcher._launch();
        GameObject rocket = GameObject.Find("rocket(Clone)");
        // The rocket spawns at the origin object's position and gets a BoxCollider.
        Assert.Equal(new Vector3(0, 1, 0), rocket.transform.position);
        Assert.NotNull(rocket.GetComponent<BoxCollider>());
        Run(0.5f);
        // A 90° yaw points forward along +x; 100 units a second over 0.5 s gives x ≈ 50.
        Assert.Equal(50, rocket.transform.position.x, 0);
        Assert.Equal(0, rocket.transform.position.z, 3);
        // Removing gravity's half-second pull from the velocity leaves exactly 100 along +x.
        Assert.Equal(Vector3.right * 100, rocket.GetComponent<Rigidbody>().velocity - Physics.gravity * 0.5f);
    }

    [Fact]
    public void Math_aligns_directions_with_a_hit_surface_and_a_view()
    {
        GameObject slope = Box(new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10), Quaternion.Euler(-20, 0, 0));
        var walker = new GameObject("walker");
        walker.transform.position = new Vector3(0, 1, 0);
        // The slope is tilted −20° about x, so the climbing direction along it is (0, sin 20°, cos
        // 20°), perpendicular to its up.
        Vector3 up = slope.transform.TransformDirection(Vector3.up), along = new Vector3(0, Mathf.Sin(20 * Mathf.Deg2Rad), Mathf.Cos(20 * Mathf.Deg2Rad));
        Assert.Equal(along, _Math._normal_front_alignment(walker, Vector3.down, Space.Self, 2));
        Assert.Equal(Vector3.right, _Math._normal_side_alignment(walker, Vector3.down, Space.Self, 2));
        Assert.Equal(along, _Math._vector_to_normal_alignment(Vector3.forward, walker.transform.position, Vector3.down, 2));
        // A ray cast upward hits nothing, so the vector comes back unchanged.
        Assert.Equal(Vector3.forward, _Math._vector_to_normal_alignment(Vector3.forward, walker.transform.position, Vector3.up, 2));
        Assert.Equal(0, Vector3.Dot(along, up), 4);

        // From (0, 5, 0) towards (3, 0, 4), the flattened direction is (3, 0, 4)/5; the side
        // vector is that direction turned a right angle, (0.8, 0, −0.6).
        Assert.Equal(new Vector3(0.6f, 0, 0.8f), _Math._view_alignment_front(new Vector3(0, 5, 0), new Vector3(3, 0, 4)));
        Assert.Equal(new Vector3(0.8f, 0, -0.6f), _Math._view_alignment_side(new Vector3(0, 5, 0), new Vector3(3, 0, 4)));
    }

    [Fact]
    public void Play_object_plays_the_animation_and_sound_it_has()
    {
        var both = new GameObject("both", typeof(Animation), typeof(AudioSource));
        var player = new _play_object();
        player.play(both, "spin");
        // An object with neither component must be accepted without throwing.
        player.play(new GameObject("bare"), "spin");
        Assert.True(both.GetComponent<Animation>().IsPlaying("spin") && both.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void Data_writes_an_object_as_json_and_puts_it_back_on_another()
    {
        var source = new GameObject("saved", typeof(Camera), typeof(Rigidbody), typeof(_costum_wave));
        source.transform.position = new Vector3(1, 2, 3);
        source.transform.localEulerAngles = new Vector3(0, 45, 0);
        source.GetComponent<Camera>().fieldOfView = 40;
        source.GetComponent<Rigidbody>().mass = 3;
        source.GetComponent<_costum_wave>()._in_repeats = 5;
        var data = new GameObject("loader").AddComponent<_data>();
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // _serilaze_game_object prints its json, so console output is captured and then restored.
        Console.SetOut(log);
        data._serilaze_game_object(source);
        data._serilaze_game_object(new GameObject("bare"));
        Console.SetOut(console);
        string[] written = log.ToString().Split('\n').Where(l => l.StartsWith("{\"Transform\"")).ToArray();
        string json = written[0];
        // An object with only a transform serialises to a single Transform property.
        Assert.Equal(new[] { "Transform" }, Newtonsoft.Json.Linq.JObject.Parse(written[1]).Properties().Select(p => p.Name));
        Assert.DoesNotContain("UnityEngine", json);

        string path = Path.GetTempFileName();
        File.WriteAllText(path, json);
        Assert.Equal(json, _data._read_file(path));
        var target = new GameObject("target", typeof(_costum_wave));
        data._deserilaze_game_object(target, path);
        // Deserialising onto a target that already has a _costum_wave reuses that component and
        // does not add a second one.
        Assert.Single(target.GetComponents(typeof(_costum_wave)));
        Assert.Equal(("saved", new Vector3(1, 2, 3)), (target.name, target.transform.position));
        Assert.Equal(45, target.transform.localEulerAngles.y, 3);
        Assert.Equal((40f, 3f), (target.GetComponent<Camera>().fieldOfView, target.GetComponent<Rigidbody>().mass));
        Assert.Equal(5, target.GetComponent<_costum_wave>()._in_repeats);

        // The fields are applied from the object under the single outer key.
        _data._deserilaze_object(source.GetComponent<_costum_wave>(), "{\"wave\":{\"_in_repeats\":2}}");
        Assert.Equal(2, source.GetComponent<_costum_wave>()._in_repeats);
    }

    [Fact]
    public void Notification_events_reach_their_subscribers_until_cleared()
    {
        string heard = "";
        _events._notification_confirm += () => heard += "confirm ";
        _events._notification_cancel += () => heard += "cancel ";
        _events.notification_confirm();
        _events.notification_cancel();
        // Clearing detaches both subscribers, so the later calls add nothing to heard.
        _events.clearNotification_subscribers();
        _events.notification_confirm();
        _events.notification_cancel();
        Assert.Equal("confirm cancel ", heard);
    }
}
