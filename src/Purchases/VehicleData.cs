/*
 * A purchasable vehicle entry. Serialized settings hold the prefab's Resources path, curved-shader
 * material names and min/max bounds for three upgrade levels. Init must run first: it sets the
 * unlock state and loads nitro, shield and score multiplier levels from GameData for this entry's
 * index. The vehicle GameObject is loaded lazily and can be destroyed and reloaded later. unlock
 * and refund write the unlock flag to GameData, and unlock can also log the purchase through
 * Bridge.
 */
using System;
using AlleTro;
using UnityEngine;

namespace Purchases
{
    [System.Serializable]
    public class VehicleData : PurchaseInfo
    {
        [SerializeField] private string vehicleResourcesPath;
        [SerializeField] private string[] necessaryMaterialsOnCurvedShader;
        [SerializeField] private bool cameraNearer;
        [SerializeField] private int nitroMinLevel;
        /// <summary>
        /// Each upper bound defaults to 10 unless it is set in serialized data.
        /// </summary>
        [SerializeField] private int nitroMaxLevel = 10;
        [SerializeField] private int shieldMinLevel;
        [SerializeField] private int shieldMaxLevel = 10;
        [SerializeField] private int scoreMultiplierMinLevel;
        [SerializeField] private int scoreMultiplierMaxLevel = 10;
        
        public bool CameraNearer { get { return cameraNearer; } }
        
        private int nitroLevel;
        public int NitroLevel { get { return nitroLevel; } }
        private int shieldLevel;
        public int ShieldLevel { get { return shieldLevel; } }
        private int scoreMultiplierLevel;
        public int ScoreMultiplierLevel { get { return scoreMultiplierLevel; } }
        public int NitroMaxLevel { get { return nitroMaxLevel; } }
	    /// <summary>
	    /// These upgrade methods only raise the in-memory level. They do not check the max level
	    /// and do not save to GameData, so the caller must handle both.
	    /// </summary>
	    public void UpgradeNitro()
	    {
		    nitroLevel++;
	    }
	    
	    public void UpgradeShield()
	    {
		    shieldLevel++;
	    }
	    
	    public void UpgradeScoreMultiplier()
	    {
		    scoreMultiplierLevel++;
	    }
	    
	    public int ShieldMaxLevel { get { return shieldMaxLevel; } }
	    public int ScoreMultiplierMaxLevel { get { return scoreMultiplierMaxLevel; } }
        
        /// <summary>
        /// True activates the vehicle, creating it through the Vehicle getter if needed. False
        /// destroys any existing instance and clears the reference, so the next access to Vehicle
        /// loads a fresh one.
        /// </summary>
        public void InstantiateVehicleIf(bool conditionMatchces)
        {
            if (conditionMatchces)
            {
                Vehicle.SetActive(true);
            }
            else
            {
                if (vehicleInstance != null)
                {
                    UnityEngine.Object.Destroy(vehicleInstance);
                    vehicleInstance = null;
                }
            }
        }

        private GameObject vehicleInstance;
        public GameObject Vehicle
        {
            get
            {
                if (vehicleInstance == null)
                {
                    // New instances start inactive, so a plain read of Vehicle never shows it.
                    // InstantiateVehicleIf(true) is what activates it.
                    vehicleInstance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(vehicleResourcesPath));
                    vehicleInstance.SetActive(false);
                }
                return vehicleInstance;
            }
        }

        public string[] NecessaryMaterialsOnCurvedShader
        {
            get { return necessaryMaterialsOnCurvedShader; }
        }

        public override void Init(int index)
        {
            // The first vehicle is always marked unlocked and saved.
            if (index == 0)
            {
                GameData.SaveUnlockCar(true, index);
                GameData.SaveToDisk();
            }
		    // Either pack unlocks every vehicle, whatever the vehicle's own flag says.
		    isUnLocked = GameData.LoadUnlockCar(index) || GameData.IsPackUnlocked("AllPlayers") || GameData.IsPackUnlocked("AllPlayersShop");
	
		    // Only on first load or on the first run of a new version, the stored level is clamped
		    // into the current bounds and saved, so edited bounds apply to old saves. For example,
		    // a stored 12 with max 10 is saved as 10. The level is then read back from GameData.
		    if (AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
		    {
			    GameData.SaveNitroLevel(encloseCurrentLevel(GameData.LoadNitroLevel(index), nitroMinLevel, nitroMaxLevel), index);
		    }
		    nitroLevel = GameData.LoadNitroLevel(index);
		    
		    if (AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
		    {
			    GameData.SaveShieldLevel(encloseCurrentLevel(GameData.LoadShieldLevel(index), shieldMinLevel, shieldMaxLevel), index);
		    }
		    shieldLevel = GameData.LoadShieldLevel(index);
		    
		    if (AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
		    {
			    GameData.SaveMultScoreLevel(encloseCurrentLevel(GameData.LoadMultScoreLevel(index), scoreMultiplierMinLevel, scoreMultiplierMaxLevel), index);
		    }
		    scoreMultiplierLevel = GameData.LoadMultScoreLevel(index);
        }

	    /// <summary>
	    /// Clamps into [minLevel, maxLevel]. With min 2 and max 10, 0 gives 2, 15 gives 10 and 5
	    /// stays 5.
	    /// </summary>
	    private int encloseCurrentLevel(int currentLevel, int minLevel, int maxLevel)
	    {
		    if (currentLevel < minLevel)
		    {
			    return minLevel;
		    }
		    if (currentLevel > maxLevel)
		    {
			    return maxLevel;
		    }
		    return currentLevel;
	    }
	    
        /// <summary>
        /// Event names use index + 1. Real-money purchases log the store price and currency code
        /// from the product looked up by productId. Other currencies log this entry's price and the
        /// currency enum name.
        /// </summary>
        protected override void unlock(int index, bool saveGameData, bool logAnalytics)
        {
            if (saveGameData)
            {
                GameData.SaveUnlockCar(true, index);
                GameData.SaveToDisk();
            }
            if (logAnalytics)
            {
                if (currency == CurrencyType.RealMoney)
                {
                    var productTemplate = Bridge.GetProductById(productId);
                    Bridge.logRealMoneyPurchase((index + 1) + "_Characters_" + "_" + id, 1, "Cars", productTemplate.GetPrice(), productTemplate.GetCurrencyCode(), null);
                }
                else
                {
                    Bridge.logEventGoogleAnalytics("pur_" + (index + 1) + "_Characters" + "_" + id, this.price.ToString(), currency.ToString(), null);
                }
            }
        }

        protected override void refund(int index)
        {
            // Clears and saves only the persisted unlock flag for this index.
            GameData.SaveUnlockCar(false, index);

            GameData.SaveToDisk();
        }
    }
}
