using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using seltenex.server;
using UnityEngine;
using Xunit;

// The engine stand-in's scene and input are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Fixture
{
    /// <summary>The tests' own database beside the game's (stubs/server/start.sh makes both), so that the game's stays as it was.</summary>
    public const string Database = "MagicOrbs_tests";
    static Fixture() => _server._db_name = Database;

    /// <summary>The game in the start's scene, from a clean scene and (unless kept) empty player prefs.</summary>
    public static game_cs Start(float seconds = 2, bool keepPrefs = false)
    {
        Host.Clear();
        if (!keepPrefs) PlayerPrefs.DeleteAll();
        Program.Configure();
        Program.Build();
        Program.Wait(seconds);
        return Program.game;
    }

    /// <summary>Runs frames until done, for at most the given seconds of game time.</summary>
    public static bool Until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; !done() && t < seconds; t += Program.Step) Program.Frame();
        return done();
    }

    public static void SwipeLeft() => Program.Swipe(500, 640, 100, 640);
    public static void SwipeRight() => Program.Swipe(100, 640, 500, 640);

    /// <summary>Runs SQL with the values as @p0, @p1...; each row's columns joined by '|'.</summary>
    public static List<string> Sql(string sql, params object[] values)
    {
        using var connection = new MySqlConnection("Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=game;Password=game;Database=" + Database);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        using MySqlDataReader reader = command.ExecuteReader();
        var rows = new List<string>();
        while (reader.Read())
        {
            var columns = new object[reader.FieldCount];
            reader.GetValues(columns);
            rows.Add(string.Join("|", columns));
        }
        return rows;
    }

    // Chapter 1, level 1 on the server: a shooter at (3.5, 0, 0) facing the origin, an orb in its line at (-3.5, 0, 0), one out of it.
    public const string shooter = "{\"type\":\"shoot\",\"pivot\":{\"x\":0,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}";
    public const string orbInLine = "{\"type\":\"ball\",\"pivot\":{\"x\":-7,\"y\":0,\"z\":0},\"radius\":3.5,\"speed\":0}";
    public const string orbAside = "{\"type\":\"ball\",\"pivot\":{\"x\":0,\"y\":0,\"z\":-7},\"radius\":3.5,\"speed\":0}";

    public static void Level(params string[] items)
    {
        Sql("DELETE FROM Levels WHERE level = 'C_1_L_1'");
        if (items.Length > 0) Sql("INSERT INTO Levels (level, version, json) VALUES ('C_1_L_1', '1', @p0)", string.Join(",", items));
    }

    public static string UserRow() => string.Join(",", Sql("SELECT orbs, played, ad_show, onesignal FROM Users WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier));

    public static void Play(game_cs game)
    {
        Assert.True(Until(() => Program.Look().Contains("play button: on")));
        Program.Press("act_PlayLevel");
        Assert.True(Until(() => game.state == "game"));
        Program.Wait(1); // the play button's own hiding ends 2.5 s after the press
    }

    public static Vector3 Shooter(game_cs game) =>
        game.GetComponent<Camera>().WorldToScreenPoint(GameObject.FindGameObjectsWithTag("Shoot").Single().transform.position);

    public static void ShootAndFinish(game_cs game)
    {
        Vector3 aim = Shooter(game);
        Program.Click(aim.x, aim.y);
        Assert.True(Until(() => game.state == "finish"));
    }
}
