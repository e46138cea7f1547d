// Stand-in for the Google Analytics V3 plug-in: the tracker's settings only; events go through AlleTro.Bridge.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
}
