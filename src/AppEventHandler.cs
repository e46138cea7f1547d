/*
 * Connects the game to the services it depends on: the Bridge wrapper for sign-in, leaderboards,
 * achievements, in-app billing and local notifications, the MobusiMediation ad SDK, and a Google
 * Analytics tracker. Awake publishes the static instance, hooks the sign-in callbacks and
 * registers the product catalogue once per process. Start then initialises ads, loads the
 * translated notification texts and leads the first interstitial through a promotions carousel and
 * several waiting coroutines. Billing runs in stages: store connect, then product details, then a
 * flag that Update turns into a full reconciliation of store ownership against saved GameData.
 * Purchase and consume callbacks grant items through PurchasesManager. Pause, resume and quit
 * hooks save data, schedule or clear notifications and suspend or resume play, and a static timer
 * drives interstitials on the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlleTro;

using UnityEngine;

/// <summary>
/// Clase encargada de manejar eventos del sistemas tales como los eventos de iOS
/// </summary>
public class AppEventHandler : MonoBehaviour, MobusiMediationDelegate
{
    /// <summary>
    /// Signature of OnApplicationDidBecameActive, which OnApplicationPause(false) raises each time
    /// the app returns to the foreground.
    /// </summary>
    public delegate void ApplicationDidBecameActive();

    /// <summary>
    /// Signature of OnTransactionFinished; the bool is true only on the success path of
    /// OnTransactionComplete and false on every failure path.
    /// </summary>
    public delegate void TransactionCompleteEventHandler(bool succeeded);
    /// <summary>
    /// Starts with an empty delegate, so it can be raised without a null check even when nothing
    /// has subscribed.
    /// </summary>
    public event ApplicationDidBecameActive OnApplicationDidBecameActive = delegate { };

    /// <summary>
    /// Raised last in OnTransactionComplete, after a successful product has already been granted.
    /// </summary>
    public event TransactionCompleteEventHandler OnTransactionFinished = delegate { };

    /// <summary>
    /// Invoked right after OnTransactionFinished(true). Because it is a public field rather than an
    /// event, any caller can replace or invoke it.
    /// </summary>
    public Action OnPlayerMadeAPurchase = delegate { };
    /// <summary>
    /// Paired index by index with AchievementPoints: OnGameCenterAuth unlocks Achievements[i] once
    /// the saved high score reaches AchievementPoints[i]. Both arrays must therefore keep the same
    /// length and order.
    /// </summary>
    public static readonly string[] Achievements =
    {
        "achievement_slow_robber",
        "achievement_regular_robber",
        "achievement_fast_robber",
        "achievement_faster_robber",
        "achievement_the_fastest_robber",
    };
    /// <summary>
    /// Ascending score thresholds. For example, a high score of 150000 meets 2500, 10000 and
    /// 100000, so the first three achievement ids are unlocked.
    /// </summary>
    public static readonly int[] AchievementPoints = { 2500, 10000, 100000, 1000000, 2000000 };
    public static int RacesBetweenAds = 2;
    /// <summary>
    /// Static so that FirstTimeNewVersion and UpdateToNewVersion can read bundle data without an
    /// instance. It is assigned in Awake, so those static methods depend on Awake having run.
    /// </summary>
    private static AppEventHandlerData appData;
    /// <summary>
    /// DoubleCoinsId and NoAdsId are registered in InitBilling, granted by the switch in
    /// OnProcessingPurchasedProduct and reconciled in checkPendingPurchases. They are const because
    /// the switch needs constant case labels.
    /// </summary>
    public const string DoubleCoinsId = "com.lc.cop.car.chase.robber.racing.doublecoins";
    public const string NoAdsId = "com.lc.cop.car.chase.robber.racing.noads";
    public const string PackIniId = "com.lc.cop.car.chase.robber.racing.boostpackoffer";
    public const string PackStarterId = "com.lc.cop.car.chase.robber.racing.starterpackoffer";
    public const string PackSkinsId = "com.lc.cop.car.chase.robber.racing.pack02";

    public const string PackCarsId = "com.lc.cop.car.chase.robber.racing.unlockalloffer";
    public const string PackStarterShopId = "com.lc.cop.car.chase.robber.racing.starterpack";
    public const string PackBoostId = "com.lc.cop.car.chase.robber.racing.boostpack";
    public const string PackShopSkinsId = "com.lc.cop.car.chase.robber.racing.unlockallskins";
    public const string PackShopCarsId = "com.lc.cop.car.chase.robber.racing.unlockall";
    /// <summary>
    /// These private ids are only passed to the store in InitBilling; the rest of the catalogue
    /// comes from PurchasesManager.
    /// </summary>
    private const string player3Id = "com.lc.cop.car.chase.robber.racing.reddilo";
    private const string player4Id = "com.lc.cop.car.chase.robber.racing.darkbrownovi";
    private const string oldUnlockAllId = "com.lc.cop.car.chase.robber.racing.unlockall";
    /// <summary>
    /// Filled in Start from translations, one text per entry of NotificationsTime. It is null until
    /// Start runs, which is why OnApplicationPause checks it.
    /// </summary>
    private string[] NotificationsText;
    /// <summary>
    /// Built in Start as the translated free-gift text with the fuel icon on both sides.
    /// </summary>
    private string FreeGiftText;
    /// <summary>
    /// Delays in seconds, paired by index with NotificationsText: 48 hours is 172800, 5 days
    /// 432000, 7 days 604800, 15 days 1296000, 30 days 2592000 and 60 days 5184000.
    /// NotificationsText must hold at least as many entries as this array.
    /// </summary>
    private readonly int[] NotificationsTime = { 48/*horas*/ * 3600, 5 /*dias*/ * 86400, 7/*dias*/ * 86400, 15/*dias*/ * 86400, 2074000, 30/*dias*/ * 86400, 60/*dias*/ * 86400 };
    /// <summary>
    /// Seconds of qualifying main-menu time that Update accumulates in totalTime before it tries to
    /// show an interstitial.
    /// </summary>
    public float TimeBetweenAds = 30;
    /// <summary>
    /// Set in Awake from the runtime platform. It limits notifications, the carousel, ads and badge
    /// handling to the iPhone and Android players, so editor and desktop runs skip them.
    /// </summary>
    private bool isiOSorAndroid;

    #region properties
    /// <summary>
    /// Set by OnRetriveProductsFinised on success and cleared by Update right after it runs
    /// checkPendingPurchases. Reconciliation therefore happens once per successful product
    /// retrieval, in the next frame.
    /// </summary>
    private bool checkPurchases = false;

    /// <summary>
    /// Returns the object whose Awake ran most recently; a second AppEventHandler would overwrite
    /// it.
    /// </summary>
    public static AppEventHandler Instance { get { return instance; } }

    #endregion

    private const string admobPremiumAdUnit = "ADMOB_AD_UNIT_ID_PLACEHOLDER";

    private bool firstAppLauch = false;
    /// <summary>
    /// Set to true by OnMediationLoaded for interstitial or video-interstitial ads; FirstAd polls
    /// it before the first promotion.
    /// </summary>
    private bool firstAdLoaded = false;
    /// <summary>
    /// Static so the menu ad countdown survives scene reloads. Update, ShowPromotion and
    /// ResetAdvertisingTimer set it back to 0.
    /// </summary>
    private static float totalTime = 0;
    /// <summary>
    /// Race counter that starts at 1. UpdateAddRaces increments it and RasetAddRaces returns it to
    /// 1.
    /// </summary>
    private static int addRaces = 1;

    /// <summary>
    /// Static guard that makes InitBilling register products and subscribe billing handlers once
    /// per process, even if a new instance runs Awake. Subscribing twice would run each billing
    /// handler twice per callback.
    /// </summary>
    private static bool listnersAddedBilling = false;

    /// <summary>
    /// Set only once OnAchievementsLoaded has finished syncing.
    /// </summary>
    private bool achievementsLoaded = false;
    private int playerConnectionAttemps = 0;
    /// <summary>
    /// Cap used by InitAndroid: sign-in is started automatically on at most this many launches
    /// while the saved connected flag is false.
    /// </summary>
    private int maxConnectionAttemps = 3;
    private static AppEventHandler instance = null;
    /// <summary>
    /// Tracker component created in Awake and handed to the Bridge in Start.
    /// </summary>
    GoogleAnalyticsV3 googleAnalytics;

    /// <summary>
    /// Stays true until the first ad closes; OnClose uses it to start sign-in after that first ad
    /// only.
    /// </summary>
    bool firstAd = true;

    // ---------------------------------
    // AWAKE METHOD
    // ---------------------------------
    void Awake()
    {
        // Assigned first so that code reached from the calls below, or from other objects' Start
        // methods, can already use Instance.
        instance = this;

        // Cached before the analytics setup, which reads the game name, bundle id and bundle
        // version from it.
        appData = AppEventHandlerData.Instance;

        InitIOS();
        // No platform check guards this call, so the sign-in listeners are hooked on every
        // platform.
        InitAndroid();

        // The object is created inactive so that Unity defers the added component's Awake until
        // SetActive(true). The tracking code and bundle fields are therefore set before the
        // tracker initialises.
        GameObject googleAnalyticsObject = new GameObject("AnalyticsObject");
        googleAnalyticsObject.SetActive(false);
        googleAnalytics = googleAnalyticsObject.AddComponent<GoogleAnalyticsV3>();
        googleAnalytics.IOSTrackingCode = googleAnalytics.androidTrackingCode = "GA_TRACKING_ID_PLACEHOLDER";
        googleAnalytics.productName = appData.GameName;
        googleAnalytics.bundleIdentifier = appData.BundleId;
        googleAnalytics.bundleVersion = appData.BundleVersion;



        googleAnalyticsObject.SetActive(true);

        // Computed after the sign-in setup above and read by Start, Update, the pause hooks and
        // ShowPromotion.
        this.isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;

        // Registers the products and billing callbacks; the static listnersAddedBilling makes
        // repeat calls return early.
        InitBilling();

    }
    /// <summary>
    /// Registers every character and vehicle achievement id with the Bridge, skipping null or empty
    /// ids, then requests the achievement list. The result arrives in OnAchievementsLoaded.
    /// </summary>
    private void InitAchievements()
    {
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Characters.Length; i++)
        {
            if (!string.IsNullOrEmpty(Purchases.PurchasesManager.Instance.Characters[i].AchievementId))
            {
                Bridge.RegisterAchievement(Purchases.PurchasesManager.Instance.Characters[i].AchievementId);
            }
        }
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (!string.IsNullOrEmpty(Purchases.PurchasesManager.Instance.Vehicles[i].AchievementId))
            {
                Bridge.RegisterAchievement(Purchases.PurchasesManager.Instance.Vehicles[i].AchievementId);
            }
        }
        Bridge.LoadAchievements();
        Bridge.OnAchievementsLoaded += OnAchievementsLoaded;
        Bridge.addEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
    }
    /// <summary>
    /// Two-way sync for items not bought with real money. An item unlocked in the game but not
    /// obtained in the list pushes an unlock to the service; an item obtained in the list but
    /// locked in the game is unlocked locally. Items whose id is not in the list are skipped.
    /// </summary>
    private void OnAchievementsLoaded(List<AchievementInfo> achievementList)
    {
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Characters.Length; i++)
        {
            // Real-money items are excluded here; checkPendingPurchases reconciles their ownership
            // from the store instead.
            if (Purchases.PurchasesManager.Instance.Characters[i].Currency != Purchases.CurrencyType.RealMoney)
            {
                AchievementInfo currentAchievement = getAchievement(Purchases.PurchasesManager.Instance.Characters[i].AchievementId, achievementList);

                if (currentAchievement == null)
                {
                    continue;
                }

                //Unlock in GameCenter if the character is unlocked in app but not in GC
                if (Purchases.PurchasesManager.Instance.Characters[i].IsUnlocked && !currentAchievement.Obtained)
                {
                    Bridge.UnlockAchievement(currentAchievement.Id);
                }
                    //Unlock in App if the character is unlocked in GC but not in app.
                else if (!Purchases.PurchasesManager.Instance.Characters[i].IsUnlocked && currentAchievement.Obtained)
                {
                    Purchases.PurchasesManager.Instance.UnlockCharacter(i, false, true);
                }
            }
        }
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (Purchases.PurchasesManager.Instance.Vehicles[i].Currency != Purchases.CurrencyType.RealMoney)
            {
                AchievementInfo currentAchievement = getAchievement(Purchases.PurchasesManager.Instance.Vehicles[i].AchievementId, achievementList);

                if (currentAchievement == null)
                {
                    continue;
                }


                //Unlock in GameCenter if the character is unlocked in app but not in GC
                if (Purchases.PurchasesManager.Instance.Vehicles[i].IsUnlocked && !currentAchievement.Obtained)
                {
                    Bridge.UnlockAchievement(currentAchievement.Id);
                }
                    //Unlock in App if the character is unlocked in GC but not in app.
                else if (!Purchases.PurchasesManager.Instance.Vehicles[i].IsUnlocked && currentAchievement.Obtained)
                {
                    Purchases.PurchasesManager.Instance.UnlockVehicle(i, false, true);
                }
            }
        }

        // The handler detaches itself and its listener, so the sync runs once per InitAchievements
        // call.
        achievementsLoaded = true;
        Bridge.removeEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
        Bridge.OnAchievementsLoaded -= OnAchievementsLoaded;
    }

    /// <summary>
    /// List.Find returns null when no entry has a matching Id, and callers treat that as "skip this
    /// item".
    /// </summary>
    private AchievementInfo getAchievement(string id, List<AchievementInfo> achievementList)
    {
        return achievementList.Find(achievement => achievement.Id == id);
    }

    // ---------------------------------
    // START METHOD
    // ---------------------------------
    void Start()
    {
        // Starts the ad SDK with this object as its delegate. OnMediationLoaded later sets
        // firstAdLoaded, which FirstAd waits on.
        MobusiMediation.InitWithAppId("MOBUSI_APP_ID_PLACEHOLDER", this);
        Debug.Log("MOBUSIMEDIATION--> INIT MEDIATION");
        TranslationsManager translationsManager = TranslationsManager.Instance;

        // Seven texts, in the same order as the seven delays in NotificationsTime.
        NotificationsText = new string[]
        {
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_01"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_02"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_03"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_04"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_05"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_06"),
            translationsManager.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_07")
        };

        string iconGift = "⛽"; 
        FreeGiftText = iconGift+" "+translationsManager.GetTranslationWithFullId("NOTIFICACIONES/FREE_GIFT")+" "+iconGift;

        // Passes the tracker built in Awake; Unity always runs an object's Awake before its Start.
        Bridge.StartSessionGoogleAnalytics(googleAnalytics);

        if (isiOSorAndroid)
        {
            // The startup promotion path runs only when no-ads was not bought and LoadTutorial
            // returns false. If a carousel is present, it decides when FirstAd starts.
            if (!GameData.LoadNoAds() && !GameData.LoadTutorial())
            {
                CarouselPromotionsViewController carrousel = FindObjectOfType<CarouselPromotionsViewController>();
                // Looks the camera up by hierarchy path. If "UI Root/CarouselView" is renamed,
                // Find returns null and the GetComponent call throws.
                Camera carrouselCamera = carrousel != null ? carrousel.transform.Find("UI Root/CarouselView").GetComponent<Camera>() : null;
                if (carrouselCamera != null)
                {
                    carrouselCamera.enabled = false;
                }
                if(carrousel != null)
                {
                    Debug.Log("Carousel not Null");
                    carrouselCamera.enabled = false;
                    // The first callback reports whether the carousel was shown; if it was not,
                    // the camera is hidden again and FirstAd starts at once. The second callback
                    // runs when the carousel closes: it hides the camera, starts FirstAd and
                    // starts sign-in if the player is not connected.
                    carrousel.ShowIfMustShowOnStart(shown =>
                    {
                        Debug.Log("Carousel before shown: " + shown);
                        carrouselCamera.enabled = true;

                        if (!shown)
                        {
                            Debug.Log("Carousel not shown");
                            carrouselCamera.enabled = false;
                            // The coroutine is started by name, so the string must match the
                            // FirstAd method name exactly.
                            StartCoroutine("FirstAd");
                        }
                    }, () =>
                    {
                        Debug.Log("Carousel Closed");
                        carrouselCamera.enabled = false;
                        StartCoroutine("FirstAd");

                        if (!IsPlayerGameCenterAuthenticated())
                        {
                            Bridge.initGameCenterManager();
                        }
                    }, 5.0f);
                }
                else
                {
                    Debug.Log("Carousel is Null");
                    StartCoroutine("FirstAd");
                }
            }

            // With no-ads bought, no first ad follows, so sign-in starts here instead of after an
            // ad or carousel closes.
            if (isiOSorAndroid && GameData.LoadNoAds())
            {
                //Init GameCenter if there's no ad to show.
                if(!IsPlayerGameCenterAuthenticated())
                    Bridge.initGameCenterManager();
            }


            // Clears notifications scheduled at the last pause or quit and resets the badge; new
            // ones are scheduled at the next pause.
            Bridge.RequestNotificationPermissions();	
            Bridge.CancelAllLocalNotifications();
            Bridge.ApplicationIconBadgeNumber(0);
        }

        GameData.DisableFirstTimeUseBehaviourIfNecessary();
    }

    /// <summary>
    /// Polls once per second until an interstitial has loaded, waits one more second, then hands
    /// over to the loading and GUI waits that end in ShowPromotion. If no interstitial ever loads,
    /// it keeps polling.
    /// </summary>
    private IEnumerator FirstAd() {
        while (!firstAdLoaded) {
            Debug.Log(">> Waiting one more second");
            yield return new WaitForSeconds(1.0f);
        }
        yield return new WaitForSeconds(1.0f);
        if (firstAdLoaded) {
            DelayedGUIControllerMobusi();
        }
    }

    void DelayedGUIControllerMobusi()
    {
        StartCoroutine(waitUntilGUIControllerMobusi());
    }

    /// <summary>
    /// Yields each frame until PatternSystem reports that loading is complete, then starts
    /// DelayedShowPromotion.
    /// </summary>
    private IEnumerator waitUntilGUIControllerMobusi()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedShowPromotion();

    }

    void InitIOS()
    {
    }
    /// <summary>
    /// Hooks the sign-in, score-loaded and disconnect callbacks and replays a saved successful
    /// sign-in. It also starts sign-in automatically on early launches.
    /// IsPlayerGameCenterAuthenticated only reads the saved connected flag.
    /// </summary>
    void InitAndroid()
    {
        Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
        Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
        Bridge.addEventListener("PLAYER_DISCONNECTED");

        Bridge.OnGameCenterAuth += OnGameCenterAuth;
        Bridge.OnScoreLoaded += OnScoreLoaded;
        Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

        // When the saved flag says connected, OnGameCenterAuth(true) runs immediately, so
        // leaderboard and achievement work does not wait for a callback.
        if (IsPlayerGameCenterAuthenticated())
        {
            OnGameCenterAuth(true);
        }
        int attempts = GameData.LoadPlayerConnectionAttemps();
        // Example for a player who never connected: saved attempts 0, 1 and 2 each start sign-in
        // and save 1, 2 and 3. From then on attempts is 3, so nothing starts. When the flag says
        // connected, the counter still grows but initGameCenterManager is skipped.
        if (GameData.LoadPlayerConnected() || attempts < maxConnectionAttemps)
        {
            attempts++;
            GameData.SavePlayerConnectionAttemps(attempts);
            if (!IsPlayerGameCenterAuthenticated())
            {
                Bridge.initGameCenterManager();
            }
        }
    }


    /// <summary>
    /// Registers the fixed ids, every real-money vehicle and character that has a product id, and
    /// every pack id. It then hooks the purchase, consume and setup callbacks and loads the store;
    /// the connect result goes to OnBillingConnected.
    /// </summary>
    void InitBilling()
    {
        if (listnersAddedBilling)
        {
            return;
        }
        Bridge.addProduct(DoubleCoinsId);
        Bridge.addProduct(NoAdsId);
        Bridge.addProduct(player3Id);
        Bridge.addProduct(player4Id);
        Bridge.addProduct(oldUnlockAllId);
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Vehicles.Length; i++)
        {
            // Only real-money items with a non-empty product id are store products; soft-currency
            // items are unlocked inside the game.
            if (Purchases.PurchasesManager.Instance.Vehicles[i].Currency == Purchases.CurrencyType.RealMoney && !string.IsNullOrEmpty(Purchases.PurchasesManager.Instance.Vehicles[i].ProductId))
            {
                Bridge.addProduct(Purchases.PurchasesManager.Instance.Vehicles[i].ProductId);
            }
        }
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Characters.Length; i++)
        {
            if (Purchases.PurchasesManager.Instance.Characters[i].Currency == Purchases.CurrencyType.RealMoney && !string.IsNullOrEmpty(Purchases.PurchasesManager.Instance.Characters[i].ProductId))
            {
                Bridge.addProduct(Purchases.PurchasesManager.Instance.Characters[i].ProductId);
            }
        }
        // Pack lists are registered without filtering, so every pack needs a valid Id.
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.Packs)
        {
            Bridge.addProduct(pack.Id);
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.CoinPacks)
        {
            Bridge.addProduct(pack.Id);
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.BuckPacks)
        {
            Bridge.addProduct(pack.Id);
        }
        Bridge.addEventListener("ON_PRODUCT_PURCHASED");
        Bridge.addEventListener("ON_PRODUCT_CONSUMED");
        Bridge.OnProductConsumed += OnProductConsumed;
        Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
        Bridge.OnBillingConnected += OnBillingConnected;
        Bridge.OnTransactionComplete += OnTransactionComplete;
        // Handlers are attached before loadStore, so callbacks fired while the store loads reach
        // them.
        Bridge.SubscribeInAppPurchases();
        Bridge.loadStore();
        listnersAddedBilling = true;
    }

    private void OnApplicationQuit()
    {
        // Persists GameData on quit; OnApplicationPause also saves whenever the app is paused.
        GameData.SaveToDisk();

    }

    /// <summary>
    /// Detaches the three sign-in callbacks hooked in InitAndroid, so the Bridge stops calling into
    /// a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Bridge.OnGameCenterAuth -= OnGameCenterAuth;
        Bridge.OnScoreLoaded -= OnScoreLoaded;
        Bridge.OnPlayerDisconnected -= OnPlayerDisconnected;
    }

    /// <summary>
    /// On pause it saves missions and data, pauses audio, schedules all re-engagement notifications
    /// plus a free-gift reminder, and suspends gameplay. On resume it restores audio, refreshes the
    /// free box, clears notifications and the badge, resumes a suspended game and raises
    /// OnApplicationDidBecameActive.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            GameData.SaveMissionsAttributes();
            if(SoundManager.Instance != null){
                SoundManager.Instance.PauseAllSounds();
            }
            GameData.SaveToDisk();
            // NotificationsText is still null if a pause arrives before Start, and in that case no
            // notifications are scheduled.
            if (isiOSorAndroid && NotificationsText != null)
            {
                for (int i = 0; i < NotificationsTime.Length; i++)
                {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                // The free-gift reminder is scheduled only when no free box is available right
                // now.
                if (ShopCharacter.Instance != null && !ShopCharacter.Instance.IsFreeBoxAvailable())
                {
                    // Seconds remaining until the next free box and until the box reset, computed
                    // as tick differences from DateTime.UtcNow.
                    int timeLeftToNextBox = (int)new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    int timeLeftToResetBoxes = (int)new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    // When MaxFreeBoxes is true, only the reset can bring a new box, so the reset
                    // delay is used. Otherwise the earlier of the two is used: next box in 3600 s
                    // and reset in 7200 s schedules the reminder at 3600 s.
                    if(ShopCharacter.Instance.MaxFreeBoxes()){
                        Bridge.ScheduleNotification(timeLeftToResetBoxes, FreeGiftText, true, 1);

                    }else{
                        Bridge.ScheduleNotification(timeLeftToNextBox<timeLeftToResetBoxes?timeLeftToNextBox:timeLeftToResetBoxes, FreeGiftText, true, 1);
                    }


                }

            }
            if (GameAttribute.gameAttribute != null && GUIController.instance != null)
            {
                // Suspends when a run is not paused or a resume is in progress, so the player
                // returns to a suspended game.
                if (!GameAttribute.gameAttribute.pause || GUIController.instance.IsResuming())
                {
                    GUICallbacks.instance.OnClickGPSuspend();
                }
            }
        }
        else
        {
            if(SoundManager.Instance != null){
                SoundManager.Instance.ResumeAllSounds();
            }
            if (GUIController.Instance != null)
            {
                GUIController.Instance.FreeBox();
            }
            if (isiOSorAndroid)
            {
                Bridge.CancelAllLocalNotifications();
                Bridge.ApplicationIconBadgeNumber(0);
            }
            // Only a game that was suspended at pause time is resumed here.
            if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended)
            {
                GUICallbacks.instance.OnClickGPResumeSuspend();
            }
            OnApplicationDidBecameActive();
        }
    }

    private void delayedShowPromotion()
    {
        StartCoroutine(DelayedShowPromotion());
    }

    /// <summary>
    /// Yields one frame at a time until a GUIController exists and the news panel is closed, so the
    /// interstitial never opens over the news.
    /// </summary>
    private IEnumerator DelayedShowPromotion()
    {
        while (GUIController.Instance == null || GUIController.Instance.IsPanelNews())
        {
            yield return (0);
        }
        ShowPromotion();
    }
