/*
 * Handles a skin purchase entry. Init reads the skin's unlock state from GameData, where index 0
 * is always written as unlocked and either all-players pack unlocks every skin. unlock saves the
 * flag when asked and logs the purchase through Bridge: as a real-money purchase with the store
 * product's price and currency code, or as an event with the in-game price and currency.
 */
using System;
using AlleTro;

namespace Purchases
{
    /// <summary>
    /// A skin: VehicleData's twin on the skin saves.
    /// </summary>
    [Serializable]
    public class CharacterData : PurchaseInfo
    {
        public override void Init(int index)
        {
            // The first skin is written as unlocked and saved on every Init.
            if (index == 0)
            {
                GameData.SaveUnlockSkin(true, index);
                GameData.SaveToDisk();
            }
            // The pack flags are read at each Init, so a pack refund followed by
            // InitPurchases(false) locks again any skin it alone unlocked.
            isUnLocked = GameData.LoadUnlockSkin(index) || GameData.IsPackUnlocked("AllPlayers") || GameData.IsPackUnlocked("AllPlayersShop");
        }

        protected override void unlock(int index, bool saveGameData, bool logAnalytics)
        {
            if (saveGameData)
            {
                GameData.SaveUnlockSkin(true, index);
                GameData.SaveToDisk();
            }
            if (logAnalytics)
            {
                if (currency == CurrencyType.RealMoney)
                {
                    var productTemplate = Bridge.GetProductById(productId);
                    // The event name is built from the index plus one and the id. For example,
                    // index 2 and id Red give "3_Skins__Red".
                    Bridge.logRealMoneyPurchase((index + 1) + "_Skins_" + "_" + id, 1, "Skins", productTemplate.GetPrice(), productTemplate.GetCurrencyCode(), null);
                }
                else
                {
                    Bridge.logEventGoogleAnalytics("pur_" + (index + 1) + "_Skins" + "_" + id, this.price.ToString(), currency.ToString(), null);
                }
            }
        }

        /// <summary>
        /// Clears only the saved flag; the base Refund has already cleared the in-memory one.
        /// </summary>
        protected override void refund(int index)
        {
            GameData.SaveUnlockSkin(false, index);
            GameData.SaveToDisk();
        }
    }
}
