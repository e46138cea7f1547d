/// <summary>
/// A social network's page: opened in its app once the app is known to be installed, else on the web.
/// </summary>
public class SocialNetworkInfo
{
    private readonly string url;
    private readonly string packageId;
    private readonly string packageName;
    private readonly string packageUrl;
    private bool packageInstalled;

    public SocialNetworkInfo(string url, string packageId, string packageName, string packageUrl)
    {
        this.url = url;
        this.packageId = packageId;
        this.packageName = packageName;
        this.packageUrl = packageUrl;
    }

    public string PackageId { get { return packageId; } }
    public string PackageName { get { return packageName; } }
    public string Url { get { return packageInstalled ? packageUrl : url; } }

    public void PackageIsInstalled()
    {
        packageInstalled = true;
    }
}
