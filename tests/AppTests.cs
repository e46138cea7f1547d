/*
 * Drives the app's pause and resume, free-box, ad, sign-in, score and version handling through the
 * shared Play helpers. Each test starts a fresh launch with Start, then raises engine messages, ad
 * events or bridge answers by hand. The assertions read back saved stock, the bridge's recorded
 * calls and scheduled notifications, and scene objects found by name. The tests rely on Start
 * resetting shared static state, so they cannot run side by side.
 */
using System;
using System.IO;
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;
using static Play;

public class AppTests
{
    [Fact]
    public void PauseSavesSchedulesAndSuspendsAndResumeUndoesIt()
    {
        Start();
        Playing();
        // One free box adds 150 coins, and the 7 added next make the 157 that must be in the prefs
        // file the pause writes.
        ShopCharacter.Instance.UseFreeBox();
        GameData.AddStock("Coins", 7);
        SoundManager.Instance.Play("BuyClick");
        int becameActive = 0;
        // Counts the became-active event so the test can show resume raises it exactly once.
        AppEventHandler.Instance.OnApplicationDidBecameActive += () => becameActive++;

        // Pausing must write the prefs to disk, schedule notifications, set the suspended flag,
        // open the pause screen and pause the playing sound, all in one message.
        Engine.SendToAll("OnApplicationPause", true);
        Assert.Contains("\"Coins\":\"157\"", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json")));
        // Eight notifications are expected, and the last is the free-gift one, due about four
        // hours (14400 s, within a minute) after the box just used.
        Assert.Equal(8, Bridge.Notifications.Count);
        Assert.Equal("⛽ Your free gift is ready! ⛽", Bridge.Notifications[7].Value);
        Assert.InRange(Bridge.Notifications[7].Key, 4 * 3600 - 60, 4 * 3600);
        Assert.True(GameAttribute.gameAttribute.suspended);
        Assert.True(Find("Pause").activeSelf);
        Assert.True(Find("BuyClick").GetComponent<AudioSource>().isPaused);

        // Resuming cancels every scheduled notification and clears suspended, but leaves the game
        // paused and lets the sound play on.
        Engine.SendToAll("OnApplicationPause", false);
        Assert.Empty(Bridge.Notifications);
        Assert.False(GameAttribute.gameAttribute.suspended);
        Assert.True(GameAttribute.gameAttribute.pause);
        Assert.True(Find("BuyClick").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, becameActive);
    }

    [Fact]
    public void FreeBoxesComeHoursApartAFewADayUntilTheDayIsOver()
    {
        Start();
        ShopCharacter shop = ShopCharacter.Instance;
        shop.UseFreeBox();
        // The second call finds no box available, so coins stay at 150 and the button is hidden.
        shop.UseFreeBox();
        Assert.Equal(150, GameData.LoadStock("Coins"));
        Assert.False(Find("FreeBoxButton").activeSelf);
        for (int i = 0; i < 2; i++)
        {
            // Moving the next-box time a minute into the past makes one more box available; after
            // two more boxes the total is 450, three boxes of 150.
            GameData.SaveNextFreeBoxTime(DateTime.UtcNow.AddMinutes(-1));
            shop.UseFreeBox();
        }
        // Even with the wait over, the day's limit of three boxes keeps the box unavailable.
        GameData.SaveNextFreeBoxTime(DateTime.UtcNow.AddMinutes(-1));
        Assert.Equal(450, GameData.LoadStock("Coins"));
        Assert.True(shop.MaxFreeBoxes());
        Assert.False(shop.IsFreeBoxAvailable());

        Engine.SendToAll("OnApplicationPause", true);
        // With the limit reached, the last notification is due about a day (86400 s) ahead instead
        // of four hours.
        Assert.InRange(Bridge.Notifications.Last().Key, 86400 - 60, 86400);
        // Putting the daily reset in the past and resuming must refresh availability and show the
        // button again.
        GameData.SaveFreeBoxResetTime(DateTime.UtcNow.AddMinutes(-1));
        Engine.SendToAll("OnApplicationPause", false);
        Assert.True(shop.IsFreeBoxAvailable());
        Assert.True(Find("FreeBoxButton").activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheBackKeyPausesAndAsksBeforeQuitting(bool accept)
    {
        Start();
        Playing();
        // The key is only read during a frame, so one frame runs before the checks.
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Find("Pause").activeSelf);
        Assert.Equal("Quit", Text("Title"));
        Assert.Equal("No", Text("Cancel"));

        Dialog dialog = Find("Dialog").GetComponent<Dialog>();
        if (accept)
        {
            dialog.OnAccept();
        }
        else
        {
            dialog.OnCancel();
        }
        Assert.Null(Find("Dialog"));
        // Accepting schedules seven notifications, one fewer than the pause test where a free box
        // had been used, and asks to quit; cancelling does neither, and either way the dialog is
        // gone.
        Assert.Equal(accept ? 7 : 0, Bridge.Notifications.Count);
        Assert.Equal(accept, Engine.QuitRequested);
    }

    [Fact]
    public void ARewardGoesToSaveMeTheFreeBoxOrFreeCoins()
    {
        Start();
        AppEventHandler ads = AppEventHandler.Instance;
        // A reward for the menu zone lands only after a few frames and adds one free box, 150
        // coins.
        ads.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "blank", "menu");
        Frames(5);
        Assert.Equal(150, GameData.LoadStock("Coins"));

        Playing(saveMe: true);
        // In the save-me zone the reward restores full life at once and hides the save-me screen.
        ads.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "blank", "save-me");
        Assert.Equal(1f, GameAttribute.gameAttribute.life);
        Assert.False(Find("SaveMe").activeSelf);

        // In the shop zone it adds 100 coins, 150 to 250, and plays the purchase sound.
        ads.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "blank", "shop");
        Assert.Equal(250, GameData.LoadStock("Coins"));
        Assert.True(Find("BuyClick").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheMenuInterstitialComesBackAfterTimeBetweenAds()
    {
        // With the tutorial already done, the first menu interstitial is shown within 35 frames.
        Start(before: () => GameData.SaveTutorial(false));
        Frames(35);
        Assert.Equal(1, Calls("logEventGoogleAnalytics Ads Show Static"));
        // With the gap set to 1, a second show comes later: not within 31 more frames, but within
        // 62.
        AppEventHandler.Instance.TimeBetweenAds = 1;
        Frames(31);
        Assert.Equal(1, Calls("logEventGoogleAnalytics Ads Show Static"));
        Frames(31);
        Assert.Equal(2, Calls("logEventGoogleAnalytics Ads Show Static"));
        // While a run is playing no interstitial is shown, even over 70 frames.
        Playing();
        Frames(70);
        Assert.Equal(2, Calls("logEventGoogleAnalytics Ads Show Static"));
    }

    [Fact]
    public void AnAdPausesTheSoundsAndTheMailButtonUntilItCloses()
    {
        // Three saved sign-in attempts keep startup from trying sign-in, so the sign-in call
        // counted later comes from closing the ad.
        Start(before: () => GameData.SavePlayerConnectionAttemps(3));
        AudioSource buyClick = Find("BuyClick").GetComponent<AudioSource>();
        buyClick.Play();
        // Showing an ad pauses the playing sound and hides the mail button.
        AppEventHandler.Instance.OnShow(MobusiMediation.AdTypes.INTERSTITIAL, "blank", "main-menu");
        Assert.True(buyClick.isPaused);
        Assert.False(Find("MailButton").activeSelf);

        AppEventHandler.Instance.OnClose(MobusiMediation.AdTypes.INTERSTITIAL, "blank", "main-menu");
        Engine.Frame();
        Assert.True(buyClick.isPlaying);
        Assert.True(Find("MailButton").activeSelf);
        Assert.Equal(1, Calls("initGameCenterManager"));
        // A second close of the same ad must not start sign-in again.
        AppEventHandler.Instance.OnClose(MobusiMediation.AdTypes.INTERSTITIAL, "blank", "main-menu");
        Assert.Equal(1, Calls("initGameCenterManager"));
    }

    [Theory]
    [InlineData(MobusiMediation.AdTypes.VIDEOREWARDED, "No video")]
    [InlineData(MobusiMediation.AdTypes.INTERSTITIAL, null)]
    public void OnlyAFailedRewardedVideoIsToldToThePlayer(MobusiMediation.AdTypes type, string title)
    {
        Start();
        // Only a failed rewarded video opens a dialog; after a failed interstitial there is no
        // Title object, so the null-conditional read yields null.
        AppEventHandler.Instance.OnError("no fill", type, "zone");
        Assert.Equal(title, Find("Title")?.GetComponent<UILabel>().text);
    }

    [Fact]
    public void SignInUnlocksTheScoreAchievementsAndLoadsTheScore()
    {
        Start();
        // A saved high score of 150000 is enough for all three score achievements.
        GameData.SaveHighScore(150000);
        GameData.SaveShowingLeaderboard(true);
        // A failed sign-in answer leaves the player disconnected and loads no score.
        Store("OnGameCenterAuth", false);
        Assert.False(GameData.LoadPlayerConnected());
        Assert.Equal(0, Calls("loadCurrentPlayerScore"));
        // A successful one unlocks the achievements in order, shows the leaderboard the saved flag
        // asked for and clears that flag, then loads the remote score.
        AppEventHandler.Instance.OnGameCenterAuth(true);
        Assert.Equal(new[] { "UnlockAchievement achievement_slow_robber", "UnlockAchievement achievement_regular_robber", "UnlockAchievement achievement_fast_robber" },
            Bridge.Calls.Where(c => c.StartsWith("UnlockAchievement")));
        Assert.Equal(1, Calls("showLeaderboard leaderboard_high_score"));
        Assert.Equal(1, Calls("loadCurrentPlayerScore leaderboard_high_score"));
        Assert.True(GameData.LoadPlayerConnected());
        Assert.False(GameData.LoadShowingLeaderboard());

        // A relaunch with the player saved as connected loads the score without starting sign-in
        // again.
        Start(keepData: true);
        Assert.Equal(0, Calls("initGameCenterManager"));
        Assert.Equal(1, Calls("loadCurrentPlayerScore"));
    }

    [Fact]
    public void SignInIsTriedOnTheFirstThreeStartsOnly()
    {
        Start();
        Start(keepData: true);
        Start(keepData: true);
        // The third start still tries sign-in once and the fourth does not, so only the first
        // three starts try.
        Assert.Equal(1, Calls("initGameCenterManager"));
        Start(keepData: true);
        Assert.Equal(0, Calls("initGameCenterManager"));
    }

    [Fact]
    public void TheLoadedScoreKeepsTheHigherOnBothSides()
    {
        Start();
        GameData.SaveHighScore(5000);
        // A higher remote score replaces the local one and its label, and nothing is reported
        // back.
        AppEventHandler.Instance.OnScoreLoaded(true, 9000);
        Assert.Equal(9000, GameData.LoadHighScore());
        Assert.Equal("9000", Text("HighScore"));
        Assert.Equal(0, Calls("reportScore"));

        // A lower remote score makes the higher local 9000 get reported; a failed load changes
        // nothing, even with a larger value.
        AppEventHandler.Instance.OnScoreLoaded(true, 100);
        Assert.Equal(1, Calls("reportScore 9000 leaderboard_high_score"));
        AppEventHandler.Instance.OnScoreLoaded(false, 99999);
        Assert.Equal(9000, GameData.LoadHighScore());
    }

    [Fact]
    public void ANewVersionIsSeenUntilItIsStored()
    {
        bool firstLoad = false;
        // IsFirstLoad is read before the scene is built, so it sees no stored data; startup then
        // stores the current version.
        Start(before: () => firstLoad = GameData.IsFirstLoad());
        Assert.True(firstLoad);
        Assert.False(GameData.IsFirstLoad());
        Assert.Equal("1.4.0", GameData.LoadBundleVersion());
        Assert.False(AppEventHandler.FirstTimeNewVersion());

        // An older stored version counts as new until UpdateToNewVersion stores the current one;
        // an empty stored version does not count.
        GameData.SaveBundleVersion("1.3.0");
        Assert.True(AppEventHandler.FirstTimeNewVersion());
        AppEventHandler.UpdateToNewVersion();
        Assert.False(AppEventHandler.FirstTimeNewVersion());
        GameData.SaveBundleVersion("");
        Assert.False(AppEventHandler.FirstTimeNewVersion());
    }
}
