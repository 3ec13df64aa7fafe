using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Monetization;
using Xunit;

// The rules that the jobs rest on: the level rule, saved data, the ball's recordings and tricks, continue and ads, sign-in.
public class RuleTests : GameTest
{
    [Fact]
    public void Level_asks_one_kick_more_each_level_and_a_half_second_stall_each_ten_levels()
    {
        // Level 1 needs 5 kicks and level 21 needs 25, one more per level, while the stall target
        // is 0 up to level 10, 0.5 s at 11 and 1.0 s at 21.
        Assert.Equal(5, Level.Create(1).RequiredKickCount);
        Assert.Equal(0.0, Level.Create(10).RequiredStallDuration);
        Assert.Equal(0.5, Level.Create(11).RequiredStallDuration);
        Assert.Equal(1.0, Level.Create(21).RequiredStallDuration);
        Assert.Equal(25, Level.Create(21).RequiredKickCount);
    }

    [Fact]
    public void Level_completes_only_when_kicks_and_stall_are_both_met()
    {
        SetLevel(11);
        StartPlaying();
        // Fifteen kicks meet level 11's kick count (5 + 10), yet play continues because none of
        // the 0.5 s stall has been done.
        for (var i = 0; i < 15; i++)
            Run("kick");
        Assert.Equal(GameplayState.Playing, Manager.GameplayState);
        Assert.Equal("\"0.00s / 0.50s\"", Print("StallDurationText"));

        // Stall time adds up across stalls: two 0.25 s stalls reach the 0.50 s target, and the
        // second one completes the level and raises the saved level from 11 to 12.
        Run("stall 0.25");
        Assert.Equal("\"0.25s / 0.50s\"", Print("StallDurationText"));
        Assert.Equal(GameplayState.Playing, Manager.GameplayState);
        Run("stall 0.25");
        Assert.Equal(GameplayState.LevelCompleted, Manager.GameplayState);
        Assert.Equal(12, Game.PlayerLevelData.PlayerLevel);
    }

    [Fact]
    public void A_new_player_starts_with_the_defaults()
    {
        Assert.Equal(1, new PlayerLevelData().PlayerLevel);
        Assert.Equal(0, new PlayerCoinCountData().PlayerCoinCount);
        Assert.Equal("Park", new StartupLocationSceneData().StartupLocationItemId);
        Assert.Equal(new[] { "Simple", "Park" }, new OwnedLocationData().OwnedLocationItemIds);
        Assert.Equal("Kevin", new StartupPlayerSceneData().StartupPlayerItemId);
        Assert.Equal(new[] { "Mohamed", "Kevin" }, new OwnedPlayerData().OwnedPlayerItemIds);
        Assert.Equal("Classic", new StartupBallData().StartupBallItemId);
        Assert.Equal(new[] { "Classic" }, new OwnedBallData().OwnedBallItemIds);
        var options = new OptionsData();
        Assert.True(options.IsMusicEnabled && options.IsSoundEffectsEnabled && options.IsAmbientSoundsEnabled);
    }

    [Fact]
    public void A_new_start_keeps_what_was_saved()
    {
        StartPlaying();
        // Five kicks complete level 1, which is why level 2 is expected after the restart.
        Run("kick", "kick", "kick", "kick", "kick", "wait 2", "click OnMainMenuButtonClicked");
        Run("click OnResetCoinsButtonClicked", "click OnCustomiseButtonClicked", "click OnCustomiseMenuLocationButtonClicked", "click OnCustomiseLocationMenuLeftButtonClicked", "wait 0.1", "click OnCustomiseLocationMenuBackButtonClicked");
        Run("click OnCustomiseMenuBallButtonClicked", "click OnCustomiseBallMenuRightButtonClicked", "wait 0.1", "click OnCustomiseBallMenuBuyButtonClicked", "click OnCustomiseBallMenuBackButtonClicked");

        // The restart must bring back the level, the coin count, the location moved left to Simple
        // and the bought ClassicRed ball; the ambience check shows the saved location also picks
        // the startup sound.
        Restart();

        Assert.StartsWith("state=MainMenu level=2 coins=9900 kicks=0 stall=0.00s\nshown: MainMenu\nlocation=Simple player=Kevin ball=ClassicRed", Run("state"));
        Assert.StartsWith("Simple:", Print("Ambience"));
    }

    [Fact]
    public void Nothing_is_recorded_outside_play()
    {
        // With no mouse press after the play button the game stays Ready, so these kicks, stalls
        // and the floor hit count nothing.
        Run("click OnPlayButtonClicked", "kick 8", "wait 1.6", "kick", "stall 1", "floor");

        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal(0, Manager.KickCount);
        Assert.Equal(0, Coins);
    }

