// Stand-in for the Mobusi ad mediation SDK: a blank interstitial, loaded at once, shown and closed at once.
using UnityEngine;

public interface MobusiMediationDelegate
{
    void OnMediationLoaded(MobusiMediation.AdTypes adType);
    void OnError(string description, MobusiMediation.AdTypes type, string zoneId);
    void OnClick(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnClose(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnShow(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnReward(MobusiMediation.AdTypes adType, string provider, string zoneId);
}

public static class MobusiMediation
{
    public enum AdTypes
    {
        INTERSTITIAL,
        VIDEOINTERSTITIAL,
        VIDEOREWARDED
    }

    private const string provider = "blank";
    private static MobusiMediationDelegate listener;
    private static bool interstitialLoaded;

    public static void InitWithAppId(string appId, MobusiMediationDelegate mediationDelegate)
    {
        listener = mediationDelegate;
        FetchInterstitialAd();
    }

    public static void InitTest(string appKey)
    {
        Debug.Log("Mobusi test suite for " + appKey);
    }

    public static bool isInterstitialReady()
    {
        return interstitialLoaded;
    }

    public static void FetchInterstitialAd()
    {
        interstitialLoaded = true;
        listener.OnMediationLoaded(AdTypes.INTERSTITIAL);
    }

    public static void ShowInterstitialWithZone(string zoneId)
    {
        interstitialLoaded = false;
        listener.OnShow(AdTypes.INTERSTITIAL, provider, zoneId);
        listener.OnClose(AdTypes.INTERSTITIAL, provider, zoneId);
    }
}
