using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Monetization;
using Xunit;

// One test a job of shared/DESIGN.md, driven through the host's commands.
public class JobTests : GameTest
{
    [Fact]
    public void Start_loads_the_saved_game_onto_the_main_menu()
    {
        Game.PlayerLevelData.PlayerLevel = 7;
        Game.PlayerLevelData.Save();
        Game.PlayerCoinCountData.PlayerCoinCount = 42;
        Game.PlayerCoinCountData.Save();
        Game.StartupLocationData.StartupLocationItemId = "Simple";
        Game.StartupLocationData.Save();
        Game.StartupPlayerData.StartupPlayerItemId = "Mohamed";
        Game.StartupPlayerData.Save();
        Game.OwnedBallData.OwnedBallItemIds.Add("ClassicRed");
        Game.OwnedBallData.Save();
        Game.StartupBallData.StartupBallItemId = "ClassicRed";
        Game.StartupBallData.Save();

        Restart();
        Run("wait 1");

        Assert.Equal(GameplayState.MainMenu, Manager.GameplayState);
        Assert.True(Monetization.IsReady(Game.UnityAdsRewardedPlacementId));
        Assert.Same(PlayGamesPlatform.Instance, Social.Active);
        Assert.Equal("Simple: playing=True volume=1.00 lastOneShot=-", Print("Ambience"));
        Assert.Equal(0.85f, Manager.MainCamera.backgroundColor.r, 2);
        Assert.Equal("Face001", Print("FaceRenderer"));
        Assert.Equal("active=True holds Hair001(Clone)", Print("Hair"));
        Assert.Equal("active=True holds Beard001(Clone)", Print("Beard"));
        Assert.Equal("HexagonSimpleRed+HexagonNormal, PentagonSimpleWhite+PentagonNormal", Print("BallRenderer"));
        Assert.Equal("\"Level 7\"", Print("MainMenuLevelNumberText"));
        Assert.Equal("\"42\"", Print("CoinCountText"));
        Assert.Single(Object.FindObjectsOfType<Coin>());
        Assert.True(Manager.BgmAudioSource.isPlaying);
    }

    [Fact]
    public void Clearing_a_level_saves_the_next_level_and_its_coins()
    {
        Run("click OnPlayButtonClicked");
        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal("\"0.00s / 0.00s\" (hidden)", Print("StallDurationText"));

        Run("mouse down 420 400", "mouse up 420 400");
        Assert.Equal(GameplayState.Playing, Manager.GameplayState);
        Run("wait 0.5");
        Assert.False(Scene.BallRigidbody.isKinematic);

        Run("kick", "kick", "kick", "kick");
        Assert.Equal("\"4 / 5\"", Print("KickCountText"));
        Run("kick");

        Assert.Equal(GameplayState.LevelCompleted, Manager.GameplayState);
        Assert.Equal(2, new PlayerLevelData().PlayerLevel);
        Assert.Equal(5, new PlayerCoinCountData().PlayerCoinCount);
        Run("wait 2");
        Assert.True(Manager.LevelCompletedMenu.activeSelf);
        Assert.Equal("\"5\"", Print("CoinCountText"));

        Run("click OnNextLevelButtonClicked");
        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal("\"0 / 6\"", Print("KickCountText"));
        Assert.Equal("\"Level 2\"", Print("PlayingLevelNumberText"));
    }

    [Fact]
    public void A_failed_level_can_be_tried_again_or_left_for_the_main_menu()
    {
        StartPlaying();
        Run("kick", "floor");
        Assert.Equal(GameplayState.LevelFailed, Manager.GameplayState);
        Assert.True(Manager.LevelFailedMenu.activeSelf);
        Assert.False(Manager.ContinueButton.activeSelf);

        Run("click OnTryAgainButtonClicked");
        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal(0, Manager.KickCount);

        Run("mouse down 420 400", "mouse up 420 400", "wait 0.5", "ball 2 1", "wait 0.1");
        Assert.Equal(GameplayState.LevelFailed, Manager.GameplayState);

        Run("click OnMainMenuButtonClicked");
        Assert.Equal(GameplayState.MainMenu, Manager.GameplayState);
        Assert.True(Manager.MainMenu.activeSelf);
        Assert.False(Manager.StatsCanvas.activeSelf);
        Assert.Equal(new Vector3(-0.3f, 0.45f, 0), Scene.BallRigidbody.position);
    }