    [Fact]
    public void High_control_pays_from_the_required_height_and_a_retry_forgets_the_last_contact()
    {
        StartPlaying();
        // A kick of 6 followed by 1.2 s falls short of the paying height, while two kicks of 8 pay
        // 5 coins.
        Run("kick 6", "wait 1.2", "kick", "wait 1");
        Assert.Equal(0, Coins);

        Run("kick 8", "wait 1.6", "kick 8", "wait 1");
        Assert.Equal(5, Coins);
        Assert.Same(Manager.CoinGainAudioClip, Manager.OneShotAudioSource.LastOneShotClip);

        // After a retry, one kick pays nothing, showing the earlier high contact is not carried
        // into the new attempt.
        Run("floor", "click OnTryAgainButtonClicked", "mouse down 420 400", "mouse up 420 400", "kick", "wait 1");
        Assert.Equal(5, Coins);
    }

    [Fact]
    public void Around_the_world_pays_when_a_boot_circles_the_ball_before_the_next_touch()
    {
        StartPlaying();
        Run("mouse down 420 400", "kick 2");
        for (var step = 0; step < 30; step++)
        {
            // Each step moves the pointer 1/24 of a turn along a 140-pixel circle around (420,
            // 640), starting at (420, 500); step 6 gives angle 0 and (560, 640), and 30 steps pass
            // a full circle while the ball is held in place.
            var angle = -Math.PI / 2 + 2 * Math.PI * step / 24;
            Run("ball -0.3 0.8", string.Format("mouse hold {0:F0} {1:F0}", 420 + 140 * Math.Cos(angle), 640 + 140 * Math.Sin(angle)));
        }
        Run("mouse up 420 400", "kick", "wait 1.5");

        Assert.Equal(10, Coins);
    }

    [Fact]
    public void Soft_cushion_pays_once_for_a_fast_landing_held_on_the_boot()
    {
        StartPlaying();
        // A slow landing from a kick of 3 pays nothing even when held; a faster one from a kick of
        // 6 pays 5 only once the hold grows from 0.4 s to well past it.
        Run("kick 3", "wait 0.4", "stall 1", "wait 1");
        Assert.Equal(0, Coins);

        Run("kick 6", "wait 1.2", "stall 0.4");
        Assert.Equal(0, Coins);
        Run("stall 2", "wait 1");
        Assert.Equal(5, Coins);
    }

    [Fact]
    public void Continue_countdown_hides_the_button_after_ten_seconds()
    {
        SetLevel(3);
        StartPlaying();
        // Three seconds in, the countdown reads 7, so it runs from 10; the further 7.1 s takes it
        // past zero.
        Run("kick", "floor", "wait 3");
        Assert.Equal("\"7\"", Print("ContinueCountDownText"));

        Run("wait 7.1");
        Assert.False(Manager.ContinueButton.activeSelf);
        Assert.Equal("ignored", Run("click OnContinueButtonClicked"));
    }

    [Fact]
    public void A_rewarded_ad_not_watched_to_the_end_resets_the_stats()
    {
        SetLevel(3);
        // A skipped ad counts as not watched, so continuing resets to Ready with zero kicks.
        Monetization.ShowResultForTests = ShowResult.Skipped;
        StartPlaying();
        Run("kick", "floor", "click OnContinueButtonClicked");

        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal(0, Manager.KickCount);
    }

    [Theory]
    [InlineData(2, 1, true)]
    [InlineData(3, 0, true)]
    [InlineData(3, 1, false)]
    public void Continue_is_offered_only_from_level_3_after_a_kick_with_an_ad_ready(int level, int kicks, bool adReady)
    {
        SetLevel(level);
        Monetization.isInitialized = adReady;
        StartPlaying();
        for (var i = 0; i < kicks; i++)
            Run("kick");
        Run("floor");

        Assert.Equal(GameplayState.LevelFailed, Manager.GameplayState);
        Assert.False(Manager.ContinueButton.activeSelf);
    }

    [Fact]
    public void Interstitial_ad_plays_after_two_minutes_of_play_from_level_3()
    {
        SetLevel(3);
        StartPlaying();
        // Sixty seconds of play is under the threshold, so the retry only logs a screen visit; the
        // further 61 s passes two minutes and the next retry starts an interstitial.
        Run("wait 60", "floor", "click OnTryAgainButtonClicked");
        Assert.Equal("ScreenVisit Play Level=3", AnalyticsEvent.Sent[AnalyticsEvent.Sent.Count - 1]);

        Run("mouse down 420 400", "mouse up 420 400", "wait 61", "floor", "click OnTryAgainButtonClicked");
        Assert.Equal("AdStart interstitial", AnalyticsEvent.Sent[AnalyticsEvent.Sent.Count - 1]);
        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
    }

    [Fact]
    public void A_failed_sign_in_shows_the_tip_and_no_board()
    {
        // Making sign-in fail must show the sign-in tip, leave the logging-in tip hidden, and
        // neither open the board nor post a score.
        PlayGamesPlatform.SignInFails = true;
        Run("click OnLeaderboardButtonClicked");

        Assert.True(Manager.LoginGooglePlayGamesTipText.activeSelf);
        Assert.False(Manager.LoggingInSocialTipText.activeSelf);
        Assert.False(PlayGamesPlatform.Instance.IsLeaderboardShown);
        Assert.Empty(PlayGamesPlatform.Instance.Scores);
    }
}
