/*
 * Plays chapter 1, level 1 against the test database. Each test writes the server's level row with
 * Fixture.Level, starts the game, drives it with presses, clicks and swipes, and checks tags,
 * player prefs, screen text from Program.Look and the device's Users row. An item's position is
 * its pivot plus its radius along x, so the shooter (pivot 0, radius 3.5) stands at x 3.5 and the
 * in-line orb (pivot −7) at x −3.5. Server work is asynchronous, so checks wait through
 * Fixture.Until.
 */
using System.Linq;
using EasyMobile;
using seltenex.server;
using UnityEngine;
using Xunit;

/// <summary>Playing chapter 1, level 1 from the server stand-in.</summary>
public class PlayTests
{
    [Fact]
    public void Start_registers_this_device_then_updates_its_row()
    {
        // Deleting the device's row makes the start register it anew, with zero orbs, plays and
        // ads.
        Fixture.Sql("DELETE FROM Users WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier);
        Fixture.Start();
        Assert.True(Fixture.Until(() => Fixture.UserRow().StartsWith("0|0|0|")));

        // These prefs feed the row on the next start: 2 collected orbs, 4 plays, an ad flag and a
        // push id.
        PlayerPrefs.SetInt("colect_C_1_L_3", 2);
        PlayerPrefs.SetInt("total_play", 4);
        PlayerPrefs.SetInt("ad_show", 1);
        PlayerPrefs.SetString("onesignal_id", "player-1");
        Fixture.Start(keepPrefs: true);
        Assert.True(Fixture.Until(() => Fixture.UserRow() == "2|4|1|player-1"));
    }

    [Fact]
    public void Play_places_the_servers_level_caches_it_and_plays_it_from_the_cache_next_time()
    {
        Fixture.Level(Fixture.shooter, Fixture.orbInLine, Fixture.orbAside);
        game_cs game = Fixture.Start();
        Fixture.Play(game);
        // Orbs counts only the two orbs, not the shooter.
        Assert.Equal(2, game.Orbs);
        Assert.Equal((1, 2), (GameObject.FindGameObjectsWithTag("Shoot").Length, GameObject.FindGameObjectsWithTag("Ball").Length));
        Assert.All(game.Instance_list, item => Assert.Equal(game.geo_Game.transform, item.transform.parent));
        Assert.Equal(new Vector3(-3.5f, 0, 0), GameObject.FindGameObjectsWithTag("Ball")[0].transform.position);
        // The fetched level json is cached in prefs under level_C_1_L_1.
        Assert.Equal(game.Level_json, PlayerPrefs.GetString("level_C_1_L_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_play"));

        // The server row is removed, so the second play can only come from the cache.
        Fixture.Level();
        Program.Press("btn_Restart");
        game = Fixture.Until(() => Program.game != game) ? Program.game : null;
        Fixture.Play(game);
        Assert.Equal(2, game.Orbs);
    }

    [Fact]
    public void A_level_the_server_lacks_shows_under_construction_then_the_selection()
    {
        Fixture.Level();
        game_cs game = Fixture.Start();
        Program.Press("act_PlayLevel");
        // With no server level, the under-construction panel shows and then gives way to level
        // selection in the "menu" state.
        Assert.True(Fixture.Until(() => game.underConstruction_obj.activeSelf));
        Assert.True(Fixture.Until(() => !game.underConstruction_obj.activeSelf && game.geo_level_ui.activeSelf));
        Assert.True(Fixture.Until(() => Program.Look().Contains("play button: on")));
        Assert.Equal("menu", game.state);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Without_a_connection_or_an_answer_check_connection_shows_then_the_selection(bool connected)
    {
        game_cs game = Fixture.Start();
        // Connected: the server script path gets a suffix, so the request goes unanswered. Not
        // connected: the connection check points at closed port 1.
        if (connected) _server.server_php += ".missing";
        else _server._check_internet_url = "http://127.0.0.1:1/";
        Program.Press("act_PlayLevel");
        Assert.True(Fixture.Until(() => game.CheckConnection_obj.activeSelf));
        Assert.True(Fixture.Until(() => !game.CheckConnection_obj.activeSelf && game.geo_level_ui.activeSelf));
        Assert.True(Fixture.Until(() => Program.Look().Contains("play button: on")));
    }

    [Fact]
    public void A_click_on_a_shooter_fires_a_stone_but_a_swipe_does_not()
    {
        Fixture.Level(Fixture.shooter, Fixture.orbInLine);
        game_cs game = Fixture.Start();
        Fixture.Play(game);
        Vector3 aim = Fixture.Shooter(game);
        // The swipe ends on the shooter, yet it must not fire.
        Program.Swipe(aim.x - 200, aim.y, aim.x, aim.y);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stone"));
        Program.Click(aim.x, aim.y);
        Assert.Single(GameObject.FindGameObjectsWithTag("Stone"));
        // Firing uses up the shooter.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Shoot"));
    }

    [Fact]
    public void Items_circle_their_pivot_at_their_speed_facing_it()
    {
        game_cs game = Fixture.Start(0.1f);
        PlayerPrefs.SetString("json_C_1_L_1", "{\"Items\":[" + Fixture.shooter + ",{\"type\":\"ball\",\"pivot\":{\"x\":1,\"y\":0,\"z\":1},\"radius\":2,\"speed\":1}]}");
        Program.Press("btn_generate_json");
        Transform orb = game.Instance_list[1].transform;
        Vector3 pivot = new Vector3(1, 0, 1), start = orb.position;
        Program.Wait(1);
        Assert.Equal(2, Vector3.Distance(orb.position, pivot), 3);
        Assert.Equal((pivot - orb.position).normalized, orb.forward);
        // Over one second at speed 1 the orb sweeps 1 radian, so the chord is 2 × 2 × sin(0.5) ≈
        // 1.92, checked to one decimal.
        Assert.Equal(4 * System.Math.Sin(0.5), Vector3.Distance(orb.position, start), 1);
    }

    [Fact]
    public void A_stone_bounces_off_a_bounce_item_onto_the_orb_behind_its_shooter()
    {
        // The bounce stands at x −3.5 in the shot's path and the orb at x 14, behind the shooter,
        // so only a rebound collects it.
        Fixture.Level(Fixture.shooter, "{\"type\":\"bounce\",\"pivot\":{\"x\":-7,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}",
            "{\"type\":\"ball\",\"pivot\":{\"x\":10.5,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}");
        game_cs game = Fixture.Start();
        Fixture.Play(game);
        Fixture.ShootAndFinish(game);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));
    }

