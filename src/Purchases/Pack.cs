/*
 * Defines a purchasable bundle of five stock amounts, optionally tied to a GameData unlock key.
 * Buying adds the amounts to GameData's pending stock, writing them only when saveGameData is
 * true, then marks the pack unlocked. Restoring marks it unlocked without adding stock, and
 * refunding marks it locked. Marking writes the Pack flag and has PurchasesManager re-read the
 * unlocks, since CharacterData.Init reads pack flags.
 */
using System;
using UnityEngine;

namespace Purchases
{
    [Serializable]
    public class Pack
    {
        [SerializeField] private string id;
        [SerializeField] private string gameDataId;
        [SerializeField] private bool isConsumable;
        [SerializeField] private int impulsesAmount;
        [SerializeField] private int shieldsAmount;
        [SerializeField] private int multipliersAmount;
        [SerializeField] private int coinsAmount;
        [SerializeField] private int bucksAmount;

        public string Id { get { return id; } }
        public string GameDataId { get { return gameDataId; } }
        public bool IsConsumable { get { return isConsumable; } }
        public int ImpulsesAmount { get { return impulsesAmount; } }
        public int ShieldsAmount { get { return shieldsAmount; } }
        public int MultipliersAmount { get { return multipliersAmount; } }
        public int CoinsAmount { get { return coinsAmount; } }
        public int BucksAmount { get { return bucksAmount; } }

        public void OnPackBought(bool saveGameData)
        {
            GameData.AddStock("Impulses", impulsesAmount);
            GameData.AddStock("Shields", shieldsAmount);
            GameData.AddStock("Multipliers", multipliersAmount);
            GameData.AddStock("Coins", coinsAmount);
            GameData.AddStock("Bucks", bucksAmount);
            // With saveGameData false, the amounts stay pending: LoadStock shows them, but
            // PlayerPrefs does not hold them yet.
            if (saveGameData)
            {
                GameData.SaveMissionsAttributes();
            }
            setUnlocked(true);
        }

        public void OnPackRestored()
        {
            setUnlocked(true);
        }

        public void OnRefund()
        {
            setUnlocked(false);
        }

        private void setUnlocked(bool unlocked)
        {
            // With an empty gameDataId, no flag is written and nothing is re-read, but SaveToDisk
            // still runs.
            if (!string.IsNullOrEmpty(gameDataId))
            {
                GameData.SavePackUnlocked(gameDataId, unlocked);
                // On unlock only locked entries are re-read, so unlocks held in memory survive. On
                // refund every entry is re-read, so a skin unlocked only by this pack locks again.
                PurchasesManager.Instance.InitPurchases(unlocked);
            }
            GameData.SaveToDisk();
        }
    }
}
