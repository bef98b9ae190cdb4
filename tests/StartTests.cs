/*
 * Drives the start screen through saved PlayerPrefs and simulated swipes, then checks the current
 * chapter and level and the text reported by Program.Look. Each test reflects how stored orb
 * counts set the total shown and decide whether chapter 2 can be played.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_restores_the_saved_chapter_and_level_and_shows_the_selection()
    {
        // Prefs are wiped and then filled by hand, so keepPrefs: true presumably stops Start from
        // discarding them.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("ctr", 1);
        PlayerPrefs.SetInt("lvl", 3);
        PlayerPrefs.SetInt("colect_C_1_L_1", 2);
        PlayerPrefs.SetInt("colect_C_2_L_5", 1);
        Fixture.Start(keepPrefs: true);
        string screen = Program.Look();
        // The total is summed across chapters: 2 orbs in chapter 1 plus 1 in chapter 2 gives 3.
        Assert.Contains("- 3 Total Orbs -", screen);
        Assert.Contains("- Chapter 1 -", screen);
        Assert.Contains("level selected: 3", screen);
        Assert.Contains("play button: on", screen);
    }

    [Fact]
    public void Swipes_step_through_the_levels_and_chapters()
    {
        game_cs game = Fixture.Start(0.1f);
        Fixture.SwipeRight();
        Assert.Equal((1, 1), (game.Chapter, game.Level));
        PlayerPrefs.SetString("level_C_1_L_2", "{\"Items\":[]}");
        PlayerPrefs.SetInt("colect_C_1_L_2", 2);
        Fixture.SwipeLeft();
        Program.Wait(1);
        Assert.Contains("level selected: 2, stars: * - *, masks: 0 30 0 0 0 0 0", Program.Look());
        Fixture.SwipeRight();
        Assert.Equal((1, 1), (game.Chapter, game.Level));

        // With 15 orbs in chapter 1, a left swipe from level 7 crosses into chapter 2 at level 1,
        // and a right swipe returns to level 7.
        PlayerPrefs.SetInt("colect_C_1_L_1", 15);
        game.Level = 7;
        Fixture.SwipeLeft();
        Assert.Equal((2, 1), (game.Chapter, game.Level));
        Fixture.SwipeRight();
        Assert.Equal((1, 7), (game.Chapter, game.Level));
    }

    [Fact]
    public void Chapter_two_stays_locked_below_fifteen_orbs()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("lvl", 7);
        // At 14 orbs, one short of the 15 needed, two left swipes still leave the game at chapter
        // 2 level 1, with the lock notice shown and play off.
        PlayerPrefs.SetInt("colect_C_1_L_1", 14);
        game_cs game = Fixture.Start(keepPrefs: true);
        Fixture.SwipeLeft();
        Fixture.SwipeLeft();
        Program.Wait(2);
        string screen = Program.Look();
        Assert.Equal((2, 1), (game.Chapter, game.Level));
        Assert.Contains("- 15 ORBS - ", screen);
        Assert.Contains("play button: off", screen);

        // One more orb brings chapter 1 to 15; swiping away and back makes the screen update, and
        // the lock notice disappears.
        PlayerPrefs.SetInt("colect_C_1_L_2", 1);
        Fixture.SwipeRight();
        Fixture.SwipeLeft();
        screen = Program.Look();
        Assert.DoesNotContain("ORBS", screen);
        Assert.Contains("play button: on", screen);
    }
}
