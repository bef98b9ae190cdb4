/*
 * Drives the level editor and maintenance buttons through Program.Press on a scene that
 * Fixture.Start builds, then checks the game's item lists, tags, state strings and player prefs,
 * and for the upload the Levels table in the test database. Fixture.Start deletes all player prefs
 * unless keepPrefs is passed, so tests that need prefs set them after starting or pass keepPrefs.
 * The key json_C_1_L_1 is both where save writes and where generate reads. Types lists each live
 * instance's _item type.
 */
using System.Linq;
using seltenex.server;
using UnityEngine;
using Xunit;

/// <summary>The level editor's buttons and the maintenance buttons, pressed in the start's scene.</summary>
public class EditorTests
{
    /// <summary>
    /// Entries that compare equal to null, such as items destroyed after being listed, are skipped
    /// before their _item type is read.
    /// </summary>
    static string[] Types(game_cs game) => game.Instance_list.Where(o => o != null).Select(o => o.GetComponent<_item>().type).ToArray();

    [Fact]
    public void Open_editor_shows_the_editor_and_holds_the_finish_until_closed()
    {
        game_cs game = Fixture.Start();
        Program.Press("btn_open_editor");
        // Two seconds of game time let the editor finish opening before its panels are checked.
        Program.Wait(2);
        Assert.True(game.editor_ui.activeSelf && game.editor_grid.activeSelf);
        // While the editor is open, the level selection panel and the play button are expected to
        // be hidden.
        Assert.False(game.geo_level_ui.activeSelf || game.obj_Play_btn.activeSelf);

        // Seeds a one-shooter level under the key generate reads, so that generate can reach the
        // "game" state while the editor is still open.
        PlayerPrefs.SetString("json_C_1_L_1", "{\"Items\":[{\"type\":\"shoot\"}]}");
        Program.Press("btn_generate_json");
        Program.Wait(0.5f);
        Assert.Equal("game", game.state);
        // A second press on the same button closes the editor, and the test expects the state to
        // move from "game" to "finish" only then.
        Program.Press("btn_open_editor");
        Program.Wait(0.1f);
        Assert.False(game.editor_ui.activeSelf || game.editor_grid.activeSelf);
        Assert.Equal("finish", game.state);
    }

    [Fact]
    public void Add_item_places_shooters_orbs_and_bounces_and_nothing_else()
    {
        game_cs game = Fixture.Start(0.1f);
        // "rock" is not placeable: only the first three types reach item_edits_list, in press
        // order.
        foreach (string type in new[] { "shoot", "ball", "bounce", "rock" }) Program.Press("btn_add_item_edit", type);
        Assert.Equal(new[] { "shoot", "ball", "bounce" }, game.item_edits_list.Select(o => o.GetComponent<_item>().type));
        // Bounces stay untagged, so the tag lookups in later tests count only shooters and orbs.
        Assert.Equal(new[] { "Shoot", "Ball", "Untagged" }, game.item_edits_list.Select(o => o.tag));
        Assert.All(game.item_edits_list, o => Assert.Equal(game.geo_Game.transform, o.transform.parent));
    }

