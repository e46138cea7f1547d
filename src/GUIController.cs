/*
 * Gives other code access to the menu panels and buttons that the scene fills in. It offers
 * queries for which panel is showing, the social buttons and reward labels keyed by network name,
 * and a few show and hide actions. Awake stores the component in a static field that is read
 * through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIController : MonoBehaviour
{
    /// <summary>
    /// Holds the GUIController whose Awake ran last. It is null before any Awake has run.
    /// </summary>
    public static GUIController instance;
    public static GUIController Instance { get { return instance; } }

    [SerializeField] private GameObject panelIni;
    [SerializeField] private GameObject panelSaveMe;
    [SerializeField] private GameObject panelPause;
    [SerializeField] private GameObject panelNews;
    [SerializeField] private GameObject panelReward;
    [SerializeField] private GameObject panelRateMe;
    [SerializeField] private GameObject panelConsumibles;
    [SerializeField] private GameObject panelResuming;
    [SerializeField] private GameObject panelTutorial;
    [SerializeField] private GameObject facebookButton;
    [SerializeField] private GameObject twitterButton;
    [SerializeField] private GameObject googlePlusButton;
    [SerializeField] private GameObject weiboButton;
    [SerializeField] private UILabel facebookRewardLabel;
    [SerializeField] private UILabel twitterRewardLabel;
    [SerializeField] private UILabel googlePlusRewardLabel;
    [SerializeField] private UILabel weiboRewardLabel;
    [SerializeField] private UILabel highScoreLabel;
    [SerializeField] private GameObject mailButton;
    [SerializeField] private GameObject freeBoxButton;
    [SerializeField] private GameObject shopBoostBanner;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// activeSelf reads the panel's own flag, so this is true for a panel switched on even while
    /// its GUI parent is inactive.
    /// </summary>
    public bool IsPanelIni()
    {
        return panelIni.activeSelf;
    }

    public bool IsPanelSaveMe()
    {
        return panelSaveMe.activeSelf;
    }

    public bool IsPanelPause()
    {
        return panelPause.activeSelf;
    }

    public bool IsPanelNews()
    {
        return panelNews.activeSelf;
    }

    public bool IsPanelReward()
    {
        return panelReward.activeSelf;
    }

    public bool IsPanelRateMe()
    {
        return panelRateMe.activeSelf;
    }

    public bool IsPanelConsumibles()
    {
        return panelConsumibles.activeSelf;
    }

    public bool IsResuming()
    {
        return panelResuming.activeSelf;
    }

    /// <summary>
    /// A new dictionary is built on each call. Changing it does not change the fields, and its keys
    /// match those of GetSocialRewardLabels.
    /// </summary>
    public Dictionary<string, GameObject> GetSocialButtons()
    {
        return new Dictionary<string, GameObject>
        {
            { "Facebook", facebookButton },
            { "Twitter", twitterButton },
            { "GooglePlus", googlePlusButton },
            { "Weibo", weiboButton }
        };
    }

    public Dictionary<string, UILabel> GetSocialRewardLabels()
    {
        return new Dictionary<string, UILabel>
        {
            { "Facebook", facebookRewardLabel },
            { "Twitter", twitterRewardLabel },
            { "GooglePlus", googlePlusRewardLabel },
            { "Weibo", weiboRewardLabel }
        };
    }

    public void SetHighScore(int highScore)
    {
        highScoreLabel.text = highScore.ToString();
    }

    public void DisableMailBtt()
    {
        mailButton.SetActive(false);
    }

    public void EnableMailBtt()
    {
        mailButton.SetActive(true);
    }

    /// <summary>The free gift button shows while a box is available.</summary>
    public void FreeBox()
    {
        // Reads ShopCharacter.Instance, so that object must have woken before this is called.
        freeBoxButton.SetActive(ShopCharacter.Instance.IsFreeBoxAvailable());
    }

    /// <summary>Shows the shop boost banner again so that it picks its bundle anew.</summary>
    public void ShowBanner()
    {
        // Deactivating first makes the activation a real change even when the banner is already
        // showing. That way its components get their disable and enable calls again.
        shopBoostBanner.SetActive(false);
        shopBoostBanner.SetActive(true);
    }

    /// <summary>
    /// Swaps the tutorial panel for the main menu without touching the saved tutorial flag.
    /// </summary>
    public void OnTutorialFinished()
    {
        panelTutorial.SetActive(false);
        panelIni.SetActive(true);
    }
}