    [Fact]
    public void Continue_plays_a_rewarded_ad_and_keeps_the_stats_once_a_game()
    {
        SetLevel(3);
        StartPlaying();
        Run("kick", "floor");
        Assert.True(Manager.ContinueButton.activeSelf);
        Assert.Equal("\"10\"", Print("ContinueCountDownText"));

        Run("click OnContinueButtonClicked");
        Assert.Equal("AdStart rewarded", AnalyticsEvent.Sent.Last());
        Assert.Equal(GameplayState.Ready, Manager.GameplayState);
        Assert.Equal(1, Manager.KickCount);

        Run("mouse down 420 400", "mouse up 420 400", "wait 0.5", "floor");
        Assert.Equal(GameplayState.LevelFailed, Manager.GameplayState);
        Assert.False(Manager.ContinueButton.activeSelf);
    }

    [Fact]
    public void Boot_follows_the_drag_within_its_limits_while_stamina_lasts()
    {
        var boot = Scene.Boots[0];
        Run("click OnPlayButtonClicked", "mouse down 420 400", "mouse hold 420 700", "wait 0.5");
        Assert.Equal(0.95f, boot.transform.position.y, 2);

        Run("mouse hold 420 1900", "wait 0.5");
        Assert.Equal(1.2f, (boot.transform.position - new Vector3(-0.3f, 0.2f, boot.transform.position.z)).magnitude, 2);
        Assert.InRange(boot.Stamina, 0.7f, 0.8f);
        Assert.Equal(200 * boot.Stamina, boot.StaminaImageRectTransform.sizeDelta.x, 3);
        Assert.NotEqual(1, boot.StaminaImage.color.g, 2);
        Assert.False(Manager.StaminaWarningAudioSource.isPlaying);

        Run("wait 2.2");
        Assert.True(boot.Stamina < 0.3f);
        Assert.True(Manager.StaminaWarningAudioSource.isPlaying);

        var drained = boot.Stamina;
        Run("mouse up 420 1900", "wait 1");
        Assert.False(boot.IsActive);
        Assert.True(boot.Stamina > drained + 0.4f);
        Assert.Equal(0.2f, boot.transform.position.y, 2);
    }

    [Fact]
    public void Body_turns_toward_the_ball()
    {
        Run("ball 1 1.5", "wait 1");
        Assert.Equal(Quaternion.Euler(0, 30, 0).y, Scene.Body.Body.transform.rotation.y, 2);

        Run("ball -3 1.5", "wait 1");
        Assert.Equal(Quaternion.Euler(0, -45, 0).y, Scene.Body.Body.transform.rotation.y, 2);
    }

    [Fact]
    public void Floating_coin_caught_pays_one_coin_and_another_comes_later()
    {
        Run("wait 0.5");
        Assert.Equal("1 coin(s) passed", Run("coin"));
        Run("wait 1");
        Assert.Equal(1, new PlayerCoinCountData().PlayerCoinCount);
        Assert.Equal("\"1\"", Print("CoinCountText"));
        Assert.Empty(Object.FindObjectsOfType<Coin>());

        Run("wait 5");
        Assert.Single(Object.FindObjectsOfType<Coin>());
    }

    [Fact]
    public void Ball_indicator_shows_at_the_screen_edge_while_the_ball_is_off_screen()
    {
        Run("click OnPlayButtonClicked", "ball 0 6", "wait 0.05");
        Assert.True(Scene.BallIndicator.Image.enabled);
        Assert.Equal(540, Scene.BallIndicator.RectTransform.anchoredPosition.x, 1);
        Assert.Equal(1920, Scene.BallIndicator.RectTransform.anchoredPosition.y, 1);

        Run("ball 0 1", "wait 0.05");
        Assert.False(Scene.BallIndicator.Image.enabled);
    }