/// <summary>
/// Each frame it advances the main-menu ad timer, runs any deferred purchase reconciliation and
/// handles the Escape key, which Unity also reports for the Android back button.
/// </summary>
void Update() {
        // The timer runs only on device, after loading completes, outside the tutorial, while not
        // playing, and on the start panel with no reward or news panel open.
        if (isiOSorAndroid && PatternSystem.instance.GetLoadingComplete() && !GameData.LoadTutorial() &&
            GameAttribute.gameAttribute != null && !GameAttribute.gameAttribute.isPlaying &&
            GUIController.Instance != null && GUIController.instance.IsPanelIni() && !GUIController.instance.IsPanelReward() && !GUIController.instance.IsPanelNews()) {
            // Time spent on the rate-me panel is not counted toward the next ad.
            if (!GUIController.Instance.IsPanelRateMe()) {
                totalTime += Time.deltaTime;
            } 
            // Example: with TimeBetweenAds at 30, about 30 s of qualifying frames triggers an
            // attempt. If the interstitial is not ready, a fetch starts instead. The timer resets
            // either way, so the next attempt comes another 30 s later.
            if (totalTime >= TimeBetweenAds && GUIController.instance.IsPanelIni() && GameController.Instance != null && !GameController.instace.noAds) {
                if (MobusiMediation.isInterstitialReady()) {
                    Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu", null);
                    MobusiMediation.ShowInterstitialWithZone("main-menu");
                } else {
                    Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
                    MobusiMediation.FetchInterstitialAd();
                }
                totalTime = 0;
            }
        }
        // Runs the reconciliation one frame after product retrieval succeeds, then clears the flag
        // so it happens only once.
        if (checkPurchases) {
            checkPendingPurchases();
            checkPurchases = false;
        }

        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Pauses a running game first, unless the pause or consumables panel is already open,
            // then opens the quit dialog handled by OnQuitDialogComplete.
            if (GUIController.Instance != null && !GUIController.instance.IsPanelPause() && !GUIController.instance.IsPanelConsumibles()) {
                GUICallbacks.instance.OnClickGPPause();
            }
            if (GUIController.Instance != null) {
                Dialog quitDialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
                quitDialog.OnComplete += OnQuitDialogComplete;
            }
        }
    }

    /// <summary>
    /// On confirm, schedules the same notifications as a pause and then calls Application.Quit, so
    /// the reminders are in place before the app ends.
    /// </summary>
    private void OnQuitDialogComplete(bool result)
    {
        if (result)
        {
            // NotificationsText is set by this point, because the dialog is only created from
            // Update and Unity runs Start before the first Update.
            if (isiOSorAndroid)
            {
                //Notifications
                for (int i = 0; i < NotificationsTime.Length; i++)
                {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                if (ShopCharacter.Instance != null && !ShopCharacter.Instance.IsFreeBoxAvailable())
                {
                    int timeLeftToNextBox = (int)new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    int timeLeftToResetBoxes = (int)new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    if (ShopCharacter.Instance.MaxFreeBoxes())
                    {
                        Bridge.ScheduleNotification(timeLeftToResetBoxes, FreeGiftText, true, 1);
                    }
                    else
                    {
                        Bridge.ScheduleNotification(timeLeftToNextBox < timeLeftToResetBoxes ? timeLeftToNextBox : timeLeftToResetBoxes, FreeGiftText, true, 1);
                    }
                }
            }
            Application.Quit();
        }
    }
    void OnApplicationDidEnterBackground()
    {
    }
    void OnApplicationWillResignActive()
    {
    }
    void OnApplicationDidBecomeActive()
    {
    }

    /// <summary>
    /// Reports the saved connected flag from GameData, not a live query of the service.
    /// </summary>
    public static bool IsPlayerGameCenterAuthenticated()
    {
        return GameData.LoadPlayerConnected();

    }

    /// <summary>
    /// Saves the sign-in result. On success it opens a pending leaderboard request, loads the
    /// player's score (answered in OnScoreLoaded) and unlocks every score achievement already
    /// reached.
    /// </summary>
    public void OnGameCenterAuth(bool resultIsSucceeded)
    {
        GameData.SavePlayerConnected(resultIsSucceeded);
        if (!resultIsSucceeded)
        {
            return;
        }
        // The flag is cleared before the leaderboard is shown, so a pending request opens only
        // once.
        if (GameData.LoadShowingLeaderboard())
        {
            GameData.SaveShowingLeaderboard(false);
            Bridge.showLeaderboard(appData.LeaderboardId);
        }
        Bridge.loadCurrentPlayerScore(appData.LeaderboardId);

        for (int i = 0; i < AchievementPoints.Length; i++)
        {
            if (GameData.LoadHighScore() >= AchievementPoints[i])
            {
                Bridge.UnlockAchievement(Achievements[i]);
            }
        }
    }

    /// <summary>
    /// Merges the remote score with the saved high score. A higher remote score is saved and shown,
    /// and a higher positive local score is reported. Example: local 500 and remote 800 saves 800;
    /// local 900 and remote 800 reports 900; equal scores do nothing.
    /// </summary>
    public void OnScoreLoaded(bool resultIsSucceeded, int loadedScore)
    {
        if (resultIsSucceeded)
        {
            if (loadedScore > GameData.LoadHighScore())
            {
                GameData.SaveHighScore(loadedScore);
                GUIController.instance.SetHighScore(GameData.LoadHighScore());
            }
            if (GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore)
            {
                Bridge.reportScore(GameData.LoadHighScore(), appData.LeaderboardId);
            }
        }
    }

    private void OnPlayerDisconnected()
    {
        GameData.SavePlayerConnected(false);
    }

    /// <summary>
    /// On success it grants the product, plays the purchase sound and raises both completion
    /// notifications. On failure it maps the error string to a dialog, rolls back a save-me
    /// purchase on cancel, clears the shop's buying flag and raises OnTransactionFinished(false).
    /// </summary>
    void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess)
    {
        if (isSuccess)
        {
            OnProcessingPurchasedProduct(productIdentifier);

            if(SoundManager.Instance!=null){
                SoundManager.Instance.Play("BuyClick");
            }
            OnTransactionFinished(true);
            OnPlayerMadeAPurchase();

        }
        else
        {
            // Cancel-type errors only roll back a pending save-me purchase and show no dialog.
            // Error strings outside every listed branch also show no dialog.
            if (error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
            {
                if (GameData.LoadBuyingNutsFromSaveMe())
                {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    GameController.instace.ResetSaveMe();
                }
            }
            else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                Dialog billingUnavailableDialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                billingUnavailableDialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                Dialog itemAlreadyOwned = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                itemAlreadyOwned.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" ||
                     error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" ||
                     error == "BILLING_RESPONSE_RESULT_ERROR" ||
                     error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
            {
                Dialog billingError = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                billingError.OnComplete += OnCompleteMessage;
            }
            if (ShopCharacter.Instance != null)
            {
                ShopCharacter.instance.buying = false;
            }
            OnTransactionFinished(false);
        }
    }

    /// <summary>
    /// Looks the id up in vehicles, then characters, each of which returns after unlocking and
    /// selecting the item. It then checks packs, coin packs, buck packs and the two fixed ids.
    /// Consumable packs, coin packs and buck packs are only consumed here;
    /// OnProcessingConsumeProduct grants them once OnProductConsumed reports success.
    /// </summary>
    private void OnProcessingPurchasedProduct(string packId)
    {
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (packId == Purchases.PurchasesManager.Instance.Vehicles[i].ProductId)
            {
                Purchases.PurchasesManager.Instance.UnlockVehicle(i, true, true);
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.SelectCar(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Characters.Length; i++)
        {
            if (packId == Purchases.PurchasesManager.Instance.Characters[i].ProductId)
            {
                Purchases.PurchasesManager.Instance.UnlockCharacter(i, true, true);
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.SelectSkin(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }
        // The pack loops have no return, so an id present in several lists is handled by each one,
        // and matching continues into the switch.
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.Packs)
        {
            if (pack.Id == packId)
            {
                if (pack.IsConsumable)
                {
                    AlleTro.Bridge.Consume(packId);
                }
                else
                {
                    pack.OnPackBought(true);
                    if (ShopCharacter.Instance != null)
                    {
                        ShopCharacter.Instance.buying = false;
                    }
                }
                if (GUIController.Instance != null)
                {
                    GUIController.Instance.ShowBanner();
                }
            }

        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.CoinPacks)
        {
            if (pack.Id == packId)
            {
                AlleTro.Bridge.Consume(packId);
            }
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.BuckPacks)
        {
            if (pack.Id == packId)
            {
                AlleTro.Bridge.Consume(packId);
            }
        }
        // Both cases also clear the shop's buying flag so the shop UI can accept the next
        // purchase.
        switch (packId)
        {
            case DoubleCoinsId:
                Purchases.PurchasesManager.Instance.BuyCoinsx2();
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.buying = false;
                }
                break;
            case NoAdsId:
                Purchases.PurchasesManager.Instance.BuyNoAds();
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.buying = false;
                }
                break;
        }
    }

    /// <summary>
    /// On success it grants the consumed product. On failure it uses the same error-to-dialog
    /// mapping as OnTransactionComplete but raises no OnTransactionFinished.
    /// </summary>
    public void OnProductConsumed(bool isSuccess, string productIdentifier, string error)
    {
        if (isSuccess)
        {
            OnProcessingConsumeProduct(productIdentifier);

        }
        else
        {
            if (error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
            {
                if (GameData.LoadBuyingNutsFromSaveMe())
                {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    GameController.instace.ResetSaveMe();
                }
            }
            else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                Dialog billingUnavailableDialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                billingUnavailableDialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                Dialog itemAlreadyOwned = Dialog.Create(
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                itemAlreadyOwned.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" ||
                     error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" ||
                     error == "BILLING_RESPONSE_RESULT_ERROR" ||
                     error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
            {
                Dialog billingError = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                billingError.OnComplete += OnCompleteMessage;
            }
            if (ShopCharacter.Instance != null)
            {
                ShopCharacter.instance.buying = false;
            }
        }
    }

    /// <summary>
    /// Grants a product after consumption. A general pack is granted and refreshes the shop flag
    /// and banner. A coin pack is granted and returns. A buck pack is granted and, when it was
    /// bought from save-me during a running game with life at or below 0, DoSaveMe is invoked on
    /// the shop after 0.1 s.
    /// </summary>
    private static void OnProcessingConsumeProduct(string packId)
    {
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.Packs)
        {
            if (pack.Id == packId)
            {
                pack.OnPackBought(true);
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.instance.buying = false;
                }
                if (GUIController.Instance != null)
                {
                    GUIController.Instance.ShowBanner();
                }
            }
        }

        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.CoinPacks)
        {
            if (packId == pack.Id)
            {
                pack.OnPackBought(true);
                return;
            }
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.BuckPacks)
        {
            if (packId == pack.Id)
            {
                pack.OnPackBought(true);
                if (GameData.LoadBuyingNutsFromSaveMe())
                {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    // Outside that game state, only the save-me flag is cleared and the bought
                    // currency is kept.
                    if (GameController.Instance != null && GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life <= 0f)
                    {
                        ShopCharacter.Instance.Invoke("DoSaveMe", 0.1f);
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Unsubscribes first so it runs only once; a successful connect requests product details,
    /// which are answered in OnRetriveProductsFinised.
    /// </summary>
    private void OnBillingConnected(bool isSuccess)
    {
        Bridge.OnBillingConnected -= OnBillingConnected;
        if (isSuccess)
        {
            Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
            Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
            Bridge.RetrieveProducDetails();
        }
    }

    /// <summary>
    /// Also runs only once. Success schedules reconciliation through checkPurchases; failure shows
    /// an error dialog when Missions is available for translations.
    /// </summary>
    private void OnRetriveProductsFinised(bool isSuccess)
    {
        Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;
        if (isSuccess)
        {
            checkPurchases = true;
        }
        else
        {
            if (Missions.instance)
            {
                Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
            }
        }
    }

    /// <summary>
    /// Makes saved ownership match the store. A purchased product missing locally is granted, and a
    /// locally owned product the store no longer reports is refunded. Consumable packs, coin packs
    /// and buck packs reported as purchased are consumed, which grants them through
    /// OnProductConsumed.
    /// </summary>
    private void checkPendingPurchases()
    {
        if (AlleTro.Bridge.IsProductPurchased(DoubleCoinsId))
        {
            if (!GameData.LoadCoinsx2())
            {
                Purchases.PurchasesManager.Instance.BuyCoinsx2();
            }
        }
        else if (GameData.LoadCoinsx2())
        {
            Purchases.PurchasesManager.Instance.RefundCoinsx2();
        }

        if (AlleTro.Bridge.IsProductPurchased(NoAdsId))
        {
            if (!GameData.LoadNoAds())
            {
                Purchases.PurchasesManager.Instance.BuyNoAds();
            }
        }
        else if (GameData.LoadNoAds())
        {
            Purchases.PurchasesManager.Instance.RefundNoAds();
        }

        for (int i = 0; i < Purchases.PurchasesManager.Instance.Vehicles.Length; i++)
        {
            string productId = Purchases.PurchasesManager.Instance.Vehicles[i].ProductId;
            if (!string.IsNullOrEmpty(productId) && AlleTro.Bridge.IsProductPurchased(productId))
            {
                if (!GameData.LoadUnlockCar(i))
                {
                    Purchases.PurchasesManager.Instance.UnlockVehicle(i, false, false);
                }
            }
            else if (Purchases.PurchasesManager.Instance.Vehicles[i].Currency == Purchases.CurrencyType.RealMoney)
            {
                // A real-money car that the store does not report as purchased but that is saved
                // as unlocked is refunded only when LoadUnlockCarBox(i) is false.
                if (GameData.LoadUnlockCar(i))
                {
                    if (!GameData.LoadUnlockCarBox(i))
                    {
                        Purchases.PurchasesManager.Instance.RefundVehicle(i);
                    }
                }
            }
        }
        for (int i = 0; i < Purchases.PurchasesManager.Instance.Characters.Length; i++)
        {
            string productId = Purchases.PurchasesManager.Instance.Characters[i].ProductId;
            if (!string.IsNullOrEmpty(productId) && AlleTro.Bridge.IsProductPurchased(productId))
            {
                if (!GameData.LoadUnlockSkin(i))
                {
                    Purchases.PurchasesManager.Instance.UnlockCharacter(i, false, false);
                }
            }
            else if (Purchases.PurchasesManager.Instance.Characters[i].Currency == Purchases.CurrencyType.RealMoney)
            {
                if (GameData.LoadUnlockSkin(i))
                {
                    if (!GameData.LoadUnlockSkinBox(i))
                    {
                        Purchases.PurchasesManager.Instance.RefundCharacter(i);
                    }
                }
            }
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.Packs)
        {
            if (AlleTro.Bridge.IsProductPurchased(pack.Id))
            {
                // A non-consumable pack is restored only when it has a GameDataId that is not yet
                // unlocked, so a restore happens once. Packs without a GameDataId are never
                // restored or refunded.
                if (pack.IsConsumable || (!string.IsNullOrEmpty(pack.GameDataId) && !GameData.IsPackUnlocked(pack.GameDataId)))
                {
                    if (pack.IsConsumable)
                    {
                        AlleTro.Bridge.Consume(pack.Id);
                    }
                    else
                    {
                        pack.OnPackRestored();
                    }
                }
            }
            else if (!string.IsNullOrEmpty(pack.GameDataId) && GameData.IsPackUnlocked(pack.GameDataId))
            {
                pack.OnRefund();
            }
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.CoinPacks)
        {
            if (AlleTro.Bridge.IsProductPurchased(pack.Id))
            {
                AlleTro.Bridge.Consume(pack.Id);
            }
        }
        foreach (Purchases.Pack pack in Purchases.PurchasesManager.Instance.BuckPacks)
        {
            if (AlleTro.Bridge.IsProductPurchased(pack.Id))
            {
                AlleTro.Bridge.Consume(pack.Id);
            }
        }
    }

    /// <summary>
    /// Close handler for billing error dialogs: it rolls back a pending save-me purchase.
    /// </summary>
    private void OnCompleteMessage(bool result)
    {
        if (GameData.LoadBuyingNutsFromSaveMe())
        {
            GameData.SaveBuyingNutsFromSaveMe(false);
            GameController.instace.ResetSaveMe();
        }
    }

    /// <summary>
    /// GetPlayerId and GetSkinId index PurchasesManager directly, so the argument must be a valid
    /// index; the two index lookups below delegate to PurchasesManager.
    /// </summary>
    public static string GetPlayerId(int nplayer)
    {
        return Purchases.PurchasesManager.Instance.Vehicles[nplayer].ProductId;
    }
    public static string GetSkinId(int nskin)
    {
        return Purchases.PurchasesManager.Instance.Characters[nskin].ProductId;
    }
    public static int GetPlayerIndex(string playerId)
    {
        return Purchases.PurchasesManager.Instance.GetVehicleIndex(playerId);
    }
    public static int GetSkinIndex(string skinId)
    {
        return Purchases.PurchasesManager.Instance.GetCharacterIndex(skinId);
    }

    public static void ResetAdvertisingTimer()
    {
        // Restarts the main-menu ad countdown that Update advances.
        totalTime = 0;
    }

    public static void UpdateAddRaces()
    {
        addRaces++;
    }

    public static void RasetAddRaces()
    {
        addRaces = 1;
    }

    public static int GetAddRaces()
    {
        return addRaces;
    }
    /// <summary>
    /// Shows the startup interstitial on device when the tutorial is off and no-ads was not bought;
    /// if none is ready, it fetches one and shows nothing. The menu timer is reset in both cases,
    /// so Update does not follow with a second ad immediately.
    /// </summary>
    private void ShowPromotion()
    {
        if (isiOSorAndroid && !GameData.LoadTutorial() && !GameData.LoadNoAds())
        {
            if (MobusiMediation.isInterstitialReady()) {
                Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu", null);
                MobusiMediation.ShowInterstitialWithZone("main-menu");
            } else {
                Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
                MobusiMediation.FetchInterstitialAd();
            }
            totalTime = 0;
        }
    }

    #region MOBUSI
    public void OnMediationLoaded(MobusiMediation.AdTypes adType) {
        Debug.Log("MOBUSIMEDIATION-->home OnMediationLoaded " + adType);
        // Only interstitial-type loads unblock FirstAd; other ad types are just logged.
        if (adType == MobusiMediation.AdTypes.INTERSTITIAL || adType == MobusiMediation.AdTypes.VIDEOINTERSTITIAL) {
            firstAdLoaded = true;
        }
    }

    public void OnError(string description, MobusiMediation.AdTypes type, string zoneId) {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnError " + description + "Ad Type " + type);
        // Failures of rewarded video show a dialog; other ad types are only logged.
        if (type == MobusiMediation.AdTypes.VIDEOREWARDED) {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
        }

    }

    public void OnClick(MobusiMediation.AdTypes adType, string provider, string zoneId) {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnClick Provider " + provider + " Ad Type " + adType);
    }

    /// <summary>
    /// After the first closed ad, starts sign-in if the player is not connected. It also resumes
    /// the audio paused in OnShow and, on Android, re-enables the mail button one frame later
    /// through EnableMailBtt.
    /// </summary>
    public void OnClose(MobusiMediation.AdTypes adType, string provider, string zoneId) {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnClose Provider " + provider + " Ad Type " + adType);

        if (firstAd && !IsPlayerGameCenterAuthenticated()) {
            Bridge.initGameCenterManager();
        }
        firstAd = false;

        if(SoundManager.Instance!=null){
            SoundManager.Instance.ResumeAllSounds();
        }

    if (Application.platform == RuntimePlatform.Android) {
        StartCoroutine("EnableMailBtt");
       }
    }

    public void OnShow(MobusiMediation.AdTypes adType, string provider, string zoneId) {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnShow Provider " + provider + " Ad Type " + adType);
        // Pairs with OnClose: audio paused here is resumed there.
        if(SoundManager.Instance!=null){
            SoundManager.Instance.PauseAllSounds();
        }

    if (Application.platform == RuntimePlatform.Android) {
        GUIController.instance.DisableMailBtt();
      }
        
    }

    /// <summary>
    /// Grants the reward according to the panel on screen. The save-me panel continues the run, the
    /// start panel uses the free box after 0.1 s, and any other screen adds freeCoins to the shop.
    /// </summary>
    public void OnReward(MobusiMediation.AdTypes adType, string provider, string zoneId) {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " onReward Provider " + provider + " Ad Type " + adType);
        Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe-->" + GUIController.instance.IsPanelSaveMe());
        Debug.Log("MOBUSIMEDIATION-->IsPanelINI-->" + GUIController.instance.IsPanelIni());

        if (GUIController.instance.IsPanelSaveMe()) {
            Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe");
            GUICallbacks.instance.OnGPSaveMeVideoComplete();


        } else if (GUIController.instance.IsPanelIni()) {
            Debug.Log("MOBUSIMEDIATION-->IsPanelIni");
            StartCoroutine("DelayedUseFreeBox");
        } else {
            if(SoundManager.Instance!=null){
                SoundManager.Instance.Play("BuyClick");
            }
            ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
        }
    }

    private IEnumerator DelayedUseFreeBox() {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("MOBUSIMEDIATION--> DelayedUseFreeBox()");
        ShopCharacter.instance.UseFreeBox();
    }

    #endregion

    #region premium
    void DelayedGUIControllerPremium()
    {
        StartCoroutine(waitUntilGUIControllerPremium());
    }

    void DelayedGUIControllerHeyzap()
    {
        StartCoroutine(waitUntilGUIControllerHeyzap());
    }

    private IEnumerator waitUntilGUIControllerPremium()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
    }


    private IEnumerator waitUntilGUIControllerHeyzap()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedShowPromotion();

    }
    #endregion


    #region heyzap callbacks

    private void InterstitialAdDisplayListener(string state, string tag)
    {

    }

    private void VideoAdDisplayListener(string state, string tag)
    {

    }

    /// <summary>
    /// Handles rewarded ads by state string. "failed" shows the error dialog. A complete result
    /// grants the reward by panel as OnReward does, but without the delay. An incomplete result on
    /// the save-me panel cancels save-me.
    /// </summary>
    private void IncentivizedAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
        }
        else if (state.Equals("failed"))
        {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
        }
        else if (state.Equals("incentivized_result_complete"))
        {
            if (GUIController.instance.IsPanelSaveMe())
            {
                GUICallbacks.instance.OnGPSaveMeVideoComplete();
            }
            else if (GUIController.instance.IsPanelIni())
            {
                ShopCharacter.instance.UseFreeBox();
            }
            else
            {
                if(SoundManager.Instance!=null){
                    SoundManager.Instance.Play("BuyClick");
                }
                ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
            }
        }
        else if (state.Equals("incentivized_result_incomplete"))
        {
            //If the user bails midway
            if (GUIController.instance.IsPanelSaveMe())
            {
                GameController.instace.ResetSaveMe();
            }
        }
    }
    #endregion
    /// <summary>
    /// True only when a version was saved earlier and differs from the current bundle version. With
    /// saved version A and current version B it keeps returning true until UpdateToNewVersion
    /// stores B.
    /// </summary>
    public static bool FirstTimeNewVersion()
    {
        return appData.BundleVersion != GameData.LoadBundleVersion() && GameData.LoadBundleVersion() != string.Empty;
    }
    public static void UpdateToNewVersion()
    {
        GameData.SaveBundleVersion(appData.BundleVersion);
    }

    /// <summary>
    /// yield return 0 waits one frame before the mail button is re-enabled.
    /// </summary>
    private IEnumerator EnableMailBtt() {
        yield return 0;
        GUIController.instance.EnableMailBtt();
    }

}
