using System;
using System.Collections.Generic;
using MySqlConnector;
using UnityEngine;
using Xunit;

// The engine stand-in's scene and input are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Fixture
{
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
        using var connection = new MySqlConnection("Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=game;Password=game;Database=MagicOrbs");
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
}
