// Stand-in for AlleTro.Bridge, the native bridge to the app store, Game Center / Play Games sign-in,
// local notifications, analytics and the installed-apps check. Billing answers unpaid: only a test's
// own MarkPaid makes a purchase succeed, and only SetPrice gives a price. Sign-in never answers by
// itself. Every other call is logged (Debug.Log and Calls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro
{
    public class AchievementInfo
    {
        public string Id;
        public bool Obtained;
    }

    public class ProductTemplate
    {
        private readonly string price;
        private readonly string currencyCode;

        public ProductTemplate(string price, string currencyCode)
        {
            this.price = price;
            this.currencyCode = currencyCode;
        }

        public string GetPrice()
        {
            return price;
        }

        public string GetCurrencyCode()
        {
            return currencyCode;
        }
    }

    public static class Bridge
    {
        public static event Action<List<AchievementInfo>> OnAchievementsLoaded;
        public static event Action<bool> OnGameCenterAuth;
        public static event Action<bool, int> OnScoreLoaded;
        public static event Action OnPlayerDisconnected;
        public static event Action<bool> OnBillingConnected;
        public static event Action<bool> OnRetrieveProductFinished;
        public static event Action<string, string, string, bool> OnTransactionComplete;
        public static event Action<bool, string, string> OnProductConsumed;
        public static event Action<string, bool> OnPackageInstalled;

        public static readonly List<string> Calls = new List<string>();
        public static readonly List<string> Products = new List<string>();
        public static readonly List<KeyValuePair<int, string>> Notifications = new List<KeyValuePair<int, string>>();
        private static readonly HashSet<string> paid = new HashSet<string>();
        private static readonly HashSet<string> installed = new HashSet<string>();
        private static readonly Dictionary<string, ProductTemplate> prices = new Dictionary<string, ProductTemplate>();

        // ---- for tests only ----
        public static void MarkPaid(string productId)
        {
            paid.Add(productId);
        }

        public static void SetPrice(string productId, string price, string currencyCode)
        {
            prices[productId] = new ProductTemplate(price, currencyCode);
        }

        public static void SetInstalled(string packageName)
        {
            installed.Add(packageName);
        }

        /// <summary>Forgets the listeners and the store's state, as a new start of the app does.</summary>
        public static void Reset()
        {
            OnAchievementsLoaded = null;
            OnGameCenterAuth = null;
            OnScoreLoaded = null;
            OnPlayerDisconnected = null;
            OnBillingConnected = null;
            OnRetrieveProductFinished = null;
            OnTransactionComplete = null;
            OnProductConsumed = null;
            OnPackageInstalled = null;
            Calls.Clear();
            Products.Clear();
            Notifications.Clear();
            paid.Clear();
            installed.Clear();
            prices.Clear();
        }

        // ---- store ----
        public static void addProduct(string productId)
        {
            Products.Add(productId);
        }

        public static void SubscribeInAppPurchases()
        {
            Log("SubscribeInAppPurchases");
        }

        public static void loadStore()
        {
            OnBillingConnected(true);
        }

        public static void RetrieveProducDetails()
        {
            OnRetrieveProductFinished(true);
        }

        public static bool IsProductPurchased(string productId)
        {
            return paid.Contains(productId);
        }

        public static void buyProduct(string productId)
        {
            Log("buyProduct", productId);
            if (paid.Contains(productId))
            {
                OnTransactionComplete("PURCHASED", productId, "", true);
            }
            else
            {
                OnTransactionComplete("CANCELLED", productId, "BILLINGHELPERR_USER_CANCELLED", false);
            }
        }

        public static void Consume(string productId)
        {
            Log("Consume", productId);
            if (paid.Remove(productId))
            {
                OnProductConsumed(true, productId, "");
            }
            else
            {
                OnProductConsumed(false, productId, "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED");
            }
        }

        public static ProductTemplate GetProductById(string productId)
        {
            ProductTemplate product;
            return prices.TryGetValue(productId, out product) ? product : new ProductTemplate("", "");
        }

        public static string getProductLocalizedPrice(string productId)
        {
            ProductTemplate product = GetProductById(productId);
            return (product.GetPrice() + " " + product.GetCurrencyCode()).Trim();
        }

        // ---- notifications ----
        public static void ScheduleNotification(int seconds, string text, bool sound, int badge)
        {
            Log("ScheduleNotification", seconds, text);
            Notifications.Add(new KeyValuePair<int, string>(seconds, text));
        }

        public static void CancelAllLocalNotifications()
        {
            Log("CancelAllLocalNotifications");
            Notifications.Clear();
        }

        public static void RequestNotificationPermissions()
        {
            Log("RequestNotificationPermissions");
        }

        public static void ApplicationIconBadgeNumber(int number)
        {
            Log("ApplicationIconBadgeNumber", number);
        }

        // ---- installed apps ----
        public static void CheckIsPackageInstalled(string packageName)
        {
            OnPackageInstalled(packageName, installed.Contains(packageName));
        }

        public static void openUrl(string url)
        {
            Log("openUrl", url);
        }

        // ---- sign-in, leaderboard, achievements ----
        public static void initGameCenterManager()
        {
            Log("initGameCenterManager");
        }

        public static void showLeaderboard(string leaderboardId)
        {
            Log("showLeaderboard", leaderboardId);
        }

        public static void loadCurrentPlayerScore(string leaderboardId)
        {
            Log("loadCurrentPlayerScore", leaderboardId);
        }

        public static void reportScore(int score, string leaderboardId)
        {
            Log("reportScore", score, leaderboardId);
        }

        public static void RegisterAchievement(string achievementId)
        {
            Log("RegisterAchievement", achievementId);
        }

        public static void LoadAchievements()
        {
            Log("LoadAchievements");
        }

        public static void UnlockAchievement(string achievementId)
        {
            Log("UnlockAchievement", achievementId);
        }

        public static void addEventListener(string eventName)
        {
            Log("addEventListener", eventName);
        }

        public static void removeEventListener(string eventName)
        {
            Log("removeEventListener", eventName);
        }

        // ---- analytics ----
        public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 tracker)
        {
            Log("StartSessionGoogleAnalytics", tracker.productName);
        }

        public static void logEventGoogleAnalytics(string category, string action, string label, Dictionary<string, string> parameters)
        {
            Log("logEventGoogleAnalytics", category, action, label);
        }

        public static void logRealMoneyPurchase(string item, int quantity, string category, string price, string currencyCode, Dictionary<string, string> parameters)
        {
            Log("logRealMoneyPurchase", item, quantity, category, price, currencyCode);
        }

        private static void Log(string call, params object[] args)
        {
            string line = (call + " " + string.Join(" ", args)).Trim();
            Calls.Add(line);
            Debug.Log("Bridge: " + line);
        }
    }
}