    [Fact]
    public void Customise_location_buys_with_enough_coins_and_back_saves_it()
    {
        Run("click OnCustomiseButtonClicked", "click OnCustomiseMenuLocationButtonClicked", "click OnCustomiseLocationMenuRightButtonClicked", "wait 0.1");
        Assert.Equal("\"City Hall\"", Print("CustomiseLocationMenuNameText"));
        Assert.Equal("CityHall: playing=True volume=1.00 lastOneShot=-", Print("Ambience"));
        Assert.Equal("ignored", Run("click OnCustomiseLocationMenuBuyButtonClicked"));
        Assert.Equal("ignored", Run("click OnCustomiseLocationMenuBackButtonClicked"));

        Run("click OnResetCoinsButtonClicked", "click OnCustomiseLocationMenuLeftButtonClicked", "wait 0.1", "click OnCustomiseLocationMenuRightButtonClicked", "wait 0.1");
        Run("click OnCustomiseLocationMenuBuyButtonClicked", "click OnCustomiseLocationMenuBackButtonClicked");

        Assert.Equal(8500, new PlayerCoinCountData().PlayerCoinCount);
        Assert.Contains("CityHall", new OwnedLocationData().OwnedLocationItemIds);
        Assert.Equal("CityHall", new StartupLocationSceneData().StartupLocationItemId);
        Assert.True(Manager.CustomiseMenu.activeSelf);
        Assert.Single(Object.FindObjectsOfType<LocationSceneManager>());
    }

    [Fact]
    public void Customise_player_dresses_the_player_and_back_saves_a_bought_one()
    {
        Run("click OnResetCoinsButtonClicked", "click OnCustomiseButtonClicked", "click OnCustomiseMenuPlayerButtonClicked", "click OnCustomisePlayerMenuRightButtonClicked", "wait 0.1");
        Assert.Equal("\"Paul\"", Print("CustomisePlayerMenuNameText"));
        Assert.Equal("Face003", Print("FaceRenderer"));
        Assert.Equal("ManUtdRed", Print("ShirtRenderer"));
        Assert.Equal("active=True holds Hair003(Clone)", Print("Hair"));
        Assert.Equal("active=True", Print("Beard"));

        Run("click OnCustomisePlayerMenuBuyButtonClicked", "click OnCustomisePlayerMenuBackButtonClicked");
        Assert.Equal(5500, Coins);
        Assert.Equal("Paul", new StartupPlayerSceneData().StartupPlayerItemId);
        Assert.Contains("Paul", new OwnedPlayerData().OwnedPlayerItemIds);
    }

    [Fact]
    public void Customise_ball_changes_its_textures_and_back_saves_a_bought_one()
    {
        Run("click OnResetCoinsButtonClicked", "click OnCustomiseButtonClicked", "click OnCustomiseMenuBallButtonClicked", "click OnCustomiseBallMenuLeftButtonClicked", "wait 0.1");
        Assert.Equal("\"Stars White Blue\"", Print("CustomiseBallMenuNameText"));
        Assert.Equal("HexagonStarWhiteBlue+HexagonStarNormal, PentagonStarWhiteBlue+PentagonStarNormal", Print("BallRenderer"));

        Run("click OnCustomiseBallMenuBuyButtonClicked", "click OnCustomiseBallMenuBackButtonClicked");
        Assert.Equal(7000, Coins);
        Assert.Equal("StarsWhiteBlue", new StartupBallData().StartupBallItemId);
    }

    [Fact]
    public void Options_are_saved_and_applied()
    {
        Run("wait 1", "click OnOptionsButtonClicked", "toggle MusicToggle", "toggle SoundEffectsToggle", "toggle AmbientSoundsToggle", "click OnOptionsPageBackButtonClicked", "wait 1", "coin", "wait 1");

        Assert.False(Manager.BgmAudioSource.isPlaying);
        Assert.False(Game.LocationSceneManager.AmbienceAudioSource.isPlaying);
        Assert.Same(Manager.ButtonClickAudioClip, Manager.OneShotAudioSource.LastOneShotClip);
        var options = new OptionsData();
        Assert.False(options.IsMusicEnabled || options.IsSoundEffectsEnabled || options.IsAmbientSoundsEnabled);

        Restart();
        Run("click OnOptionsButtonClicked");
        Assert.Equal("isOn=False", Print("MusicToggle"));
        Assert.Equal("Park: playing=False volume=1.00 lastOneShot=-", Print("Ambience"));
    }

