/*
 * Checks what the player sees on screen: the debug menu, the siren and wheel animations, vehicle
 * level limits, the pack banner, and the social reward buttons with their layout and payout. Each
 * test launches through Play.Start, sometimes seeding saved data, language, prices or installed
 * apps in the before callback, then drives controllers directly and reads labels, components and
 * active flags. Several tests relaunch with keepData to show what startup does with data already
 * saved.
 */
using System;
using System.Linq;
using AlleTro;
using I2.Loc;
using Purchases;
using UnityEngine;
using Xunit;
using static Play;

public class ScreenTests
{
    [Fact]
    public void TheDebugMenuChangesLanguageSkipsTheTutorialResetsAndReloads()
    {
        Start();
        DebugController debug = Find("Debug").GetComponent<DebugController>();
        Assert.Equal("English", Text("Language"));
        // Each call moves to the next language in this order and wraps back to English after four
        // steps.
        foreach (string language in new[] { "Spanish", "Chinese (Simplified)", "Chinese (Traditional)", "English" })
        {
            debug.ChangeLanguage();
            Assert.Equal(language, Text("Language"));
        }

        Find("MainMenu").SetActive(false);
        Find("Tutorial").SetActive(true);
        // Skipping from the tutorial saves it as done, hides the tutorial and brings back the main
        // menu; resetting data sets the tutorial as pending again.
        debug.SkipTutorial();
        Assert.False(GameData.LoadTutorial());
        Assert.False(Find("Tutorial").activeSelf);
        Assert.True(Find("MainMenu").activeSelf);
        debug.ResetData();
        Assert.True(GameData.LoadTutorial());

        GUIController before = GUIController.Instance;
        // Reload rebuilds through the scene builder Play.Start stored, and the frame lets it
        // finish; afterwards there is a new GUI controller and exactly one GUI object.
        debug.Reload();
        Engine.Frame();
        Assert.NotSame(before, GUIController.Instance);
        Assert.Single(Engine.SceneObjects, o => o.name == "GUI");
    }

