/*
 * Provides the base for shop items, which carry an id, a store product id, a price, a currency and
 * an achievement id. Unlock and Refund set the in-memory flag first and then call the subclass
 * hook, which saves and logs. Init lets a subclass set the flag from saved data.
 */
using System;
using UnityEngine;

namespace Purchases
{
    public enum CurrencyType
    {
        Coins,
        Bucks,
        RealMoney
    }

    [Serializable]
    public abstract class PurchaseInfo
    {
        [SerializeField] protected string id;
        [SerializeField] protected string productId;
        [SerializeField] protected int price;
        [SerializeField] protected CurrencyType currency;
        [SerializeField] protected string achievementId;
        /// <summary>
        /// This flag has no SerializeField, so it is not kept in the asset and reads false until
        /// Init or Unlock sets it.
        /// </summary>
        protected bool isUnLocked;

        public string ProductId { get { return productId; } }
        public CurrencyType Currency { get { return currency; } }
        public string AchievementId { get { return achievementId; } }
        public bool IsUnlocked { get { return isUnLocked; } }

        public abstract void Init(int index);

        protected abstract void unlock(int index, bool saveGameData, bool logAnalytics);

        protected abstract void refund(int index);

        public void Unlock(int index, bool saveGameData, bool logAnalytics)
        {
            // The flag is set even when saveGameData is false, so the item can be unlocked in
            // memory only. InitPurchases(true) skips such items, so that state survives a pack
            // change.
            isUnLocked = true;
            unlock(index, saveGameData, logAnalytics);
        }

        public void Refund(int index)
        {
            isUnLocked = false;
            refund(index);
        }
    }
}
