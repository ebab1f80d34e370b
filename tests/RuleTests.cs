/*
 * Tests the game's rules through the Game helpers, in several steps. Each test launches the game
 * with prefs written as "Key=Value" strings, drives it with Play command strings such as "tap",
 * "collide", "click" and "wait", then asserts on scene objects, stored prefs, shown text or the
 * output Play returns.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Game;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests
{
    [Fact]
    public void The_camera_steps_by_each_pair_of_bar_turns_and_an_unknown_pair_only_re_rotates()
    {
        Launch();
        CameraController camera = Get<CameraController>();
        // h is half of w. A pair with the same turn steps a full w along one axis, a quarter-turn
        // pair steps h along both axes, and the unlisted pair (0, 180) gives no step. For example,
        // 90 to 180 moves (-2, 0, 2).
        const float w = 4, h = 2;
        var steps = new (float from, float to, Vector3 step)[]
        {
            (0, 0, new Vector3(0, 0, -w)), (0, 270, new Vector3(h, 0, -h)), (0, 90, new Vector3(-h, 0, -h)),
            (90, 90, new Vector3(-w, 0, 0)), (90, 180, new Vector3(-h, 0, h)), (90, 0, new Vector3(-h, 0, -h)),
            (180, 180, new Vector3(0, 0, w)), (180, 90, new Vector3(-h, 0, h)), (180, 270, new Vector3(h, 0, h)),
            (270, 270, new Vector3(w, 0, 0)), (270, 0, new Vector3(h, 0, -h)), (270, 180, new Vector3(h, 0, h)),
            (0, 180, Vector3.zero),
        };
        foreach (var (from, to, step) in steps)
        {
            // start is read again for each row, so the steps add up and each row is checked from
            // where the previous row left the camera.
            Vector3 start = camera.transform.position;
            // Setting the yaw to 90 first lets the check of 45 show a re-rotation even for the
            // zero-step pair.
            camera.transform.eulerAngles = new Vector3(30, 90, 0);
            camera.MoveCameraForNextLevel(from, to, w);
            // The target is set at once on the call, before the camera has moved, and the wait
            // shows the camera reaches it.
            Assert.Equal(start + step, camera.LatestCameraPositionBeforeNextLevel);
            Play("wait 0.6");
            Assert.Equal(start + step, camera.transform.position);
            Assert.Equal(new Vector3(30, 45, 0), camera.transform.eulerAngles);
        }
    }

    [Fact]
    public void The_perfect_window_and_the_off_bar_footprint_hold_on_both_bar_axes()
    {
        // Bars 0 and 1 are turned 0 (their width along x), bars 2 and 3 are turned 270 (along z).
        foreach (int bar in new[] { 0, 2 })
        {
            // The offset runs along the bar's width, the only axis the two bar turns differ on.
            Vector3 axis = bar == 0 ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1);
            Launch("TutorialDone=1");
            Play(Start, Levels(bar), "tap 375 667");
            // An offset of 0.13 still counts as perfect and -0.15 does not, so the perfect window
            // ends between them.
            BridgeController block = PlaceBlock(bar, axis * 0.13f);
            Play($"collide Bridge(Clone) Bar{bar}/Bar", "wait 1.3");
            Assert.True(block.IsPerfectOn());

            // Hitting the car and tapping releases the next block, which is checked on the next
            // bar.
            Play("collide Bridge(Clone) Car", "wait 0.7", "tap 375 667");
            block = PlaceBlock(bar + 1, axis * -0.15f);
            Play($"collide Bridge(Clone) Bar{bar + 1}/Bar", "wait 1.3");
            Assert.False(block.IsPerfectOn());

            // The bar is 3 wide and the block 2: at 2.4 from the centre they still overlap.
            block = PlaceBlock(bar + 1, axis * 2.4f);
            // Half the bar plus half the block is 2.5, so 2.4 overlaps and -2.6 falls off. The
            // warning sign appears only in the off case.
            Assert.False(block.CheckIfBridgeFallOutsideBar());
            Assert.Null(Find("WarningSign(Clone)"));
            block = PlaceBlock(bar + 1, axis * -2.6f);
            Assert.True(block.CheckIfBridgeFallOutsideBar());
            Assert.NotNull(Find("WarningSign(Clone)"));
        }
    }

    /// <summary>
    /// Keeps the block's height and centres it on the bar in x and z before the offset is added.
    /// </summary>
    static BridgeController PlaceBlock(int bar, Vector3 offset)
    {
        BridgeController block = Find("Bridge(Clone)").GetComponent<BridgeController>();
        Vector3 centre = Find($"Bar{bar}/Bar").transform.position;
        block.transform.position = new Vector3(centre.x, block.transform.position.y, centre.z) + offset;
        return block;
    }

    /// <summary>
    /// Returns the visible banners in the order of this list, not in the order they appeared.
    /// </summary>
    static string[] Banners(bool evenGames, params string[] prefs)
    {
        Launch(prefs);
        if (evenGames) FlowSingleton.flowInstance.NumberOfGamePlayed = 1;
        // With a best score of 0, a scoring run sets a new best, which the polaroid case needs.
        Play(prefs.Contains("BestScore=0") ? Run(1) : EmptyRun);
        return new[] { "polaroid", "bannerCoinFrenzy", "bannerEarnCoins", "bannerUnlockChest", "bannerCoinFrenzyTimer", "bannerCoinsToGo" }
            .Where(n => Find(n) != null && Session.Visible(Find(n))).ToArray();
    }

    [Fact]
    public void Reward_banners_follow_their_priority()
    {
        // A new best shows only the polaroid and no other banner.
        Assert.Equal(new[] { "polaroid" }, Banners(true, "TutorialDone=1", "Coin=250", "BestScore=0"));
        Assert.Equal(new[] { "bannerCoinFrenzy", "bannerUnlockChest" }, Banners(true, "TutorialDone=1", "Coin=250"));
        Assert.Equal(new[] { "bannerEarnCoins", "bannerUnlockChest" }, Banners(true, "TutorialDone=1", "Coin=250", NoFrenzy));
        // The video is offered only on every second game.
        Assert.Equal(new[] { "bannerUnlockChest" }, Banners(false, "TutorialDone=1", "Coin=250", NoFrenzy));
        // 199 coins shows coins-to-go where 250 shows the chest unlock.
        Assert.Equal(new[] { "bannerCoinFrenzy", "bannerCoinsToGo" }, Banners(true, "TutorialDone=1", "Coin=199"));
    }

    [Fact]
    public void The_frenzy_cooldown_grows_with_each_frenzy_and_reminders_start_from_the_third()
    {
        // Each row gives the earlier frenzy count, the expected seconds left with 5 seconds of
        // slack, and the timer text.
        foreach (var (before, seconds, timer) in new[] { (1, 610, "10m"), (2, 3059, "50m"), (3, 18059, "05h 00m") })
        {
            Launch("TutorialDone=1", "WaitUntilTime=0", $"HowManyFrenzy={before}");
            Play(EmptyRun, "click Canvas CoinFrenzy", "wait 13");
            // WaitUntilTime is kept as a file-time number in a string.
            TimeSpan left = DateTime.FromFileTime(long.Parse(PlayerPrefs.GetString("WaitUntilTime"))) - DateTime.Now;
            Assert.InRange(left.TotalSeconds, seconds - 5, seconds);
            Assert.Equal("COIN FRENZY IN " + timer, Shown("bannerCoinFrenzyTimerText"));
            // Two reminders are scheduled only when at least two frenzies came before.
            Assert.Equal(before >= 2 ? 2 : 0, UM_NotificationController.Instance.Scheduled.Count);
        }
    }

    [Fact]
    public void An_interstitial_shows_once_the_skipped_game_overs_reach_the_interval_and_an_ad_is_ready()
    {
        const string again = "click GameManager Restart\nwait 0.5\n" + EmptyRun;
        Launch("TutorialDone=1", NoFrenzy);
        // No ad is ready, so the first game over shows none. Once an ad is ready the next shows
        // one, the next two skip it, and the one after shows it again.
        Advertisement.ready = false;
        Assert.DoesNotContain("interstitial", Play(EmptyRun));
        Advertisement.ready = true;
        Assert.Contains("interstitial", Play(again));
        Assert.DoesNotContain("interstitial", Play(again, again));
        Assert.Contains("interstitial", Play(again));
    }

    [Fact]
    public void A_progress_label_one_point_short_keeps_its_count_and_the_run_ends_on_the_menu()
    {
        Launch("TutorialDone=1", "CarProgress0=5", "CrownProgress0=1", "BestScore=50", NoFrenzy);
        Play(Run(3));
        Assert.Equal(9, Pref("CarProgress0"));
        Assert.Equal("1 UNTIL SILVER EDITION", Shown("carProgressLabel"));
        Assert.Equal("1 UNTIL CROWN", Shown("crownProgressLabel"));
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
    }

    [Fact]
    public void With_the_gold_edition_and_the_gold_crown_a_run_still_shows_its_banners_and_the_menu()
    {
        // With both rewards at their top level, the car progress label is hidden, yet the banners
        // and the menu still appear.
        Launch("TutorialDone=1", "CarLevel0=2", "CarSelectedLevel0=2", "CrownLevel0=3", "CarProgress0=12", "CrownProgress0=7", "BestScore=50");
        Play(Run(1));
        Assert.Null(Shown("carProgressLabel"));
        Assert.NotNull(Shown("bannerCoinFrenzyText"));
        Assert.Equal("199 COINS TO GO", Shown("bannerCoinsToGoText"));
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
    }
}