    [Fact]
    public void ThePoliceSirenPulsesBlueThenRed()
    {
        Start();
        LensFlare blue = Find("BlueLight").GetComponent<LensFlare>();
        LensFlare red = Find("RedLight").GetComponent<LensFlare>();
        Assert.Equal(10f, blue.fadeSpeed);
        float maxBlue = 0f, maxRed = 0f;
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            // The two lights never glow together above 0.05.
            Assert.False(blue.brightness > 0.05f && red.brightness > 0.05f);
            // Red may light only once blue has peaked above 0.95, so each cycle goes blue first,
            // then red.
            Assert.True(maxRed == 0f || red.brightness > 0.05f || maxBlue > 0.95f);
            maxBlue = Math.Max(maxBlue, blue.brightness);
            maxRed = Math.Max(maxRed, red.brightness);
        }
        // Over 60 frames each light peaks between 0.95 and 1.15.
        Assert.InRange(maxBlue, 0.95f, 1.15f);
        Assert.InRange(maxRed, 0.95f, 1.15f);
    }

    [Theory]
    [InlineData(false, 0f, 25.2f)]
    [InlineData(true, 0f, 334.8f)]
    [InlineData(false, 100f, 0f)]
    public void TheWheelTurnsEverySecondFrameNearThePlayerUntilDisabled(bool reversed, float x, float angle)
    {
        Start();
        WheelRotation wheel = Find("Wheel").GetComponent<WheelRotation>();
        // At x 0 the wheel is near the player and turns; at x 100 it stays at 0 degrees.
        wheel.transform.position = new Vector3(x, 0f, 10f);
        wheel.changeDirection = reversed;
        wheel.EnableRotation();
        Frames(2);
        // Two frames give 25.2 degrees, or 334.8 (360 minus 25.2) when reversed, checked to two
        // decimals.
        Assert.Equal(angle, wheel.transform.localEulerAngles.x, 2);
        wheel.DisableRotation();
        // After disabling, four more frames leave the angle unchanged.
        Frames(4);
        Assert.Equal(angle, wheel.transform.localEulerAngles.x, 2);
    }

    [Fact]
    public void VehicleLevelsAreClampedOnTheFirstLoadAndOnANewVersionOnly()
    {
        // A nitro level of 9 saved for vehicle 3 before the first load reads back as 8.
        Start(before: () => GameData.SaveNitroLevel(9, 3));
        VehicleData[] vehicles = PurchasesManager.Instance.Vehicles;
        Assert.Equal(1, vehicles[1].NitroLevel);
        Assert.Equal(2, vehicles[2].ShieldLevel);
        Assert.Equal(8, vehicles[3].NitroLevel);
        // Vehicle 0 stays at level 1 after the upgrade calls.
        vehicles[0].UpgradeNitro();
        vehicles[0].UpgradeScoreMultiplier();
        Assert.Equal(1, vehicles[0].NitroLevel);
        Assert.Equal(1, vehicles[0].ScoreMultiplierLevel);
        GameObject car = vehicles[1].Vehicle;
        Assert.Equal("Interceptor(Clone)", car.name);
        // The vehicle's model is an inactive clone made at load.
        Assert.False(car.activeSelf);

        // A level below the limit survives a relaunch of the same version, but once an older
        // version is stored the limits run again and lift vehicle 1 back to 1.
        GameData.SaveNitroLevel(0, 1);
        Start(keepData: true);
        Assert.Equal(0, PurchasesManager.Instance.Vehicles[1].NitroLevel);
        GameData.SaveBundleVersion("1.3.0");
        Start(keepData: true);
        Assert.Equal(1, PurchasesManager.Instance.Vehicles[1].NitroLevel);
    }

    [Fact]
    public void TheBannerShowsTheStarterPackWithTheOfferPriceWhileTheOfferRuns()
    {
        Start(before: () =>
        {
            Bridge.SetPrice(AppEventHandler.PackStarterId, "0.99", "EUR");
            Bridge.SetPrice(AppEventHandler.PackStarterShopId, "1.99", "EUR");
            Bridge.SetPrice(AppEventHandler.PackBoostId, "2.99", "EUR");
        });
        // The banner only fills its labels once active.
        Find("ShopBoostBanner").SetActive(true);
        Assert.True(Find("StarterPack").activeSelf);
        Assert.False(Find("BoostPack").activeSelf);
        // While the offer runs the starter pack shows the offer product's price and the shop
        // product's price is not used.
        Assert.Equal("0.99 EUR", Text("StarterPrice"));
        Assert.Equal("2.99 EUR", Text("BoostPrice"));
        Assert.Equal("X5000", Text("StarterCoins"));
        Assert.Equal("X5", Text("BoostImpulses"));

        // An offer started 48 hours ago is over, so showing the banner again switches to the shop
        // price.
        GameData.SaveOfferStartTime(DateTime.UtcNow.AddHours(-48));
        GUIController.Instance.ShowBanner();
        Assert.Equal("1.99 EUR", Text("StarterPrice"));
    }

    [Fact]
    public void APurchaseSwapsTheBundlesOnlyAfterAPaidStarterPack()
    {
        Start();
        Find("ShopBoostBanner").SetActive(true);
        ShopBoostBannerController banner = Find("ShopBoostBanner").GetComponent<ShopBoostBannerController>();
        // Clicking an unpaid starter pack leaves the banner as it was.
        banner.OnStarterPackClicked();
        Assert.True(Find("StarterPack").activeSelf);

        // Once the starter pack is paid, the banner swaps to the boost pack and the starter pack
        // counts as unlocked.
        Bridge.MarkPaid(AppEventHandler.PackStarterId);
        banner.OnStarterPackClicked();
        Assert.False(Find("StarterPack").activeSelf);
        Assert.True(Find("BoostPack").activeSelf);
        Assert.True(ShopCharacter.Instance.IsStarterPackUnlocked());

        // The boost pack stays on the banner after its purchase, and the impulses total 8.
        Bridge.MarkPaid(AppEventHandler.PackBoostId);
        banner.OnBoostPackClicked();
        Assert.True(Find("BoostPack").activeSelf);
        Assert.Equal(8, GameData.LoadStock("Impulses"));
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, true)]
    [InlineData(RuntimePlatform.IPhonePlayer, false)]
    public void TheRewardsAreLabelledClaimedOnesHiddenAndGooglePlusShownOnAndroidOnly(RuntimePlatform platform, bool googlePlus)
    {
        // Twitter is saved as claimed before the scene is built.
        Start(platform, () => GameData.SocialNetworkRewardClaimed("Twitter", true));
        Assert.Equal("200", Text("FacebookReward"));
        Assert.True(Find("FacebookButton").activeSelf);
        Assert.False(Find("TwitterButton").activeSelf);
        // A claimed network's button is hidden and its reward label left empty.
        Assert.Equal("", Text("TwitterReward"));
        // The Google Plus button shows only on Android, and Weibo stays hidden outside the Chinese
        // layouts.
        Assert.Equal(googlePlus, Find("GooglePlusButton").activeSelf);
        Assert.False(Find("WeiboButton").activeSelf);
    }

    [Theory]
    [InlineData("Chinese (Simplified)", "WeiboButton")]
    [InlineData("Chinese (Traditional)", "GooglePlusButton")]
    public void ChineseLayoutsStackWeiboAndTheNetworksUnderIt(string language, string aboveFacebook)
    {
        // Setting the language before the build picks the Chinese layout at startup.
        Start(before: () => LocalizationManager.CurrentLanguage = language);
        Assert.True(Find("WeiboButton").activeSelf);
        Assert.False(Find("TwitterButton").activeSelf);
        // Facebook shows only in Traditional Chinese; in both layouts Google Plus is anchored
        // under Weibo with these offsets, and in Traditional Chinese Facebook is anchored under
        // Google Plus.
        Assert.Equal(aboveFacebook == "GooglePlusButton", Find("FacebookButton").activeSelf);
        UISprite google = Find("GooglePlusButton").GetComponent<UISprite>();
        Assert.Same(Find("WeiboButton").transform, google.topAnchor.target);
        Assert.Equal(-228, google.topAnchor.absolute);
        Assert.Equal(-423, google.bottomAnchor.absolute);
        Assert.Equal(-193, Find("WeiboButton").GetComponent<UISprite>().leftAnchor.absolute);
        if (aboveFacebook == "GooglePlusButton")
        {
            Assert.Same(google.transform, Find("FacebookButton").GetComponent<UISprite>().topAnchor.target);
        }

        // Claiming Weibo and relaunching hides Weibo, while Google Plus still shows.
        Find("SocialReward").GetComponent<SocialRewardController>().OnClickWeiboButton();
        Start(keepData: true);
        Assert.False(Find("WeiboButton").activeSelf);
        Assert.True(Find("GooglePlusButton").activeSelf);
    }

    [Fact]
    public void AClickOpensTheInstalledAppClaimsAndPaysOnceOnReturn()
    {
        // The Facebook app is marked installed so the click opens it through its scheme instead of
        // the web page.
        Start(RuntimePlatform.IPhonePlayer, () => Bridge.SetInstalled("com.facebook.katana"));
        // The click hides the button and saves the claim at once, while the coins wait until the
        // app resumes.
        Find("SocialReward").GetComponent<SocialRewardController>().OnClickFacebookButton();
        Assert.Equal(1, Calls("openUrl fb://facewebmodal"));
        Assert.False(Find("FacebookButton").activeSelf);
        Assert.True(GameData.IsSocialNetworkRewardClaimed("Facebook"));

        // The first resume pays 200 coins and opens a thank-you dialog with no cancel button;
        // accepting it shows the reward particles.
        Engine.SendToAll("OnApplicationPause", false);
        Assert.Equal(200, GameData.LoadStock("Coins"));
        Assert.Equal("Thank you!", Text("Title"));
        Assert.Null(Find("Cancel"));
        Find("Dialog").GetComponent<Dialog>().OnAccept();
        Assert.True(Find("RewardParticles").activeSelf);
        // A second resume pays nothing more, so the total stays at 200.
        Engine.SendToAll("OnApplicationPause", false);
        Assert.Equal(200, GameData.LoadStock("Coins"));
    }

    [Fact]
    public void OfflineAClickOpensTheWebPageButClaimsNothing()
    {
        Start(RuntimePlatform.IPhonePlayer);
        // Reachability is set after Start, which always sets it to reachable.
        Engine.Reachability = NetworkReachability.NotReachable;
        Find("SocialReward").GetComponent<SocialRewardController>().OnClickTwitterButton();
        Assert.Equal(1, Calls("openUrl https://twitter.com/examplestudio"));
        // Offline, the web page still opens but the button stays, nothing is claimed and resuming
        // pays no coins.
        Assert.True(Find("TwitterButton").activeSelf);
        Assert.False(GameData.IsSocialNetworkRewardClaimed("Twitter"));
        Engine.SendToAll("OnApplicationPause", false);
        Assert.Equal(0, GameData.LoadStock("Coins"));
    }
}
