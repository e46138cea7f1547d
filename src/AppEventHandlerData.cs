/*
 * Gives read-only access to four strings kept in a Resources asset: a game name, a bundle id, a
 * bundle version and a leaderboard id. The Instance getter loads the asset on first use and caches
 * it for later reads.
 */
using UnityEngine;

public class AppEventHandlerData : ScriptableObject
{
    private static AppEventHandlerData instance;

    [SerializeField] private string gameName;
    [SerializeField] private string bundleId;
    [SerializeField] private string bundleVersion;
    [SerializeField] private string leaderboardId;

    public static AppEventHandlerData Instance
    {
        get
        {
            // While no asset named AppEventHandlerData is found, Resources.Load returns null.
            // instance then stays null, so each read tries the load again.
            if (instance == null)
            {
                instance = Resources.Load<AppEventHandlerData>("AppEventHandlerData");
            }
            return instance;
        }
    }

    public string GameName { get { return gameName; } }
    public string BundleId { get { return bundleId; } }
    public string BundleVersion { get { return bundleVersion; } }
    public string LeaderboardId { get { return leaderboardId; } }
}