    [Fact]
    public void Remove_takes_away_the_last_item_added_and_then_nothing()
    {
        game_cs game = Fixture.Start(0.1f);
        Program.Press("btn_add_item_edit", "ball");
        Program.Press("btn_add_item_edit", "shoot");
        // Remove takes the shooter, the last one added, and leaves the orb.
        Program.Press("btn_remove_bal_edit");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Shoot"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Ball"));
        // The third press runs on an empty list and must leave it empty without throwing.
        Program.Press("btn_remove_bal_edit");
        Program.Press("btn_remove_bal_edit");
        Assert.Empty(game.item_edits_list);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ball"));
    }

    [Fact]
    public void Save_stores_the_items_left_as_valid_json()
    {
        game_cs game = Fixture.Start(0.1f);
        Program.Press("btn_add_item_edit", "ball");
        // Clearing here keeps the orb added before it out of the saved level.
        Program.Press("btn_clear_level");
        Program.Press("btn_add_item_edit", "shoot");
        Program.Press("btn_add_item_edit", "bounce");
        // Drops the bounce, the last one added, so only the shooter is saved.
        Program.Press("btn_remove_bal_edit");
        Program.Press("btn_save_level");
        string saved = PlayerPrefs.GetString("json_C_1_L_1");
        Assert.Equal(new[] { "shoot" }, _data._json_array_item(saved, "type"));
        // The saved string is each remaining item's current_json inside {"Items":[...]}. Index 1
        // holds the shooter, so the test expects the cleared orb's entry to still fill index 0.
        Assert.Equal("{\"Items\":[" + game.item_edits_list[1].GetComponent<Ball_cs>().current_json + "]}", saved);
    }

    [Fact]
    public void Generate_plays_the_saved_level_and_nothing_when_none_is_saved()
    {
        game_cs game = Fixture.Start(0.1f);
        Program.Press("btn_generate_json");
        Assert.Equal("menu", game.state);
        // With nothing saved under the key, generate stays in "menu" and places nothing.
        Assert.Empty(game.Instance_list);
        PlayerPrefs.SetString("json_C_1_L_1", "{\"Items\":[{\"type\":\"ball\",\"radius\":2},{\"type\":\"shoot\"}]}");
        Program.Press("btn_generate_json");
        Assert.Equal("game", game.state);
        Assert.Equal(new[] { "ball", "shoot" }, Types(game));
        // The orb has radius 2 and no pivot, so the test expects it 2 units from the world origin,
        // to three decimals.
        Assert.Equal(2, game.Instance_list[0].transform.position.magnitude, 3);
    }

    [Fact]
    public void Clear_removes_every_placed_item()
    {
        game_cs game = Fixture.Start(0.1f);
        Program.Press("btn_add_item_edit", "ball");
        Program.Press("btn_add_item_edit", "shoot");
        Program.Press("btn_clear_level");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Ball").Concat(GameObject.FindGameObjectsWithTag("Shoot")));
    }

    [Fact]
    public void Update_level_adds_a_levels_row_that_a_new_device_plays_back()
    {
        // With no items, Fixture.Level only deletes the server's C_1_L_1 row, so the upload
        // produces the only row.
        Fixture.Level();
        game_cs game = Fixture.Start();
        Program.Press("btn_add_item_edit", "ball");
        Program.Press("btn_add_item_edit", "shoot");
        Program.Press("btn_add_item_edit", "bounce");
        Program.Press("btn_remove_bal_edit");
        // After the bounce is removed, the first two entries are the orb and the shooter, the
        // items the upload should carry.
        string[] placed = game.item_edits_list.Take(2).Select(o => o.GetComponent<Ball_cs>().current_json).ToArray();
        Program.Press("btn_update_level");
        // The upload is asynchronous; Until runs frames for up to ten seconds of game time until
        // the row appears.
        Assert.True(Fixture.Until(() => Fixture.Sql("SELECT json FROM Levels WHERE level = 'C_1_L_1'").Count == 1));
        // The server column holds the items' json joined by commas, without the Items wrapper,
        // which is the shape Fixture.Level writes.
        Assert.Equal(string.Join(",", placed), Fixture.Sql("SELECT json FROM Levels WHERE level = 'C_1_L_1'")[0]);
        Assert.Matches(@"^\d{8}-\d{6}$", Fixture.Sql("SELECT version FROM Levels WHERE level = 'C_1_L_1'")[0]);

        // Deleting all prefs removes any cached level, so the restarted game has to fetch the
        // level from the server, as a fresh device would.
        PlayerPrefs.DeleteAll();
        Program.Press("btn_Restart");
        Fixture.Until(() => Program.game != game);
        Fixture.Play(Program.game);
        Assert.Equal(placed, Program.game.Instance_list.Select(o => o.GetComponent<Ball_cs>().current_json));
    }

    [Fact]
    public void Restart_player_data_forgets_everything()
    {
        PlayerPrefs.DeleteAll();
        // Prefs are seeded before the start and kept, so the first start reads chapter 2 from
        // "ctr".
        PlayerPrefs.SetInt("ctr", 2);
        PlayerPrefs.SetInt("lvl", 4);
        PlayerPrefs.SetInt("colect_C_1_L_1", 3);
        Assert.Equal(2, Fixture.Start(0.1f, keepPrefs: true).Chapter);
        Program.Press("btn_restart_player_data");
        // After the reset, "ctr" reads as absent (default -1) and onesignal_id as empty.
        Assert.Equal((-1, ""), (PlayerPrefs.GetInt("ctr", -1), PlayerPrefs.GetString("onesignal_id")));
        game_cs game = Fixture.Start(0.1f, keepPrefs: true);
        // A start on the reset prefs falls back to chapter 1, level 1 and zero stars.
        Assert.Equal((1, 1, 0), (game.Chapter, game.Level, game.total_stars));
    }

    [Fact]
    public void Restart_builds_the_scene_again_on_the_saved_level()
    {
        game_cs game = Fixture.Start(0.1f);
        // Set after the start so that only the restart reads it.
        PlayerPrefs.SetInt("lvl", 5);
        Program.Press("btn_Restart");
        Assert.True(Fixture.Until(() => Program.game != game));
        Program.Wait(0.1f);
        // The old game_cs has been destroyed, so it compares equal to null, and only the new one
        // remains in the scene.
        Assert.True(game == null);
        Assert.Single(Object.FindObjectsOfType<game_cs>());
        Assert.Equal((1, 5), (Program.game.Chapter, Program.game.Level));
    }
}
