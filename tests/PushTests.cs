/*
 * Checks the push component on the game object against the service, whose OneSignal.delivered list
 * records each posted notification as a dictionary. Printed swaps Console.Out for a StringWriter
 * around an action and restores it in finally, even when the action throws, so the tests can read
 * the component's log lines. A German culture during the send checks that send_after is written in
 * a fixed format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using seltenex.onesignal;
using UnityEngine;
using Xunit;

/// <summary>Push notifications through the push service stand-in, for this one device.</summary>
public class PushTests
{
    static string Printed(Action act)
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { act(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    [Fact]
    public void Start_copies_the_subscription_state_and_keeps_the_first_player_id()
    {
        var push = Fixture.Start(0.2f).GetComponent<_onesignal_object>();
        // After 0.2 s the component holds the subscription state and a push token, and stores its
        // player id in prefs.
        Assert.True(push._hasPrompted && push._subscribed && push._userSubscriptionSetting);
        Assert.Equal(OSNotificationPermission.Authorized, push._status);
        Assert.NotEmpty(push._pushToken);
        Assert.Equal(push._userId, PlayerPrefs.GetString("onesignal_id"));

        // An id already in prefs is kept, even though the service hands out a new one.
        PlayerPrefs.SetString("onesignal_id", "earlier-id");
        push = Fixture.Start(0.2f, keepPrefs: true).GetComponent<_onesignal_object>();
        Assert.NotEqual("earlier-id", push._userId);
        Assert.Equal("earlier-id", PlayerPrefs.GetString("onesignal_id"));
    }

    [Fact]
    public void Send_posts_to_the_player_and_reports_whether_it_was_sent()
    {
        var push = Fixture.Start(0.2f).GetComponent<_onesignal_object>();
        OneSignal.delivered.Clear();
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The send is due 60 s ahead; starting the window at 59 s allows for time passing before
        // the call.
        DateTime before = DateTime.UtcNow.AddSeconds(59);
        string printed = Printed(() => push.SendNotification(push._userId, "Come back", "level 3", 60));
        CultureInfo.CurrentCulture = culture;
        Dictionary<string, object> sent = OneSignal.delivered.Single();
        Assert.Equal("Come back", ((Dictionary<string, string>)sent["contents"])["en"]);
        Assert.Equal(new[] { push._userId }, (List<string>)sent["include_player_ids"]);
        // The timestamp must parse with the invariant culture despite the German culture in effect
        // at the send.
        DateTime sendAfter = DateTime.ParseExact((string)sent["send_after"], "yyyy-MM-dd HH:mm:ss 'GMT'zzz", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        Assert.InRange(sendAfter, before, DateTime.UtcNow.AddSeconds(60));
        Assert.Equal("level 3", ((Dictionary<string, object>)sent["data"])["data"]);
        Assert.Contains("[push] received: Come back", printed);
        Assert.EndsWith("notification sent" + Environment.NewLine, printed);

        // A player id the service doesn't know delivers nothing and logs "notification fail".
        printed = Printed(() => push.SendNotification("someone-else", "Hello", "x"));
        Assert.Single(OneSignal.delivered);
        Assert.EndsWith("notification fail" + Environment.NewLine, printed);
    }

    [Fact]
    public void The_static_send_forwards_to_the_same_call()
    {
        var push = Fixture.Start(0.2f).GetComponent<_onesignal_object>();
        OneSignal.delivered.Clear();
        string printed = Printed(() => _onesignal._send_notification(push._userId, "Hi", "d"));
        Assert.Equal("Hi", ((Dictionary<string, string>)OneSignal.delivered.Single()["contents"])["en"]);
        Assert.Contains("notification sent", printed);
    }

    [Fact]
    public void The_users_row_carries_the_player_id_from_the_second_start_and_after_a_level()
    {
        Fixture.Sql("DELETE FROM Users WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier);
        Fixture.Start();
        Assert.True(Fixture.Until(() => Fixture.UserRow() != ""));
        string id = PlayerPrefs.GetString("onesignal_id");
        // Blanks the stored id so that only the second start can write it back.
        Fixture.Sql("UPDATE Users SET onesignal = '' WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier);
        game_cs game = Fixture.Start(keepPrefs: true);
        Assert.True(Fixture.Until(() => Fixture.UserRow().EndsWith("|" + id)));

        Fixture.Level(Fixture.shooter, Fixture.orbInLine);
        // Blanked again, so that only finishing the level can restore it.
        Fixture.Sql("UPDATE Users SET onesignal = '' WHERE device_id = @p0", SystemInfo.deviceUniqueIdentifier);
        Fixture.Play(game);
        Fixture.ShootAndFinish(game);
        Assert.True(Fixture.Until(() => Fixture.UserRow().EndsWith("|" + id)));
    }
}
