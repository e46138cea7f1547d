using UnityEngine;

namespace Purchases
{
    /// <summary>
    /// Holds the shop catalogue: vehicles, characters and three pack lists, in an asset loaded from
    /// Resources on first access to Instance. That access also runs InitPurchases(false), so each
    /// vehicle and character reads its unlock state before use. Lookups find packs by id and items
    /// by store product id. The index passed to unlock and refund calls is also the index the item
    /// uses for its save keys. The coins x2 and no-ads purchases write GameData directly.
    /// </summary>
    public class PurchasesManager : ScriptableObject
    {
        private static PurchasesManager instance;

        [SerializeField] private VehicleData[] vehicles;
        [SerializeField] private CharacterData[] characters;
        [SerializeField] private Pack[] packs;
        [SerializeField] private Pack[] coinPacks;
        [SerializeField] private Pack[] buckPacks;

        public static PurchasesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<PurchasesManager>("PurchasesManager");
                    instance.InitPurchases(false);
                }
                return instance;
            }
        }

        public VehicleData[] Vehicles { get { return vehicles; } }
        public CharacterData[] Characters { get { return characters; } }
        public Pack[] Packs { get { return packs; } }
        public Pack[] CoinPacks { get { return coinPacks; } }
        public Pack[] BuckPacks { get { return buckPacks; } }

        /// <summary>
        /// Reads the vehicles' and characters' state from GameData again: all of them, or only the locked
        /// ones, so that an unlock kept only in memory (a restored purchase) is not lost.
        /// </summary>
        public void InitPurchases(bool lockedOnly)
        {
            for (int i = 0; i < vehicles.Length; i++)
            {
                // With lockedOnly true, an item already unlocked is skipped; with false, every
                // item is re-read.
                if (!lockedOnly || !vehicles[i].IsUnlocked)
                {
                    vehicles[i].Init(i);
                }
            }
            for (int i = 0; i < characters.Length; i++)
            {
                if (!lockedOnly || !characters[i].IsUnlocked)
                {
                    characters[i].Init(i);
                }
            }
        }

        public Pack GetPackWithId(string packId)
        {
            // Searches only packs, not coinPacks or buckPacks. It returns null when no id matches.
            foreach (Pack pack in packs)
            {
                if (pack.Id == packId)
                {
                    return pack;
                }
            }
            return null;
        }

        public int GetVehicleIndex(string productId)
        {
            // FindIndex returns -1 when no product matches, so callers must check for -1 before
            // passing the result to the unlock or refund methods.
            return System.Array.FindIndex(vehicles, vehicle => vehicle.ProductId == productId);
        }

        public int GetCharacterIndex(string productId)
        {
            return System.Array.FindIndex(characters, character => character.ProductId == productId);
        }

        public void UnlockVehicle(int index, bool saveGameData, bool logAnalytics)
        {
            vehicles[index].Unlock(index, saveGameData, logAnalytics);
        }

        public void UnlockCharacter(int index, bool saveGameData, bool logAnalytics)
        {
            characters[index].Unlock(index, saveGameData, logAnalytics);
        }

        public void RefundVehicle(int index)
        {
            vehicles[index].Refund(index);
        }

        public void RefundCharacter(int index)
        {
            characters[index].Refund(index);
        }

        public void BuyCoinsx2()
        {
            GameData.SaveCoinsx2(true);
            GameData.SaveToDisk();
        }

        public void RefundCoinsx2()
        {
            GameData.SaveCoinsx2(false);
            GameData.SaveToDisk();
        }

        public void BuyNoAds()
        {
            setNoAds(true);
        }

        public void RefundNoAds()
        {
            setNoAds(false);
        }

        private void setNoAds(bool noAds)
        {
            GameData.SaveNoAds(noAds);
            GameData.SaveToDisk();
            // GameController is absent when no scene object has woken. Its Awake later reads the
            // saved value, so the flag still takes effect.
            if (GameController.Instance != null)
            {
                GameController.Instance.noAds = noAds;
            }
        }
    }
}
