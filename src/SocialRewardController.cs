/*
 * Shows buttons that grant a one-time coin reward for visiting the game's social network pages. On
 * Start it builds a table of per-network info, fetches button and label references from
 * GUIController, then picks which buttons to show from the current localization language and the
 * platform, asking the native bridge whether each network's app is installed. A click opens the
 * network's URL; if the device is online, the button is hidden and the claim saved at once, and a
 * handler waits for the app to become active again to show a thanks dialog and add the coins. The
 * three dictionaries must be filled before any button logic runs.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class SocialRewardController : MonoBehaviour {
    /// <summary>
    /// Hidden at start and on each online click, shown only when the thanks dialog completes.
    /// </summary>
    [SerializeField]
	private GameObject rewardClaimedParticles;

    /// <summary>
    /// Coins added per claimed network, also written as text on the reward label of each unclaimed
    /// network.
    /// </summary>
    [SerializeField]
    private int coinsReward = 200;
    /// <summary>
    /// Android package ids, used both to query installation and to match the bridge's replies in
    /// checkPackageInstalled.
    /// </summary>
    private static string facebookPackageId = "com.facebook.katana";
    private static string twitterPackageId = "com.twitter.android";
    private static string googlePlusPackageId = "com.google.android.apps.plus";

    /// <summary>
    /// App-link form of the Facebook page, passed as the last constructor argument of the Facebook
    /// entry.
    /// </summary>
    private static string facebookPackageUrl = "fb://facewebmodal/f?href=https://www.facebook.com/ExampleStudio";
    
    /// <summary>
    /// All three dictionaries are keyed by the exact strings "Facebook", "Twitter", "GooglePlus"
    /// and "Weibo"; a lookup with any other key throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, SocialNetworkInfo> socialNetworkDictionary;
    private Dictionary<string, UILabel> socialNetworkLabelRewards;
    private Dictionary<string, GameObject> socialNetworkButtons;

	/// <summary>
	/// The order is required: enableSocialNetworksButtons reads socialNetworkDictionary and both
	/// GUI dictionaries, so they are filled first.
	/// </summary>
	void Start() { 
		rewardClaimedParticles.SetActive(false); 
        initSocialNetworkDictionary();
        getGuiObjectsReferences();
        enableSocialNetworksButtons();
	}

    private void enableSocialNetworksButtons() {
        // The listener is hooked up before initGuiFor below sends any install query.
        AlleTro.Bridge.addEventListener("PACKAGE_INSTALLED");
        AlleTro.Bridge.OnPackageInstalled += checkPackageInstalled;
		// On the non-Chinese path Weibo is always hidden and the rest go through initGuiFor; the
		// Chinese path never calls initGuiFor, so it sets no reward labels and sends no install
		// queries.
		if (!CheckIfChinese ()) {
			socialNetworkButtons ["Weibo"].SetActive (false);
			foreach (string socialNetworkName in socialNetworkDictionary.Keys) {
				if (socialNetworkName != "Weibo") {

                    Debug.Log(socialNetworkName);
					// Outside Android, GooglePlus is hidden; every other network, and GooglePlus on
					// Android, gets its label and visibility from initGuiFor.
					if (Application.platform != RuntimePlatform.Android) {
						if(socialNetworkName == "GooglePlus")
						{
							socialNetworkButtons ["GooglePlus"].SetActive (false);

						}
						else
						{
							initGuiFor (socialNetworkName);
						}
					} 
					else {
						initGuiFor (socialNetworkName);
					}
				}
			}
		} 
		else {
			// Both Chinese layouts used here are the Android variants, whatever the platform.
			SetChineseButtons();
		}
    }

    /// <summary>
    /// Only the bridge subscription is removed here; the app-active subscription is removed only
    /// inside onPlayerReturnedFromSocialNetwork.
    /// </summary>
    void OnDestroy() {
        AlleTro.Bridge.OnPackageInstalled -= checkPackageInstalled;
    }

	/// <summary>
	/// Matches the display name of the current language, not the code that is logged, so the two
	/// names must match exactly.
	/// </summary>
	private bool CheckIfChinese(){
        Debug.Log(LocalizationManager.CurrentLanguageCode);
        
		if (LocalizationManager.CurrentLanguage == "Chinese (Simplified)" || LocalizationManager.CurrentLanguage == "Chinese (Traditional)")
			return true;
		return false;
	}

	private void SetChineseButtons()
	{
        // Only the two names CheckIfChinese accepts have cases; any other value changes nothing.
        switch (LocalizationManager.CurrentLanguage)
		{
		case "Chinese (Simplified)":
			SetChineseSimpleAndroid();
			break;
		case "Chinese (Traditional)":
			SetChineseTraditionalAndroid();
			break;
		}
	}

	/// <summary>
	/// Weibo alone is shown when unclaimed. With NGUI anchors, Set(1, x) measures from the target's
	/// right edge, so left at -193 and right at -45 make the button 148 pixels wide and end 45
	/// pixels inside that edge.
	/// </summary>
	private void SetChineseSimpleIOS()
	{
		Debug.Log ("SetCSIOS");
		GameObject equisButton = socialNetworkButtons ["Weibo"];
		if(!GameData.IsSocialNetworkRewardClaimed("Weibo"))
			equisButton.SetActive (true);
		socialNetworkButtons["GooglePlus"].SetActive (false);
		socialNetworkButtons["Facebook"].SetActive (false);
		socialNetworkButtons["Twitter"].SetActive (false);
		equisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		equisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
	}

	/// <summary>
	/// Weibo and GooglePlus are shown when unclaimed; GooglePlus's top and bottom anchors are
	/// retargeted to the Weibo button so it stacks under it.
	/// </summary>
	private void SetChineseSimpleAndroid()
	{
		Debug.Log ("SetCSAndroid");

		GameObject weiboEquisButton = socialNetworkButtons ["Weibo"];
        GameObject googleEquisButton = socialNetworkButtons ["GooglePlus"];
		// A claimed button is neither activated nor deactivated here, so it keeps whatever active
		// state it already had.
		if(!GameData.IsSocialNetworkRewardClaimed("Weibo"))
			weiboEquisButton.SetActive (true);
		socialNetworkButtons["Facebook"].SetActive (false);
		if(!GameData.IsSocialNetworkRewardClaimed("GooglePlus"))
			googleEquisButton.SetActive (true);
		socialNetworkButtons["Twitter"].SetActive (false);
		weiboEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		weiboEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
		googleEquisButton.GetComponent<UISprite> ().topAnchor.target = weiboEquisButton.transform;
		googleEquisButton.GetComponent<UISprite> ().bottomAnchor.target = weiboEquisButton.transform;
		googleEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		googleEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
        // Top at 228 and bottom at 423 below Weibo's top edge give GooglePlus a height of 195
        // pixels, placed beneath Weibo.
        googleEquisButton.GetComponent<UISprite>().topAnchor.Set(1, -228);
        googleEquisButton.GetComponent<UISprite>().bottomAnchor.Set(1, -423);
	}

	/// <summary>
	/// Same layout as the Simplified Android one, with Facebook instead of GooglePlus stacked under
	/// Weibo.
	/// </summary>
	private void SetChineseTraditionalIOS()
	{
		Debug.Log ("SetCTIOS");
		GameObject weiboEquisButton = socialNetworkButtons ["Weibo"];
		GameObject facebookEquisButton = socialNetworkButtons ["Facebook"];
		if(!GameData.IsSocialNetworkRewardClaimed("Weibo"))
			weiboEquisButton.SetActive (true);
		socialNetworkButtons["GooglePlus"].SetActive (false);
		if(!GameData.IsSocialNetworkRewardClaimed("Facebook"))
			facebookEquisButton.SetActive (true);
		socialNetworkButtons["Twitter"].SetActive (false);
		weiboEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		weiboEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);

		facebookEquisButton.GetComponent<UISprite> ().topAnchor.target = weiboEquisButton.transform;
		facebookEquisButton.GetComponent<UISprite> ().bottomAnchor.target = weiboEquisButton.transform;
		facebookEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		facebookEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
        facebookEquisButton.GetComponent<UISprite>().topAnchor.Set(1, -228);
        facebookEquisButton.GetComponent<UISprite>().bottomAnchor.Set(1, -423);
   }

	/// <summary>
	/// Three buttons are chained: GooglePlus anchors to Weibo and Facebook to GooglePlus, each with
	/// the same offsets, so each sits 228 pixels below the top of the one above.
	/// </summary>
	private void SetChineseTraditionalAndroid()
	{
		GameObject weiboEquisButton = socialNetworkButtons ["Weibo"];
		GameObject facebookEquisButton = socialNetworkButtons ["Facebook"];
		GameObject googleEquisButton = socialNetworkButtons ["GooglePlus"];
		if(!GameData.IsSocialNetworkRewardClaimed("Weibo"))
			weiboEquisButton.SetActive (true);
		if(!GameData.IsSocialNetworkRewardClaimed("GooglePlus"))
			googleEquisButton.SetActive (true);
		if(!GameData.IsSocialNetworkRewardClaimed("Facebook"))
			facebookEquisButton.SetActive (true);
		socialNetworkButtons["Twitter"].SetActive (false);

		weiboEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		weiboEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);

		googleEquisButton.GetComponent<UISprite> ().topAnchor.target = weiboEquisButton.transform;
		googleEquisButton.GetComponent<UISprite> ().bottomAnchor.target = weiboEquisButton.transform;
		googleEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		googleEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
        googleEquisButton.GetComponent<UISprite>().topAnchor.Set(1, -228);
        googleEquisButton.GetComponent<UISprite>().bottomAnchor.Set(1, -423);

		facebookEquisButton.GetComponent<UISprite> ().topAnchor.target = googleEquisButton.transform;
		facebookEquisButton.GetComponent<UISprite> ().bottomAnchor.target = googleEquisButton.transform;
		facebookEquisButton.GetComponent<UISprite> ().leftAnchor.Set (1, -193);
		facebookEquisButton.GetComponent<UISprite> ().rightAnchor.Set (1, -45);
        facebookEquisButton.GetComponent<UISprite>().topAnchor.Set(1, -228);
        facebookEquisButton.GetComponent<UISprite>().bottomAnchor.Set(1, -423);

	}

    /// <summary>
    /// Bridge callback: every entry whose PackageId equals the reported id is told it is installed,
    /// but only when result is true; a false reply changes nothing.
    /// </summary>
    private void checkPackageInstalled(string packageId, bool result)
    {
        foreach (string network in socialNetworkDictionary.Keys)
        {
            if (socialNetworkDictionary[network].PackageId == packageId  && result)
            {
                socialNetworkDictionary[network].PackageIsInstalled();
            } 
        }
    }

    public void OnClickFacebookButton() {
        onClickSocialNetwork("Facebook");
    }

    public void OnClickTwitterButton() {
        onClickSocialNetwork("Twitter");
    }

    public void OnClickGoogleButton() {
        onClickSocialNetwork("GooglePlus");
    }

	public void OnClickWeiboButton() {
		onClickSocialNetwork("Weibo");
	}

    /// <summary>
    /// The URL is opened even when offline; only the claim and reward steps depend on connectivity.
    /// </summary>
    private void onClickSocialNetwork(string socialNetworkName)
    {
        Debug.Log(socialNetworkDictionary[socialNetworkName].Url);

		AlleTro.Bridge.openUrl(socialNetworkDictionary[socialNetworkName].Url);

        // The claim is saved at click time, while the coins are added only when the app becomes
        // active again.
        if (deviceHasInternetConnection) {
			disableButtonOf(socialNetworkName);
       
            rewardClaimedParticles.SetActive(false);
            // The handler is attached per click and detaches itself on the first resume that
            // follows.
            AppEventHandler.Instance.OnApplicationDidBecameActive += onPlayerReturnedFromSocialNetwork;
        }
    }

	/// <summary>
	/// Saving at once keeps the button hidden after a restart, since initGuiFor and the Chinese
	/// layouts skip activating claimed networks.
	/// </summary>
	private void disableButtonOf(string socialNetworkName) {
		socialNetworkButtons[socialNetworkName].SetActive(false);		
		GameData.SocialNetworkRewardClaimed(socialNetworkName, true);
		GameData.SaveToDisk();
	}

	private void onPlayerReturnedFromSocialNetwork() {
        TranslationsManager translationsManager = TranslationsManager.Instance;
		
		// The empty fourth argument is the second button's text.
		Dialog.Create(translationsManager.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_TITLE"), 
		              translationsManager.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_THANKS"), 
		              translationsManager.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_CLAIM_BUTTON"), 
		              string.Empty).OnComplete += onSocialRewardClaimed;	

        AppEventHandler.Instance.OnApplicationDidBecameActive -= onPlayerReturnedFromSocialNetwork;
        // Coins are added as soon as the dialog is created, not when the player accepts it.
        ShopCharacter.instance.AddCoins(coinsReward, "SocialReward");
    }

    /// <summary>
    /// dialogAccepted is not read, so the sound and particles play on any completion of the dialog.
    /// </summary>
    private void onSocialRewardClaimed(bool dialogAccepted) {
        SoundManager.Instance.Play("BuyClick");
        rewardClaimedParticles.SetActive(true);
    }

    /// <summary>
    /// Any reachability other than NotReachable counts as online, whether through carrier data or a
    /// local network.
    /// </summary>
    private bool deviceHasInternetConnection {
        get {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    /// <summary>
    /// The returned dictionaries must use the same network names as socialNetworkDictionary.
    /// </summary>
    private void getGuiObjectsReferences() {
        socialNetworkButtons      = GUIController.instance.GetSocialButtons();
        socialNetworkLabelRewards = GUIController.instance.GetSocialRewardLabels();
    }

    /// <summary>
    /// For an unclaimed network the label shows coinsReward and an install query goes to the
    /// bridge; the button is active exactly when the reward is unclaimed.
    /// </summary>
    private void initGuiFor(string socialNetworkName) {
        bool socialNetworkRewardClaimed = GameData.IsSocialNetworkRewardClaimed(socialNetworkName);

        if (!socialNetworkRewardClaimed) {
            socialNetworkLabelRewards[socialNetworkName].text = coinsReward.ToString();

            AlleTro.Bridge.CheckIsPackageInstalled(socialNetworkDictionary[socialNetworkName].PackageName);
        }

        socialNetworkButtons[socialNetworkName].SetActive(!socialNetworkRewardClaimed);
    }

    /// <summary>
    /// Weibo gets empty strings for both package arguments and its web page for both link
    /// arguments.
    /// </summary>
    private void initSocialNetworkDictionary() {
        socialNetworkDictionary = new Dictionary<string, SocialNetworkInfo>();
        socialNetworkDictionary.Add("Facebook",   new SocialNetworkInfo("https://www.facebook.com/ExampleStudio",           facebookPackageId,   facebookPackageId,   facebookPackageUrl));
        socialNetworkDictionary.Add("Twitter",    new SocialNetworkInfo("https://twitter.com/examplestudio",                twitterPackageId,    twitterPackageId,    "twitter://user?user_id=1000000000"));
        socialNetworkDictionary.Add("GooglePlus", new SocialNetworkInfo("https://plus.google.com/+ExampleStudio/posts",     googlePlusPackageId, googlePlusPackageId, "gplus://plus.google.com/+ExampleStudio/posts"));
        socialNetworkDictionary.Add("Weibo", new SocialNetworkInfo("http://www.weibo.com/p/1000000000000000/home?from=page_100505&mod=TAB&is_all=1#place", string.Empty, string.Empty, "http://www.weibo.com/p/1000000000000000/home?from=page_100505&mod=TAB&is_all=1#place"));
    }
}