    [Fact]
    public void Leaderboard_signs_in_reports_the_level_and_shows_the_board()
    {
        SetLevel(4);
        Run("click OnLeaderboardButtonClicked");

        Assert.Equal(3, PlayGamesPlatform.Instance.Scores["YOUR_LEADERBOARD_ID"]);
        Assert.True(PlayGamesPlatform.Instance.IsLeaderboardShown);
        Assert.Equal("ScreenVisit Leaderboard", AnalyticsEvent.Sent.Last());
        Assert.False(Manager.LoggingInSocialTipText.activeSelf);
        Assert.False(Manager.LoginGooglePlayGamesTipText.activeSelf);
    }

    [Fact]
    public void Links_and_the_credits_page_open_their_pages()
    {
        Run("click OnPrivacyPolicyButtonClicked");
        Assert.Equal("https://privacy.example/privacy-policy", Application.LastOpenedUrl);
        Run("click OnRateThisGameButtonClicked");
        Assert.Equal("market://details?id=com.CalleTec.TheRealJuggle", Application.LastOpenedUrl);

        Run("click OnCreditsButtonClicked");
        Assert.True(Manager.CreditsPage.activeSelf);
        Run("click OnCreditsPageMusicByLinkButtonClicked");
        Assert.Equal("https://composer.example/", Application.LastOpenedUrl);
        Run("click OnCreditsPageGameProducedByLinkButtonClicked");
        Assert.Equal("https://producer.example/", Application.LastOpenedUrl);
        Assert.Equal("ScreenVisit Credits_GameProducedByLink", AnalyticsEvent.Sent.Last());

        Run("click OnCreditsPageBackButtonClicked");
        Assert.False(Manager.CreditsPage.activeSelf);
        Assert.True(Manager.MainMenu.activeSelf);
    }

    [Fact]
    public void Reset_buttons_restore_level_coins_and_owned_items()
    {
        Game.OwnedLocationData.OwnedLocationItemIds.Add("Roadside");
        Game.OwnedPlayerData.OwnedPlayerItemIds.Add("Harry");
        Game.OwnedBallData.OwnedBallItemIds.Add("Stars");

        Run("click OnResetLevelButtonClicked", "click OnResetCoinsButtonClicked", "click OnResetOwnedLocationButtonClicked", "click OnResetOwnedPlayerButtonClicked", "click OnResetOwnedBallButtonClicked");

        Assert.Equal(12, new PlayerLevelData().PlayerLevel);
        Assert.Equal("\"Level 12\"", Print("MainMenuLevelNumberText"));
        Assert.Equal(10000, new PlayerCoinCountData().PlayerCoinCount);
        Assert.Equal("\"10000\"", Print("CoinCountText"));
        Assert.Equal(new[] { "Simple", "Park" }, new OwnedLocationData().OwnedLocationItemIds);
        Assert.Equal(new[] { "Mohamed", "Kevin" }, new OwnedPlayerData().OwnedPlayerItemIds);
        Assert.Equal(new[] { "Classic" }, new OwnedBallData().OwnedBallItemIds);
    }

    [Fact]
    public void Level_completed_effect_fades_in_counters_beat_and_fps_shows()
    {
        StartPlaying();
        Run("kick");
        var kickCountScale = Manager.KickCountText.transform.localScale.x;
        Assert.True(kickCountScale > 1.2f);
        Run("wait 0.5");
        Assert.Equal(1, Manager.KickCountText.transform.localScale.x, 3);

        Run("kick", "kick", "kick", "kick");
        var effect = Manager.LevelCompletedEffect.GetComponent<UnityEngine.UI.Image>();
        Assert.Equal(0, effect.color.a, 3);
        Assert.Equal(2, effect.transform.localScale.x, 1);
        Run("wait 0.6");
        Assert.Equal(1, effect.color.a, 3);
        Assert.Equal(1, effect.transform.localScale.x, 3);

        Assert.Equal("\"60.00 FPS\"", Print("FramesPerSecondCounter"));
    }
}
