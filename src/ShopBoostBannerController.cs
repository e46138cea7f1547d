/*
 * Shows one of two shop offer banners, the starter pack while it is still locked or the boost pack
 * once it is unlocked, and fills in their prices and item counts each time the object is enabled.
 * Prices come from the bridge's localized store price, and pack contents come from the purchases
 * manager's pack data. A click subscribes to the transaction-finished event and then asks the
 * bridge to buy the pack. When the result arrives, the handler unsubscribes itself, and a
 * successful buy while the starter banner is showing switches to the boost banner.
 */
using UnityEngine;
using Purchases;

public class ShopBoostBannerController : MonoBehaviour 
{
    [SerializeField]
    UILabel starterPackPrice;
    [SerializeField]
    UILabel boostPackPrice;

    [SerializeField]
    UILabel starterPackImpulsesAmount;
    [SerializeField]
    UILabel starterPackShieldsAmount;
    [SerializeField]
    UILabel starterPackMultipliersAmount;
    [SerializeField]
    UILabel starterPackCoinsAmount;
    [SerializeField]
    UILabel starterPackBucksAmount;

    [SerializeField]
    UILabel boostPackImpulsesAmount;
    [SerializeField]
    UILabel boostPackShieldsAmount;
    [SerializeField]
    UILabel boostPackMultipliersAmount;
    [SerializeField]
    UILabel boostPackCoinsAmount;
    [SerializeField]
    UILabel boostPackBucksAmount;

    [SerializeField]
    GameObject starterPack;
    [SerializeField]
    GameObject boostPack;

    [SerializeField]
    TimerOfferController starterLimitedOfferController;

    void OnEnable()
    {
        // Setup runs only after pattern loading has finished; otherwise the labels and banner
        // visibility stay as they were.
        if (PatternSystem.instance != null && PatternSystem.instance.GetLoadingComplete())
        {
            starterPack.SetActive(!ShopCharacter.Instance.IsStarterPackUnlocked());
            boostPack.SetActive(ShopCharacter.Instance.IsStarterPackUnlocked());

            setPrices();
            setStarterPackAmounts();
            setBoostPackAmounts();
        }
    }

    void setPrices()
    {
        // Once the limited-time offer has expired, the price shown is the shop starter pack's
        // price rather than the limited offer's.
        starterPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice(starterLimitedOfferController.OfferHasExpired() ? AppEventHandler.PackStarterShopId : AppEventHandler.PackStarterId);
        boostPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice(AppEventHandler.PackBoostId);
    }

    void setStarterPackAmounts()
    {
        // Item counts are always read from the shop starter pack id, even while the limited
        // offer's price is shown.
        Pack pack = PurchasesManager.Instance.GetPackWithId(AppEventHandler.PackStarterShopId);

        starterPackImpulsesAmount.text= "X" + pack.ImpulsesAmount;
        starterPackShieldsAmount.text = "X" + pack.ShieldsAmount;
        starterPackMultipliersAmount.text = "X" + pack.MultipliersAmount;
        starterPackBucksAmount.text = "X" + pack.BucksAmount;
        starterPackCoinsAmount.text = "X" + pack.CoinsAmount;
    }

    void setBoostPackAmounts()
    {
        Pack pack = PurchasesManager.Instance.GetPackWithId(AppEventHandler.PackBoostId);

        boostPackImpulsesAmount.text = "X" + pack.ImpulsesAmount;
        boostPackShieldsAmount.text = "X" + pack.ShieldsAmount;
        boostPackMultipliersAmount.text = "X" + pack.MultipliersAmount;
        boostPackBucksAmount.text = "X" + pack.BucksAmount;
        boostPackCoinsAmount.text = "X" + pack.CoinsAmount;
    }

    public void OnStarterPackClicked()
    {        
        // Uses the same expiry choice as setPrices, so the product bought matches the price
        // displayed.
        buyPack(starterLimitedOfferController.OfferHasExpired() ? AppEventHandler.PackStarterShopId : AppEventHandler.PackStarterId);
    }

    public void OnBoostPackClicked()
    {
        buyPack(AppEventHandler.PackBoostId);
    }

    void buyPack(string packId)
    {
        // The handler detaches itself in onTransactionFinished, so one subscription is added per
        // purchase attempt.
        AppEventHandler.Instance.OnTransactionFinished += onTransactionFinished;

        if (PatternSystem.instance.GetLoadingComplete())
        {
            ShopCharacter.instance.buying = true;
            AlleTro.Bridge.buyProduct(packId);
        }
    }

    void onTransactionFinished(bool succeded)
    {
        if (succeded)
        {
            // Only the starter-to-boost switch is handled; a successful boost purchase leaves the
            // banners unchanged.
            if (starterPack.activeSelf)
            {
                starterPack.SetActive(false);
                boostPack.SetActive(true);
            }
        }

        // Runs for both success and failure.
        AppEventHandler.Instance.OnTransactionFinished -= onTransactionFinished;
    }

}
