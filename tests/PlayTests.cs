using System.Linq;
using EasyMobile;
using seltenex.server;
using UnityEngine;
using Xunit;

/// <summary>Playing chapter 1, level 1 from the server stand-in.</summary>
public class PlayTests
{
    // A shooter at (3.5, 0, 0) facing the origin, an orb in its line at (-3.5, 0, 0), one out of it.
    public const string shooter = "{\"type\":\"shoot\",\"pivot\":{\"x\":0,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}";
    public const string orbInLine = "{\"type\":\"ball\",\"pivot\":{\"x\":-7,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}";
    const string orbAside = "{\"type\":\"ball\",\"pivot\":{\"x\":0,\"y\":0,\"z\":-7},\"radius\":3.5,\"speed\":0}";

    public static void Level(params string[] items)
    {
        Fixture.Sql("DELETE FROM Levels WHERE level = 'C_1_L_1'");
        if (items.Length > 0) Fixture.Sql("INSERT INTO Levels (level, version, json) VALUES ('C_1_L_1', '1', @p0)", string.Join(",", items));
    }

    public static string UserRow() => string.Join(",", Fixture.Sql("SELECT orbs, played, ad_show, onesignal FROM Users WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier));

    public static void Play(game_cs game)
    {
        Assert.True(Fixture.Until(() => Program.Look().Contains("play button: on")));
        Program.Press("act_PlayLevel");
        Assert.True(Fixture.Until(() => game.state == "game"));
        Program.Wait(1); // the play button's own hiding ends 2.5 s after the press
    }

    static Vector3 Shooter(game_cs game) =>
        game.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectsWithTag("Shoot").Single().transform.position);

    public static void ShootAndFinish(game_cs game)
    {
        Vector3 aim = Shooter(game);
        Program.Click(aim.x, aim.y);
        Assert.True(Fixture.Until(() => game.state == "finish"));
    }

    [Fact]
    public void Start_registers_this_device_then_updates_its_row()
    {
        Fixture.Sql("DELETE FROM Users WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier);
        Fixture.Start();
        Assert.True(Fixture.Until(() => UserRow().StartsWith("0|0|0|")));

        PlayerPrefs.SetInt("colect_C_1_L_3", 2);
        PlayerPrefs.SetInt("total_play", 4);
        PlayerPrefs.SetInt("ad_show", 1);
        PlayerPrefs.SetString("onesignal_id", "player-1");
        Fixture.Start(keepPrefs: true);
        Assert.True(Fixture.Until(() => UserRow() == "2|4|1|player-1"));
    }

    [Fact]
    public void Play_places_the_servers_level_caches_it_and_plays_it_from_the_cache_next_time()
    {
        Level(shooter, orbInLine, orbAside);
        game_cs game = Fixture.Start();
        Play(game);
        Assert.Equal(2, game.Orbs);
        Assert.Equal((1, 2), (GameObject.FindGameObjectsWithTag("Shoot").Length, GameObject.FindGameObjectsWithTag("Ball").Length));
        Assert.All(game.Instance_list, item => Assert.Equal(game.geo_Game.transform, item.transform.parent));
        Assert.Equal(new Vector3(-3.5f, 0, 0), GameObject.FindGameObjectsWithTag("Ball")[0].transform.position);
        Assert.Equal(game.Level_json, PlayerPrefs.GetString("level_C_1_L_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_play"));

        Level();
        Program.Press("btn_Restart");
        game = Fixture.Until(() => Program.game != game) ? Program.game : null;
        Play(game);
        Assert.Equal(2, game.Orbs);
    }

    [Fact]
    public void A_level_the_server_lacks_shows_under_construction_then_the_selection()
    {
        Level();
        game_cs game = Fixture.Start();
        Program.Press("act_PlayLevel");
        Assert.True(Fixture.Until(() => game.underConstruction_obj.activeSelf));
        Assert.True(Fixture.Until(() => !game.underConstruction_obj.activeSelf && game.geo_level_ui.activeSelf));
        Assert.True(Fixture.Until(() => Program.Look().Contains("play button: on")));
        Assert.Equal("menu", game.state);
    }

    [Fact]
    public void Without_a_connection_check_connection_shows_then_the_selection()
    {
        game_cs game = Fixture.Start();
        _server._check_internet_url = "http://127.0.0.1:1/";
        Program.Press("act_PlayLevel");
        Assert.True(Fixture.Until(() => game.CheckConnection_obj.activeSelf));
        Assert.True(Fixture.Until(() => !game.CheckConnection_obj.activeSelf && game.geo_level_ui.activeSelf));
        Assert.True(Fixture.Until(() => Program.Look().Contains("play button: on")));
    }

    [Fact]
    public void A_click_on_a_shooter_fires_a_stone_but_a_swipe_does_not()
    {
        Level(shooter, orbInLine);
        game_cs game = Fixture.Start();
        Play(game);
        Vector3 aim = Shooter(game);
        Program.Swipe(aim.x - 200, aim.y, aim.x, aim.y);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stone"));
        Program.Click(aim.x, aim.y);
        Assert.Single(GameObject.FindGameObjectsWithTag("Stone"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Shoot"));
    }

    [Fact]
    public void Hitting_every_orb_finishes_the_level_with_its_orbs()
    {
        Level(shooter, orbInLine);
        game_cs game = Fixture.Start();
        Assert.True(Fixture.Until(() => UserRow() != ""));
        Play(game);
        ShootAndFinish(game);
        Program.Wait(0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));
        string screen = Program.Look();
        Assert.Contains("- 1 Total Orbs -", screen);
        Assert.Contains("level selected: 1, stars: - * -, masks: 15 0", screen);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stone"));
        Assert.True(Fixture.Until(() => UserRow().StartsWith("0|1|")));
    }

    [Fact]
    public void Out_of_shots_the_orbs_left_are_not_counted_and_the_best_is_kept()
    {
        Level(shooter, orbInLine, orbAside);
        game_cs game = Fixture.Start();
        Play(game);
        ShootAndFinish(game);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));

        PlayerPrefs.SetString("level_C_1_L_1", "{\"Items\":[" + shooter + "," + orbAside + "]}");
        Play(game);
        ShootAndFinish(game);
        Program.Wait(0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));
        Assert.Contains("- 1 Total Orbs -", Program.Look());
    }

    [Fact]
    public void From_the_third_play_an_ad_is_loaded_and_shown_at_the_next_play()
    {
        if (Advertising.IsInterstitialAdReady()) Advertising.ShowInterstitialAd();
        Level(shooter, orbInLine);
        game_cs game = Fixture.Start();
        for (int play = 1; play <= 3; play++)
        {
            Assert.False(Advertising.IsInterstitialAdReady());
            Play(game);
            ShootAndFinish(game);
        }
        Assert.True(Advertising.IsInterstitialAdReady());
        Assert.Equal(1, PlayerPrefs.GetInt("ad_show"));
        Play(game);
        Assert.False(Advertising.IsInterstitialAdReady());
        Assert.Equal(0, PlayerPrefs.GetInt("ad_interval"));
    }
}
