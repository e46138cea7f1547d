/*
 * Reads and writes saved flags, levels, times and stock counts through PlayerPrefs. Bools are
 * stored as 1 or 0, and times as tick counts in strings. Stock changes from AddStock sit in a
 * static dictionary: LoadStock adds them to the stored value, and SaveMissionsAttributes folds
 * them into PlayerPrefs. The setters only change PlayerPrefs, and SaveToDisk asks PlayerPrefs to
 * write them out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs. Stock changes (coins, bucks, impulses, shields,
/// multipliers) stay pending until SaveMissionsAttributes writes them.
/// </summary>
public static class GameData
{
    /// <summary>
    /// Pending changes by stock name, kept only in memory. A value is the sum of every AddStock
    /// amount since the last SaveMissionsAttributes and may be negative.
    /// </summary>
    private static readonly Dictionary<string, int> pendingStock = new Dictionary<string, int>();

    public static void SaveToDisk()
    {
        PlayerPrefs.Save();
    }

    private static bool loadBool(string key, bool defaultValue)
    {
        // Only a stored 1 reads as true. Any other stored number, such as 2, reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    private static void saveBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    private static DateTime loadTime(string key)
    {
        // A missing key gives "0", which reads as tick 0 (DateTime.MinValue) marked UTC. A stored
        // string that is not a number makes long.Parse throw.
        return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0")), DateTimeKind.Utc);
    }

    private static void saveTime(string key, DateTime time)
    {
        // Only the ticks are stored, not the kind, and loadTime marks every value UTC. A local
        // time saved here therefore reads back as a UTC time with the same ticks.
        PlayerPrefs.SetString(key, time.Ticks.ToString());
    }

    public static void SaveTutorial(bool value)
    {
        saveBool("Tutorial", value);
    }

    public static bool LoadTutorial()
    {
        // Defaults to true, so the tutorial flag reads true until something saves false.
        return loadBool("Tutorial", true);
    }

    public static void SaveFirstPlay(bool value)
    {
        saveBool("FirstPlay", value);
    }

    public static bool IsFirstLoad()
    {
        return loadBool("FirstLoad", true);
    }

    public static void DisableFirstTimeUseBehaviourIfNecessary()
    {
        // Runs on the first load or when AppEventHandler reports a new version. Once FirstLoad has
        // been saved as false, only a version change triggers it again.
        if (IsFirstLoad() || AppEventHandler.FirstTimeNewVersion())
        {
            saveBool("FirstLoad", false);
            AppEventHandler.UpdateToNewVersion();
            SaveToDisk();
        }
    }

    public static void SaveUnlockCar(bool value, int index)
    {
        // Each car index has its own key. For example, index 3 uses UnlockCar3.
        saveBool("UnlockCar" + index, value);
    }

    public static bool LoadUnlockCar(int index)
    {
        return loadBool("UnlockCar" + index, false);
    }

    public static bool LoadUnlockCarBox(int index)
    {
        return loadBool("UnlockCarBox" + index, false);
    }

    public static void SaveUnlockSkin(bool value, int index)
    {
        saveBool("UnlockSkin" + index, value);
    }

    public static bool LoadUnlockSkin(int index)
    {
        return loadBool("UnlockSkin" + index, false);
    }

    public static bool LoadUnlockSkinBox(int index)
    {
        return loadBool("UnlockSkinBox" + index, false);
    }

    public static void SavePackUnlocked(string gameDataId, bool value)
    {
        // The key is "Pack" plus the id. CharacterData checks the AllPlayers and AllPlayersShop
        // ids.
        saveBool("Pack" + gameDataId, value);
    }

    public static bool IsPackUnlocked(string gameDataId)
    {
        return loadBool("Pack" + gameDataId, false);
    }

    public static void SaveNitroLevel(int level, int index)
    {
        PlayerPrefs.SetInt("NitroLevel" + index, level);
    }

    public static int LoadNitroLevel(int index)
    {
        // A level that was never saved reads as 0.
        return PlayerPrefs.GetInt("NitroLevel" + index);
    }

    public static void SaveShieldLevel(int level, int index)
    {
        PlayerPrefs.SetInt("ShieldLevel" + index, level);
    }

    public static int LoadShieldLevel(int index)
    {
        return PlayerPrefs.GetInt("ShieldLevel" + index);
    }

    public static void SaveMultScoreLevel(int level, int index)
    {
        PlayerPrefs.SetInt("MultScoreLevel" + index, level);
    }

    public static int LoadMultScoreLevel(int index)
    {
        return PlayerPrefs.GetInt("MultScoreLevel" + index);
    }

    public static void SocialNetworkRewardClaimed(string socialNetwork, bool value)
    {
        saveBool("SocialReward" + socialNetwork, value);
    }

    public static bool IsSocialNetworkRewardClaimed(string socialNetwork)
    {
        return loadBool("SocialReward" + socialNetwork, false);
    }

    public static void SaveNoAds(bool value)
    {
        saveBool("NoAds", value);
    }

    public static bool LoadNoAds()
    {
        return loadBool("NoAds", false);
    }

    public static void SaveCoinsx2(bool value)
    {
        saveBool("Coinsx2", value);
    }

    public static bool LoadCoinsx2()
    {
        return loadBool("Coinsx2", false);
    }

    public static void SavePlayerConnectionAttemps(int attempts)
    {
        PlayerPrefs.SetInt("PlayerConnectionAttemps", attempts);
    }

    public static int LoadPlayerConnectionAttemps()
    {
        return PlayerPrefs.GetInt("PlayerConnectionAttemps");
    }

    public static void SavePlayerConnected(bool value)
    {
        saveBool("PlayerConnected", value);
    }

    public static bool LoadPlayerConnected()
    {
        return loadBool("PlayerConnected", false);
    }

    public static void SaveShowingLeaderboard(bool value)
    {
        saveBool("ShowingLeaderboard", value);
    }

    public static bool LoadShowingLeaderboard()
    {
        return loadBool("ShowingLeaderboard", false);
    }

    public static void SaveHighScore(int score)
    {
        PlayerPrefs.SetInt("HighScore", score);
    }

    public static int LoadHighScore()
    {
        // A high score that was never saved reads as 0.
        return PlayerPrefs.GetInt("HighScore");
    }

    public static void SaveBuyingNutsFromSaveMe(bool value)
    {
        saveBool("BuyingNutsFromSaveMe", value);
    }

    public static bool LoadBuyingNutsFromSaveMe()
    {
        return loadBool("BuyingNutsFromSaveMe", false);
    }

    public static void SaveBundleVersion(string version)
    {
        PlayerPrefs.SetString("BundleVersion", version);
    }

    public static string LoadBundleVersion()
    {
        return PlayerPrefs.GetString("BundleVersion");
    }

    /// <summary>Stock is "Coins", "Bucks", "Impulses", "Shields" or "Multipliers".</summary>
    public static int LoadStock(string stock)
    {
        // Adds the pending amount to the stored one. With 100 stored coins and AddStock("Coins",
        // 50), this returns 150 before and after SaveMissionsAttributes.
        int pending;
        pendingStock.TryGetValue(stock, out pending);
        return PlayerPrefs.GetInt(stock) + pending;
    }

    public static void AddStock(string stock, int amount)
    {
        int pending;
        pendingStock.TryGetValue(stock, out pending);
        // A stock with no entry yet starts from 0, so the first AddStock stores its amount as is.
        pendingStock[stock] = pending + amount;
    }

    public static void SaveMissionsAttributes()
    {
        // Each stock is added to its stored value, so repeated saves do not count it twice: the
        // dictionary is cleared after the loop. This does not call SaveToDisk.
        foreach (KeyValuePair<string, int> stock in pendingStock)
        {
            PlayerPrefs.SetInt(stock.Key, PlayerPrefs.GetInt(stock.Key) + stock.Value);
        }
        pendingStock.Clear();
    }

    public static void SaveSelectedCar(int index)
    {
        PlayerPrefs.SetInt("SelectedCar", index);
    }

    public static void SaveSelectedSkin(int index)
    {
        PlayerPrefs.SetInt("SelectedSkin", index);
    }

    public static void SaveFreeBoxesUsed(int count)
    {
        PlayerPrefs.SetInt("FreeBoxesUsed", count);
    }

    public static int LoadFreeBoxesUsed()
    {
        return PlayerPrefs.GetInt("FreeBoxesUsed");
    }

    public static void SaveNextFreeBoxTime(DateTime time)
    {
        saveTime("NextFreeBoxTime", time);
    }

    public static DateTime LoadNextFreeBoxTime()
    {
        // Before any save, this reads as tick 0 in UTC.
        return loadTime("NextFreeBoxTime");
    }

    public static void SaveFreeBoxResetTime(DateTime time)
    {
        saveTime("FreeBoxResetTime", time);
    }

    public static DateTime LoadFreeBoxResetTime()
    {
        return loadTime("FreeBoxResetTime");
    }

    public static void SaveOfferStartTime(DateTime time)
    {
        saveTime("OfferStartTime", time);
    }

    public static DateTime LoadOfferStartTime()
    {
        return loadTime("OfferStartTime");
    }
}
