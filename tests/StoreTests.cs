/*
 * Covers buying through the store bridge: product registration and restore at startup, the first
 * menu ad, unlocking and selecting vehicles, what packs add, consuming, failed purchases, and
 * buying bucks from the save-me screen. Tests seed paid marks with Bridge.MarkPaid, then trigger
 * purchases with Bridge.buyProduct or fake store answers through Play.Store. Results are read from
 * saved stock and flags, the purchase manager's lists, the transaction-finished event and the
 * dialog's title. Relaunching with keepData shows what restore keeps or takes back on each start.
 */
using System.Linq;
using AlleTro;
using I2.Loc;
using Purchases;
using UnityEngine;
using Xunit;
using static Play;

public class StoreTests
{
    [Fact]
    public void StartUpRegistersTheProductsConnectsTheStoreAndShowsTheFirstAd()
    {
        Start(before: () =>
        {
            GameData.SaveTutorial(false);
            LocalizationManager.CurrentLanguage = "Spanish";
            // Double coins is marked paid before startup, so the restore at startup saves it.
            Bridge.MarkPaid(AppEventHandler.DoubleCoinsId);
        });
        Assert.Contains(AppEventHandler.NoAdsId, Bridge.Products);
        Assert.Contains(AppEventHandler.GetPlayerId(3), Bridge.Products);
        Assert.Contains(AppEventHandler.GetSkinId(2), Bridge.Products);
        Assert.Contains(AppEventHandler.PackBoostId, Bridge.Products);
        Assert.Contains(PurchasesManager.Instance.BuckPacks[0].Id, Bridge.Products);
        Assert.True(GameData.LoadCoinsx2());
        // Startup registers the products and leaves the carousel camera off.
        Assert.False(Find("CarouselView").GetComponent<Camera>().enabled);

        Frames(35);
        // The first menu ad is logged with the main-menu zone within 35 frames, and the mail
        // button is shown.
        Assert.Equal(1, Calls("logEventGoogleAnalytics Ads Show Static main-menu"));
        Assert.True(Find("MailButton").activeSelf);
        Engine.SendToAll("OnApplicationPause", true);
        // The first notification scheduled on pause is in the language set before startup.
        Assert.Equal("¡Los ladrones vuelven a la carretera!", Bridge.Notifications[0].Value);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void NoFirstAdDuringTheTutorialOrAfterNoAdsWasBought(bool tutorial, bool noAds)
    {
        Start(before: () =>
        {
            GameData.SaveTutorial(tutorial);
            GameData.SaveNoAds(noAds);
            GameData.SavePlayerConnectionAttemps(3);
        });
        Frames(60);
        // Neither the tutorial nor a bought no-ads shows any ad in 60 frames.
        Assert.Equal(0, Calls("logEventGoogleAnalytics Ads"));
        // With attempts at 3, only the no-ads launch starts sign-in.
        Assert.Equal(noAds ? 1 : 0, Calls("initGameCenterManager"));
    }

    [Fact]
    public void APaidVehicleIsUnlockedSavedSelectedAndShown()
    {
        Start();
        string reddilo = AppEventHandler.GetPlayerId(2);
        Bridge.MarkPaid(reddilo);
        bool? finished = null;
        AppEventHandler.Instance.OnTransactionFinished += succeeded => finished = succeeded;
        // The buying flag is set by hand so the test can show a finished purchase clears it.
        ShopCharacter.instance.buying = true;
        Bridge.buyProduct(reddilo);
        // A paid vehicle purchase raises the finished event with success, unlocks and saves the
        // vehicle, selects it in prefs and shows its clone.
        Assert.True(finished);
        Assert.False(ShopCharacter.instance.buying);
        Assert.True(PurchasesManager.Instance.Vehicles[2].IsUnlocked);
        Assert.True(GameData.LoadUnlockCar(2));
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedCar"));
        Assert.True(Find("Reddilo(Clone)").activeSelf);

        // Selecting another car removes the old clone and shows the new one.
        ShopCharacter.Instance.SelectCar(0);
        Assert.Null(Find("Reddilo(Clone)"));
        Assert.True(Find("Patrol(Clone)").activeSelf);
    }

    [Fact]
    public void PaidPacksAddTheirContentsAndDoubleCoinsAndNoAdsAreSaved()
    {
        Start();
        foreach (string id in new[] { AppEventHandler.PackStarterShopId, AppEventHandler.DoubleCoinsId, AppEventHandler.NoAdsId })
        {
            Bridge.MarkPaid(id);
            Bridge.buyProduct(id);
        }
        // The starter shop pack adds 5000 coins, 10 bucks and 3 shields and unlocks the starter
        // pack; double coins and no-ads are saved, and no-ads also reaches the game controller.
        Assert.True(ShopCharacter.Instance.IsStarterPackUnlocked());
        Assert.Equal(5000, GameData.LoadStock("Coins"));
        Assert.Equal(10, GameData.LoadStock("Bucks"));
        Assert.Equal(3, GameData.LoadStock("Shields"));
        Assert.True(GameData.LoadCoinsx2());
        Assert.True(GameData.LoadNoAds());
        Assert.True(GameController.Instance.noAds);
    }

    [Theory]
    [InlineData("BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE", "Store unavailable")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED", "Already owned")]
    [InlineData("BILLING_RESPONSE_RESULT_DEVELOPER_ERROR", "Purchase error")]
    [InlineData("BILLINGHELPERR_USER_CANCELLED", null)]
    public void AFailedPurchaseShowsTheDialogOfItsError(string error, string title)
    {
        Start();
        bool? finished = null;
        AppEventHandler.Instance.OnTransactionFinished += succeeded => finished = succeeded;
        ShopCharacter.instance.buying = true;
        // Each billing error opens its own dialog title, and user cancel opens none; in every case
        // buying is cleared and the event reports failure.
        Store("OnTransactionComplete", "FAILED", AppEventHandler.NoAdsId, error, false);
        Assert.Equal(title, Find("Title")?.GetComponent<UILabel>().text);
        Assert.False(ShopCharacter.instance.buying);
        Assert.False(finished);
    }

    [Fact]
    public void AnUnpaidPurchaseIsCancelledByTheStore()
    {
        Start();
        bool? finished = null;
        AppEventHandler.Instance.OnTransactionFinished += succeeded => finished = succeeded;
        // Buying an unpaid product fails and saves nothing.
        Bridge.buyProduct(AppEventHandler.NoAdsId);
        Assert.False(finished);
        Assert.False(GameData.LoadNoAds());
    }

    [Theory]
    [InlineData("BILLINGHELPERR_USER_CANCELLED")]
    [InlineData("BILLING_RESPONSE_RESULT_ERROR")]
    public void NutsBoughtFromSaveMeThatFailEndTheRun(string error)
    {
        Start();
        Playing(saveMe: true);
        GameData.SaveBuyingNutsFromSaveMe(true);
        Store("OnTransactionComplete", "FAILED", PurchasesManager.Instance.BuckPacks[0].Id, error, false);
        // User cancel opens no dialog and ends the run at once; other errors keep the run going
        // until the dialog is accepted.
        Dialog dialog = Find("Dialog")?.GetComponent<Dialog>();
        if (dialog != null)
        {
            Assert.True(GameAttribute.gameAttribute.isPlaying);
            dialog.OnAccept();
        }
        // Either way the run ends on the main menu and the save-me purchase flag is cleared.
        Assert.False(GameAttribute.gameAttribute.isPlaying);
        Assert.False(Find("SaveMe").activeSelf);
        Assert.True(Find("MainMenu").activeSelf);
        Assert.False(GameData.LoadBuyingNutsFromSaveMe());
    }

    [Fact]
    public void ConsumablePacksAreConsumedAndTheirAmountsAdded()
    {
        Start();
        foreach (string id in new[] { AppEventHandler.PackBoostId, PurchasesManager.Instance.CoinPacks[0].Id, PurchasesManager.Instance.BuckPacks[0].Id })
        {
            Bridge.MarkPaid(id);
            Bridge.buyProduct(id);
            // After purchase each consumable is consumed, so the store no longer holds it.
            Assert.False(Bridge.IsProductPurchased(id));
        }
        // The packs add 5 impulses, 5 multipliers, 12000 coins and 25 bucks, and none unlocks the
        // starter pack.
        Assert.Equal(5, GameData.LoadStock("Impulses"));
        Assert.Equal(5, GameData.LoadStock("Multipliers"));
        Assert.Equal(12000, GameData.LoadStock("Coins"));
        Assert.Equal(25, GameData.LoadStock("Bucks"));
        Assert.False(ShopCharacter.Instance.IsStarterPackUnlocked());
    }

    [Fact]
    public void ConsumingAnUnownedProductShowsTheBillingError()
    {
        Start();
        // Consuming a product that was never bought opens the purchase error dialog and adds
        // nothing.
        Bridge.Consume(AppEventHandler.PackBoostId);
        Assert.Equal("Purchase error", Text("Title"));
        Assert.Equal(0, GameData.LoadStock("Impulses"));
    }

    [Fact]
    public void ABuckPackBoughtFromSaveMeLetsTheRunGoOn()
    {
        Start();
        Playing(saveMe: true);
        GameData.SaveBuyingNutsFromSaveMe(true);
        string bucks = PurchasesManager.Instance.BuckPacks[0].Id;
        Bridge.MarkPaid(bucks);
        Bridge.buyProduct(bucks);
        // Life stays 0 right after the purchase and is restored within five frames, so the run
        // goes on with the save-me screen closed.
        Assert.Equal(0f, GameAttribute.gameAttribute.life);
        Frames(5);
        Assert.Equal(1f, GameAttribute.gameAttribute.life);
        Assert.True(GameAttribute.gameAttribute.isPlaying);
        Assert.False(Find("SaveMe").activeSelf);
        // The balance ends at 19, six below the 25 the same pack adds outside save-me.
        Assert.Equal(19, GameData.LoadStock("Bucks"));
    }

    [Fact]
    public void WhenTheStoreConnectsPaidProductsAreRestoredAndRefundedOnesTakenBack()
    {
        Start(before: () =>
        {
            GameData.SaveUnlockCar(true, 3);
            GameData.SaveCoinsx2(true);
            Bridge.MarkPaid(AppEventHandler.NoAdsId);
            Bridge.MarkPaid(AppEventHandler.GetSkinId(2));
            Bridge.MarkPaid(PurchasesManager.Instance.CoinPacks[0].Id);
        });
        // Restore at connection takes back locally saved items that were not paid, vehicle 3 and
        // double coins, and restores paid ones: no-ads, character 2, and the coin pack, which is
        // consumed for 10000 coins.
        Assert.False(GameData.LoadUnlockCar(3));
        Assert.False(PurchasesManager.Instance.Vehicles[3].IsUnlocked);
        Assert.False(GameData.LoadCoinsx2());
        Assert.True(GameData.LoadNoAds());
        Assert.True(GameController.Instance.noAds);
        Assert.True(PurchasesManager.Instance.Characters[2].IsUnlocked);
        Assert.Equal(10000, GameData.LoadStock("Coins"));

        Start(keepData: true, before: () =>
        {
            GameData.SavePackUnlocked("StarterPack", true);
            Bridge.MarkPaid(AppEventHandler.PackCarsId);
        });
        // A saved but unpaid starter pack is taken back, while the paid cars pack unlocks every
        // vehicle.
        Assert.False(ShopCharacter.Instance.IsStarterPackUnlocked());
        Assert.True(GameData.IsPackUnlocked("AllPlayers"));
        Assert.All(PurchasesManager.Instance.Vehicles, vehicle => Assert.True(vehicle.IsUnlocked));

        // This start marks nothing paid beforehand, so the cars pack and vehicle 3 are taken back.
        Start(keepData: true);
        Assert.False(GameData.IsPackUnlocked("AllPlayers"));
        Assert.False(PurchasesManager.Instance.Vehicles[3].IsUnlocked);
    }
}