    [Fact]
    public void Hitting_every_orb_finishes_the_level_with_its_orbs()
    {
        Fixture.Level(Fixture.shooter, Fixture.orbInLine);
        game_cs game = Fixture.Start();
        // Waiting for the row first lets the later check see it updated with a play.
        Assert.True(Fixture.Until(() => Fixture.UserRow() != ""));
        Fixture.Play(game);
        Fixture.ShootAndFinish(game);
        Program.Wait(0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));
        string screen = Program.Look();
        Assert.Contains("- 1 Total Orbs -", screen);
        Assert.Contains("level selected: 1, stars: - * -, masks: 15 0", screen);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stone"));
        Assert.True(Fixture.Until(() => Fixture.UserRow().StartsWith("0|1|")));
    }

    [Fact]
    public void Out_of_shots_the_orbs_left_are_not_counted_and_the_best_is_kept()
    {
        Fixture.Level(Fixture.shooter, Fixture.orbInLine, Fixture.orbAside);
        game_cs game = Fixture.Start();
        Fixture.Play(game);
        Fixture.ShootAndFinish(game);
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));

        // Overwrites the cache with a level whose only orb is off the line, so this shot collects
        // nothing.
        PlayerPrefs.SetString("level_C_1_L_1", "{\"Items\":[" + Fixture.shooter + "," + Fixture.orbAside + "]}");
        Fixture.Play(game);
        Fixture.ShootAndFinish(game);
        Program.Wait(0.1f);
        // The stored best stays at 1 rather than dropping to 0.
        Assert.Equal(1, PlayerPrefs.GetInt("colect_C_1_L_1"));
        Assert.Contains("- 1 Total Orbs -", Program.Look());
    }

    [Fact]
    public void From_the_third_play_an_ad_is_loaded_and_shown_at_the_next_play()
    {
        // Shows any ad left ready by an earlier test, so that the first check starts from none.
        if (Advertising.IsInterstitialAdReady()) Advertising.ShowInterstitialAd();
        Fixture.Level(Fixture.shooter, Fixture.orbInLine);
        game_cs game = Fixture.Start();
        for (int play = 1; play <= 3; play++)
        {
            Assert.False(Advertising.IsInterstitialAdReady());
            Fixture.Play(game);
            Fixture.ShootAndFinish(game);
        }
        Assert.True(Advertising.IsInterstitialAdReady());
        Assert.Equal(1, PlayerPrefs.GetInt("ad_show"));
        Fixture.Play(game);
        // The ad loaded after the third finish is shown at the fourth play, and ad_interval is
        // reset to 0.
        Assert.False(Advertising.IsInterstitialAdReady());
        Assert.Equal(0, PlayerPrefs.GetInt("ad_interval"));
    }
}
