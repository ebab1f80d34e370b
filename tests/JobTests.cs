/*
 * Drives the example scene through each job of the game and checks what the player would see and
 * what gets saved. Each test calls Launch with saved preferences written as key=value text, then
 * Play with text commands (wait seconds, tap at a screen point, collide or leave two objects,
 * click a method on an object, orient the device), and reads the outcome through Shown, Any, Find,
 * Pref and Get. Sounds show up as "[sound]" lines in the text Play returns, which is how the tests
 * check audio. A second Launch inside one test starts over from its own preferences, as the coin
 * and tutorial tests rely on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>One short test for each job of the game, through the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void Title_enters_with_delays_on_the_first_load_only_and_shows_the_car_edition()
    {
        Launch("CarSelectedLevel0=2");
        // At 0.3 s the first load's entry delay has not run out, so the title row is still at zero
        // scale.
        Play("wait 0.3");
        Assert.Equal(Vector3.zero, Any("TitleFirstRowUI").transform.localScale);
        Play("wait 1");
        Assert.Equal(Vector3.one, Any("TitleFirstRowUI").transform.localScale);
        // A saved CarSelectedLevel0 of 2 shows the "gold carSedan" sprite on the car button.
        Assert.Equal("gold carSedan", Any("CarButtonImage").GetComponent<Image>().sprite.name);

        // Restart reloads the scene; 0.4 s later the row is already full size, so later loads skip
        // the delay that held it at zero above.
        Play("click GameManager Restart", "wait 0.4");
        Assert.Equal(Vector3.one, Any("TitleFirstRowUI").transform.localScale);
    }

    [Fact]
    public void Play_hides_the_title_shows_the_score_multiplier_and_coins_and_counts_the_game()
    {
        // With the tutorial done and seven saved coins, Start leads straight into play and the
        // coin label shows the saved count.
        Launch("TutorialDone=1", "Coin=7");
        Play(Start);
        Assert.Null(Shown("MainPlayButton"));
        Assert.Equal("0", Shown("ScoreTMP"));
        Assert.Equal("x1", Shown("ScoreMultiplierLabel"));
        Assert.Equal("7", Shown("coinLabel"));
        // The flow singleton counts this as the first game played.
        Assert.Equal(1, FlowSingleton.flowInstance.NumberOfGamePlayed);
    }

    [Fact]
    public void A_tap_drops_a_block_of_the_edition_and_a_block_off_the_bar_warns_shakes_and_ends_the_run()
    {
        // A saved CarSelectedLevel0 of 1 gives dropped blocks the "TI Silver Mine" material.
        Launch("TutorialDone=1", "CarSelectedLevel0=1");
        Play(Start, "tap 375 667");
        Assert.Equal("TI Silver Mine", Find("Bridge(Clone)").GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Null(Find("WarningSign(Clone)"));

        // The first block lands on bar 0 and the car crosses it; the next tap, near the bottom at
        // screen y 100 rather than the 667 centre, drops a block that misses and warns within 0.1
        // s.
        Play("collide Bridge(Clone) Bar0/Bar", "wait 1.3", "collide Bridge(Clone) Car", "wait 0.7");
        // The camera position is taken before the miss so the shake shows as a change and its end
        // as a return to this point.
        Vector3 camera = Find("Main Camera").transform.position;
        string printed = Play("tap 375 100", "wait 0.1");
        Assert.Contains("[sound] warningSFX", printed);
        Assert.NotNull(Find("WarningSign(Clone)"));
        Assert.NotEqual(camera, Find("Main Camera").transform.position);
        Assert.Equal("CONTINUE", Shown("ContinueByCoinLabel"));
        // One second later the shake is over and the camera is back where it started.
        Play("wait 1");
        Assert.Equal(camera, Find("Main Camera").transform.position);
        // While the continue is offered, a tap drops nothing.
        Play("tap 375 667");
        // Still two blocks: the one that landed and the one that missed.
        Assert.Equal(2, UnityHost.Objects.Count(o => o.name == "Bridge(Clone)"));
    }

    [Fact]
    public void A_centred_landing_is_perfect_with_stars_a_coin_and_multiplier_progress_and_sliding_off_warns()
    {
        Launch("TutorialDone=1");
        Play(Start, "tap 375 667");
        // A drop at the screen centre onto bar 0 counts as perfect, so the landing plays the
        // placing, star and perfect sounds together.
        string printed = Play("collide Bridge(Clone) Bar0/Bar");
        Assert.Contains("[sound] blockWoodPlaced", printed);
        Assert.Contains("[sound] starAppear", printed);
        Assert.Contains("[sound] perfectSFX", printed);
        Assert.True(Find("Bridge(Clone)").GetComponent<BridgeController>().IsPerfectOn());
        // After 1.7 s the perfect's coin is saved and shown, and the multiplier bar is a third
        // full: one of the three perfects that raise the multiplier.
        Play("wait 1.7");
        Assert.Equal("1", Shown("coinLabel"));
        Assert.Equal(1, Pref("Coin"));
        Assert.Equal(1 / 3f, Any("ScoreMultiplierProgress").GetComponent<Image>().fillAmount, 3);

        // 30 pixels off the centre: still on the bar, not perfect.
        printed = Play("collide Bridge(Clone) Car", "wait 0.5", "tap 405 667", "collide Bridge(Clone) Bar1/Bar", "wait 1.5");
        // No stars and the saved coins stay at 1, so only a perfect landing pays a coin.
        Assert.False(Find("Bridge(Clone)").GetComponent<BridgeController>().IsPerfectOn());
        Assert.DoesNotContain("starAppear", printed);
        Assert.Equal(1, Pref("Coin"));

        // Sliding off the bar after landing warns and offers the continue just as a miss does.
        printed = Play("leave Bridge(Clone) Bar1/Bar", "wait 0.3");
        Assert.Contains("[sound] warningSFX", printed);
        Assert.Equal("CONTINUE", Shown("ContinueByCoinLabel"));
    }

    [Fact]
    public void The_tutorial_block_is_perfect_without_stars_or_coin_and_its_miss_offers_a_retry()
    {
        // Without TutorialDone the first run is the tutorial.
        Launch();
        string printed = Play(Start, "tap 375 667", "collide Bridge(Clone) Bar0/Bar", "wait 1.5");
        // The tutorial block lands perfect yet pays neither stars nor a coin.
        Assert.True(Find("Bridge(Clone)").GetComponent<BridgeController>().IsPerfectOn());
        Assert.DoesNotContain("starAppear", printed);
        Assert.Equal(0, Pref("Coin"));

        Play("collide Bridge(Clone) Car", "wait 0.7");
        // The tutorial is saved as done only once the car has crossed its block.
        Assert.Equal(1, Pref("TutorialDone"));

        // A fresh launch without TutorialDone brings the tutorial back, so its miss can be
        // checked.
        Launch();
        Play(Start, Miss);
        Assert.Equal("TRY AGAIN", Shown("ContinueUIForTutorial"));
        Assert.Null(Shown("ContinueByCoinLabel"));
        // Retrying clears the missed block and the warning sign, and a new tap then drops a block
        // again.
        Play("click GameManager RetryTutorial", "wait 0.5");
        Assert.Null(Shown("ContinueUIForTutorial"));
        Assert.Null(Find("Bridge(Clone)"));
        Assert.Null(Find("WarningSign(Clone)"));
        Play("tap 375 667");
        Assert.NotNull(Find("Bridge(Clone)"));
    }

    [Fact]
    public void The_car_over_a_block_scores_by_the_multiplier_once_and_moves_the_camera_to_the_next_bar()
    {
        Launch("TutorialDone=1");
        // Three perfect drops raise the multiplier to 2 before the third block is crossed.
        Play(Start, Levels(2));
        // Two blocks crossed at x1 give a score of 2.
        Assert.Equal("2", Shown("ScoreTMP"));
        Play("tap 375 667", "collide Bridge(Clone) Bar2/Bar", "wait 1.3");
        Vector3 camera = Find("Main Camera").transform.position;
        // The car meets the same block twice, yet the third block scores once at x2: 2 + 2 = 4,
        // not 6.
        Play("collide Bridge(Clone) Car", "collide Bridge(Clone) Car", "wait 0.7");
        Assert.Equal("4", Shown("ScoreTMP"));
        // Three blocks crossed put the current level at 3.
        Assert.Equal(3, Get<GameManager>().GetCurrentLevel());
        // Bar 2 and bar 3 are both turned 270: the camera steps by the wall thickness along x.
        Assert.Equal(camera + new Vector3(Scene.WallThickness, 0, 0), Find("Main Camera").transform.position);
    }

    [Fact]
    public void Turning_the_device_animates_the_camera_size_and_flat_readings_are_ignored()
    {
        Launch();
        Camera camera = Find("Main Camera").GetComponent<Camera>();
        Play("orient LandscapeLeft", "wait 0.6");
        // In landscape the size becomes 6 × 750 / 1334, about 3.373.
        Assert.Equal(6f * 750 / 1334, camera.orthographicSize, 3);
        Play("orient FaceUp", "wait 0.6", "orient Portrait", "wait 0.25");
        // FaceUp left the size alone, so the turn back to portrait starts from about 3.373 and,
        // 0.25 s in, is still at least 0.5 away from both ends.
        Assert.InRange(camera.orthographicSize, 6f * 750 / 1334 + 0.5f, 6f - 0.5f);
        Play("wait 0.35");
        // By 0.6 s in all, the animation has reached the portrait size 6.
        Assert.Equal(6f, camera.orthographicSize, 3);

        // Started lying flat, the camera is taken as portrait, the size it is made for.
        Input.deviceOrientation = DeviceOrientation.FaceUp;
        Scene.Load();
        Play("orient LandscapeLeft", "wait 0.6");
        // Turning to landscape from the flat start animates to the same 3.373 as from portrait.
        Assert.Equal(6f * 750 / 1334, Find("Main Camera").GetComponent<Camera>().orthographicSize, 3);
    }

    [Fact]
    public void The_continue_offer_enables_pay_by_coins_and_watch_ad_only_when_they_can_be_used()
    {
        Launch("TutorialDone=1", "Coin=49");
        Advertisement.ready = false;
        Play(Start, Miss);
        CanvasController canvas = Get<CanvasController>();
        // 49 coins against a price of 50 leave the coin button off, and with ads not ready the ad
        // button is off as well.
        Assert.Equal("50x", Shown("CoinPayLabel"));
        Assert.False(canvas.CoinPayToContinueButton.enabled);
        Assert.False(canvas.WatchAdsToContinueButton.enabled);

        // At exactly the 50-coin price the coin button is enabled, and the ad button is enabled
        // too.
        Launch("TutorialDone=1", "Coin=50");
        Play(Start, Miss);
        canvas = Get<CanvasController>();
        Assert.True(canvas.CoinPayToContinueButton.enabled);
        Assert.True(canvas.WatchAdsToContinueButton.enabled);
    }

    [Fact]
    public void Paying_or_watching_an_ad_resumes_play()
    {
        // Paying takes the 50-coin price from 60, leaving 10 saved and shown, and clears the
        // missed block and the warning.
        Launch("TutorialDone=1", "Coin=60");
        Play(Start, Miss, "click GameManager PayCoinToContinue", "wait 0.5");
        Assert.Equal(10, Pref("Coin"));
        Assert.Equal("10", Shown("coinLabel"));
        Assert.Null(Shown("ContinueByCoinLabel"));
        Assert.Null(Find("Bridge(Clone)"));
        Assert.Null(Find("WarningSign(Clone)"));

        // A continue by ad also clears the missed block; the following tap drops a fresh one.
        Play(Miss, "click GameManager WatchAdsToContinue", "wait 0.5");
        Assert.Null(Find("Bridge(Clone)"));
        Play("tap 375 667");
        Assert.NotNull(Find("Bridge(Clone)"));
    }

    [Fact]
    public void Skipping_ends_the_run_with_the_splash_the_small_score_and_the_best()
    {
        Launch("TutorialDone=1", "BestScore=5");
        Play(Start, Level(0), Miss, "click GameManager SkipContinue", "wait 0.5");
        Assert.Equal("GAME OVER", Shown("RealGameOverUI"));
        // One level crossed gives the small score 1; the saved best of 5 is higher, so it stays.
        Assert.Equal("1", Shown("smallScore"));
        Assert.Equal("BEST: 5", Shown("smallBestScore"));
        Assert.Null(Shown("ScoreTMP"));
        // The splash is gone within 3.5 s and the game over menu has replaced it.
        Play("wait 3.5");
        Assert.Null(Shown("RealGameOverUI"));
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
    }

    [Fact]
    public void Banners_count_the_progress_from_the_saved_values_and_the_new_progress_is_saved()
    {
        Launch("TutorialDone=1", "CarProgress0=3", "CrownProgress0=1");
        Play(Start, Level(0), Miss, "click GameManager SkipContinue", "wait 0.5");
        // Saved progress 3 of the 10 the silver edition needs gives 7; crown progress 1 of 6 gives
        // 5. Both are saved one higher at once, while the labels still show the old counts.
        Assert.Equal("7 UNTIL SILVER EDITION", Shown("carProgressLabel"));
        Assert.Equal("5 UNTIL CROWN", Shown("crownProgressLabel"));
        Assert.Equal(4, Pref("CarProgress0"));
        Assert.Equal(2, Pref("CrownProgress0"));
        Play("wait 3.5");
        // After 3.5 s the labels count down to the new values, 10 − 4 = 6 and 6 − 2 = 4, and the
        // car bar is 4 / 10 = 0.4 full.
        Assert.Equal("6 UNTIL SILVER EDITION", Shown("carProgressLabel"));
        Assert.Equal("4 UNTIL CROWN", Shown("crownProgressLabel"));
        Assert.Equal(0.4f, Any("carProgressLayer").GetComponent<Image>().fillAmount, 3);
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
    }

    [Fact]
    public void A_run_that_scores_nothing_still_reaches_the_game_over_menu()
    {
        Launch("TutorialDone=1");
        Play(EmptyRun);
        // With nothing scored the car banner still shows the full 10 and the run still ends on the
        // menu.
        Assert.Equal("10 UNTIL SILVER EDITION", Shown("carProgressLabel"));
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
    }

    [Fact]
    public void Coin_frenzy_gives_a_coin_a_tap_then_shows_the_coins_earned_and_the_cooldown()
    {
        Launch("TutorialDone=1", "Coin=197");
        Play(EmptyRun);
        // The frenzy timer reads between 00:05 and 00:11, and 197 coins are 3 short of 200.
        Assert.Matches(@"^COIN FRENZY \(00:(0[5-9]|1[01])\)$", Shown("bannerCoinFrenzyText"));
        Assert.Equal("3 COINS TO GO", Shown("bannerCoinsToGoText"));

        // Three frenzy taps add one coin each, 197 + 3 = 200, which hides the coins-to-go banner
        // and offers the chest.
        Play("click Canvas CoinFrenzy", "click Canvas CoinFrenzy", "click Canvas CoinFrenzy", "wait 1.5");
        Assert.Equal("200", Shown("coinLabel"));
        Assert.Equal(200, Pref("Coin"));
        Assert.Null(Shown("bannerCoinsToGoText"));
        Assert.Equal("OPEN A CHEST", Shown("bannerUnlockChest"));

        // After 11 s more the frenzy is over: it reports its 3 coins, shows a five-minute cooldown
        // and counts one frenzy, with no notification scheduled.
        Play("wait 11");
        Assert.Null(Shown("bannerCoinFrenzyText"));
        Assert.Equal("3 COINS EARNED", Shown("bannerEarnedCoinsText"));
        Assert.Equal("COIN FRENZY IN 05m", Shown("bannerCoinFrenzyTimerText"));
        Assert.Equal(1, Pref("HowManyFrenzy"));
        Assert.Empty(UM_NotificationController.Instance.Scheduled);
    }

    [Fact]
    public void A_rewarded_video_hides_its_banner_and_thirty_coins_fly_in_one_by_one()
    {
        Launch("TutorialDone=1", NoFrenzy);
        FlowSingleton.flowInstance.NumberOfGamePlayed = 1;
        Play(EmptyRun);
        Assert.Equal("WATCH A VIDEO FOR 30 COINS", Shown("bannerEarnCoins"));

        Play("click GameManager WatchVideoForCoins", "wait 2.1");
        Assert.Null(Shown("bannerEarnCoins"));
        // All 30 coins are saved at once while the label, 2.1 s in, is still counting somewhere
        // between 1 and 29.
        Assert.Equal(30, Pref("Coin"));
        Assert.InRange(int.Parse(Shown("coinLabel")), 1, 29);
        Play("wait 2");
        // Two seconds later every coin has flown in and the label reads 30.
        Assert.Equal("30", Shown("coinLabel"));
        Assert.Equal("30 COINS EARNED", Shown("bannerEarnedCoinsText"));
    }

    [Fact]
    public void The_chest_costs_200_coins_and_what_it_unlocks_stays_unlocked()
    {
        Launch("TutorialDone=1", "Coin=250", NoFrenzy);
        Play(EmptyRun);
        Assert.Equal("OPEN A CHEST", Shown("bannerUnlockChest"));

        Play("click Canvas ChestButtonActivateUnlockingPage", "wait 1");
        // The chest costs 200, so opening it from 250 leaves 50.
        Assert.Equal("OPEN FOR 200 COINS", Shown("unlockingChestCoinButton"));
        Assert.Equal(3, Get<GameManager>().GetNumberOfUnlockedAvailable());
        // UnityHost.Objects keeps creation order, so Last is the newest clone placed under
        // UnlockingStage, hidden until the chest opens.
        GameObject unlocked = UnityHost.Objects.Last(o => o.name.EndsWith("(Clone)") && o.transform.parent == Find("UnlockingStage").transform);
        Assert.False(unlocked.activeSelf);

        Play("click Canvas UnlockChestCoinButton", "wait 2");
        Assert.Equal(50, Pref("Coin"));
        Assert.True(unlocked.activeInHierarchy);
        Assert.Equal("CLOSE", Shown("unlockingCloseButton"));

        Play("click Canvas CloseButtonDeactivateUnlockingPage", "wait 1");
        Assert.Equal("PLAY", Shown("MainPlayButton"));
        // After closing, the count of unlocked items is still 3.
        Assert.Equal(3, Get<GameManager>().GetNumberOfUnlockedAvailable());
    }

    [Fact]
    public void Progress_unlocks_the_crown_the_car_edition_or_both_with_next()
    {
        Launch("TutorialDone=1", "CrownProgress0=5", NoFrenzy);
        // One run lifts crown progress from 5 to 6, which unlocks the bronze crown and saves crown
        // level 1.
        Play(Run(1));
        Assert.True(Any("crownBronze").activeInHierarchy);
        Assert.Equal("PLAY", Shown("unlockingPlayButton"));
        Assert.Equal(1, Pref("CrownLevel0"));

        Launch("TutorialDone=1", "CarProgress0=9", NoFrenzy);
        // Car progress 9 plus one run reaches 10, unlocking the silver edition, saving it and
        // selecting it.
        Play(Run(1));
        Assert.True(Find("carSedan(Clone)").GetComponent<CarClass>().carLevel == CarClass.CarLevel.carSilver);
        Assert.Equal("PLAY WITH THIS CAR", Shown("unlockingPlayCarButton"));
        Assert.Equal(1, Pref("CarLevel0"));
        Assert.Equal(1, Pref("CarSelectedLevel0"));

        Launch("TutorialDone=1", "CarProgress0=9", "CrownProgress0=5", NoFrenzy);
        Play(Run(1));
        // With both due, the crown comes first and offers NEXT instead of PLAY.
        Assert.Equal("NEXT", Shown("unlockingNextButton"));
        Assert.Null(Shown("unlockingPlayButton"));
        // NEXT hides the crown and goes on to the car unlocking, which ends on CLOSE.
        Play("click Canvas NextButtonStartNextCarUnlocking", "wait 2");
        Assert.False(Any("crownBronze").activeInHierarchy);
        Assert.NotNull(Find("carSedan(Clone)"));
        Assert.Equal("CLOSE", Shown("unlockingCloseButton"));
    }

    [Fact]
    public void The_settings_page_opens_over_everything_and_closes_to_the_game_over_menu()
    {
        Launch("TutorialDone=1", NoFrenzy);
        Play(Run(2), "click Canvas ActivateSettingPage", "wait 0.6");
        // The settings page covers the game over menu and the small score.
        Assert.Equal("SETTINGS", Shown("SettingPage"));
        Assert.Null(Shown("GameOverUI"));
        Assert.Null(Shown("smallScore"));
        Play("click Canvas DeactivateSettingPage", "wait 0.6");
        Assert.Null(Shown("SettingPage"));
        Assert.Equal("GAME OVER MENU", Shown("GameOverUI"));
        // Closing returns to the menu with the blurred background still on; after an empty run the
        // same steps leave it off.
        Assert.True(Any("FullScreenBlurredBackground").activeSelf);

        Launch("TutorialDone=1", NoFrenzy);
        Play(EmptyRun, "click Canvas ActivateSettingPage", "wait 0.6", "click Canvas DeactivateSettingPage", "wait 0.6");
        Assert.False(Any("FullScreenBlurredBackground").activeSelf);
    }

    [Fact]
    public void The_character_and_car_pages_open_with_their_camera_switch_and_close_to_the_title()
    {
        Launch();
        Play("click Canvas ActivateCarPage", "wait 0.1");
        // With the character page open, Camera.main gives null while CharacterCamera is active.
        Assert.Null(Camera.main);
        Assert.True(Any("CharacterCamera").activeSelf);
        Assert.Equal("CHARACTERS PAGE", Shown("CharacterPage"));
        Assert.Null(Shown("TitleUI"));

        Play("click Canvas FinishSelectingCharacter", "wait 1.1");
        Assert.Equal("CARS PAGE", Shown("CarPage"));
        Assert.Null(Shown("CharacterPage"));
        Play("click Canvas GoBackToSelectingCharacter", "wait 1");
        Assert.Equal("CHARACTERS PAGE", Shown("CharacterPage"));
        Assert.Equal(-2.1f, Any("characterScrollView").GetComponent<RectTransform>().anchoredPosition.y, 3);
        Assert.Equal(-20f, Any("carScrollView").GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Null(Shown("CarPage"));

        // Closing the character page brings back the main camera and the title.
        Play("click Canvas CloseCharacterPage", "wait 0.1");
        Assert.NotNull(Camera.main);
        Assert.False(Any("CharacterCamera").activeSelf);
        Assert.Equal("TITLE", Shown("TitleUI"));
    }

    [Fact]
    public void The_polaroid_pops_once_with_new_best_and_a_tap_hides_it()
    {
        Launch("TutorialDone=1", "BestScore=0", NoFrenzy);
        // Across the run and the extra ShowPolaroid click, the pop sound is printed only once.
        string printed = Play(Run(1), "click Canvas ShowPolaroid true");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(printed, "popScreenshotSFX"));
        Assert.Equal("NEW BEST", Shown("polaroidText"));
        Play("click Canvas HidePolaroid", "wait 0.4");
        Assert.Null(Shown("polaroidText"));
    }

    [Fact]
    public void One_flow_singleton_is_kept_across_loads_and_the_copy_destroys_itself()
    {
        Launch();
        FlowSingleton kept = FlowSingleton.flowInstance;
        // Restart reloads the scene, where a second FlowSingleton is built; the kept one stays the
        // instance and the copy leaves no object behind.
        Play(Start, "click GameManager Restart", "wait 0.1");
        Assert.Same(kept, FlowSingleton.flowInstance);
        Assert.Single(UnityHost.Objects, o => o.name == "FlowSingleton");
        // The kept instance still holds the game counted before the restart, and its opening-scene
        // flag is off after the first load.
        Assert.Equal(1, kept.NumberOfGamePlayed);
        Assert.False(kept.GetPlayOpeningScene());
    }
}
