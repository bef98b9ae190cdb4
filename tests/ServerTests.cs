/*
 * Exercises the library's insert, select, update and delete calls, the reachability check and the
 * image upload against a live server, then confirms each effect by reading the database or
 * downloading the stored file. Each call answers through delegates, so every test waits on
 * Fixture.Until for a callback to set a local before asserting. The constructor reseeds two known
 * rows before each test, and several tests count how often the matching static event fires during
 * one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using seltenex.server;
using UnityEngine;
using Xunit;

/// <summary>The library's database calls against the server stand-in (stubs/server/start.sh).</summary>
public class ServerTests
{
    public ServerTests()
    {
        Host.Clear();
        Program.Configure();
        // Clears every row whose device_id starts with "lib-" and then inserts two, so each test
        // starts from lib-a with 2 orbs and lib-b with 1.
        Fixture.Sql("DELETE FROM Users WHERE device_id LIKE 'lib-%'");
        Fixture.Sql("INSERT INTO Users (device_id, orbs) VALUES ('lib-a', 2), ('lib-b', 1)");
    }

    [Fact]
    public void Insert_adds_the_row_whole_and_raises_its_event()
    {
        string answer = null;
        int events = 0;
        _events._delegate count = () => events++;
        _events._insert_complete += count;
        // The device_id holds an apostrophe and a backslash, and the later read must return it
        // unchanged, so quoting on the way to the server must not alter either character.
        _insert.insert("Users", new string[,] { { "device_id", "lib-it's \\ here" }, { "orbs", "4" } }, json => answer = json, json => answer = "failed");
        Fixture.Until(() => answer != null);
        _events._insert_complete -= count;
        Assert.NotEqual("failed", answer);
        Assert.Equal(1, events);
        // Fixture.Sql returns one string per row with columns joined by "|"; played is not part of
        // the insert, so the row is expected to show 0 for it.
        Assert.Equal(new[] { "4|0" }, Fixture.Sql("SELECT orbs, played FROM Users WHERE device_id = @p0", "lib-it's \\ here"));
    }

    [Fact]
    public void Select_answers_the_rows_asked_for_in_order_and_raises_its_event()
    {
        string answer = null;
        int events = 0;
        _events._delegate count = () => events++;
        _events._select_complete += count;
        // The "?" in the condition is bound to the trailing "lib-%" argument, and ordering by orbs
        // ascending puts lib-b (1) before lib-a (2).
        _select.select("Users", new[] { "device_id", "orbs" }, " WHERE device_id LIKE ?", "orbs", "ASC", json => answer = json, json => answer = "failed", "lib-%");
        Fixture.Until(() => answer != null);
        _events._select_complete -= count;
        Assert.Equal(1, events);
        Assert.Equal(new[] { "lib-b", "lib-a" }, _data._json_array_item(answer, "device_id"));
        // Each JSON item carries orbs as a string, such as "1", not as a number.
        Assert.Equal(new[] { "{\"device_id\":\"lib-b\",\"orbs\":\"1\"}", "{\"device_id\":\"lib-a\",\"orbs\":\"2\"}" }, _data._json_array(answer));
    }

    [Fact]
    public void Update_changes_the_rows_its_condition_names_and_raises_its_event()
    {
        bool done = false;
        int events = 0;
        _events._delegate count = () => events++;
        _events._update_complete += count;
        // Only lib-a matches the bound condition, so lib-b keeps 1 orb and an empty onesignal, and
        // the apostrophe in "x'y" must survive the update.
        _update.update("Users", new string[,] { { "orbs", "7" }, { "onesignal", "x'y" } }, "WHERE device_id = ?", () => done = true, null, "lib-a");
        Fixture.Until(() => done);
        _events._update_complete -= count;
        Assert.Equal(1, events);
        Assert.Equal(new[] { "lib-a|7|x'y", "lib-b|1|" }, Fixture.Sql("SELECT device_id, orbs, onesignal FROM Users WHERE device_id LIKE @p0 ORDER BY device_id", "lib-%"));
    }

    [Fact]
    public void Delete_removes_the_rows_its_condition_names_and_raises_its_event()
    {
        bool done = false;
        int events = 0;
        _events._delegate count = () => events++;
        _events._delete_complete += count;
        _delete.delete("Users", "WHERE device_id = ?", () => done = true, null, "lib-a");
        Fixture.Until(() => done);
        _events._delete_complete -= count;
        Assert.Equal(1, events);
        Assert.Equal(new[] { "lib-b" }, Fixture.Sql("SELECT device_id FROM Users WHERE device_id LIKE @p0", "lib-%"));
    }

    [Fact]
    public void An_sql_error_reaches_each_fail_delegate_and_no_complete_one()
    {
        var calls = new List<string>();
        // All four calls target a table that does not exist, so each should call only its fail
        // delegate.
        _insert.insert("NoTable", new string[,] { { "a", "b" } }, json => calls.Add("insert done"), json => calls.Add("insert failed"));
        _select.select("NoTable", new[] { "a" }, "", "", "", json => calls.Add("select done"), json => calls.Add("select failed"));
        _update.update("NoTable", new string[,] { { "a", "b" } }, "", () => calls.Add("update done"), () => calls.Add("update failed"));
        _delete.delete("NoTable", "", () => calls.Add("delete done"), () => calls.Add("delete failed"));
        Fixture.Until(() => calls.Count == 4);
        // The extra wait after four callbacks gives any stray complete delegate time to add a
        // fifth entry, which would break the equality below.
        Program.Wait(0.2f);
        // The callbacks can arrive in any order, so the list is sorted before it is compared.
        Assert.Equal(new[] { "delete failed", "insert failed", "select failed", "update failed" }, calls.OrderBy(c => c));
    }

    [Fact]
    public void Check_answers_whether_the_server_can_be_reached()
    {
        bool? connected = null;
        _check_internet.check(c => connected = c);
        Fixture.Until(() => connected != null);
        Assert.True(connected);

        connected = null;
        // Port 1 on the loopback address is expected to refuse the connection, so the check must
        // report false.
        _server._check_internet_url = "http://127.0.0.1:1/";
        _check_internet.check(c => connected = c);
        Fixture.Until(() => connected != null);
        Assert.False(connected);
    }

    [Fact]
    public void Upload_stores_the_image_as_a_256_square_jpeg()
    {
        var texture = new Texture2D(300, 200);
        // Pixel i lies in column i % 300, so the left 150 columns are red and the right 150 are
        // blue.
        texture.SetPixels(Enumerable.Range(0, 300 * 200).Select(i => i % 300 < 150 ? Color.red : Color.blue).ToArray());
        string name = "test_" + Guid.NewGuid().ToString("N") + ".jpg";
        bool? done = null;
        _image_upload.upload(texture, name, () => done = true, () => done = false);
        Fixture.Until(() => done != null);
        Assert.True(done);
        byte[] jpeg = new System.Net.Http.HttpClient().GetByteArrayAsync(_server._upload_image_php_path.Replace("upload_image.php", "uploads/" + name)).Result;
        // Finds the JPEG SOF0 marker 0xFF 0xC0; starting at index 2 skips the start marker, and
        // the range stops early enough that reading frame + 8 stays inside the array.
        int frame = Enumerable.Range(2, jpeg.Length - 10).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
        Assert.Equal((0xFF, 0xD8), (jpeg[0], jpeg[1]));
        // In SOF0 the height sits at marker offset 5 and the width at offset 7, each big-endian,
        // so this tuple is width then height, both expected to be 256.
        Assert.Equal((256, 256), (jpeg[frame + 7] << 8 | jpeg[frame + 8], jpeg[frame + 5] << 8 | jpeg[frame + 6]));
    }
}
