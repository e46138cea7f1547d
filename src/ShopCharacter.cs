using System;
using Purchases;
using UnityEngine;

public class ShopCharacter : MonoBehaviour
{
    public static ShopCharacter instance;
    public static ShopCharacter Instance { get { return instance; } }

    [HideInInspector] public bool buying;
    public int freeCoins = 100;
    [SerializeField] private int freeBoxCoins = 150;
    [SerializeField] private int maxFreeBoxes = 3;
    [SerializeField] private float hoursBetweenFreeBoxes = 4;
    [SerializeField] private int saveMePrice = 1;

    void Awake()
    {
        instance = this;
    }

    public bool IsStarterPackUnlocked()
    {
        return GameData.IsPackUnlocked("StarterPack");
    }

    public void AddCoins(int amount, string source)
    {
        GameData.AddStock("Coins", amount);
        GameData.SaveMissionsAttributes();
        GameData.SaveToDisk();
        AlleTro.Bridge.logEventGoogleAnalytics("Coins", source, amount.ToString(), null);
    }

    public void SelectCar(int index)
    {
        GameData.SaveSelectedCar(index);
        GameData.SaveToDisk();
        VehicleData[] vehicles = PurchasesManager.Instance.Vehicles;
        for (int i = 0; i < vehicles.Length; i++)
        {
            vehicles[i].InstantiateVehicleIf(i == index);
        }
    }

    public void SelectSkin(int index)
    {
        GameData.SaveSelectedSkin(index);
        GameData.SaveToDisk();
    }

    public bool IsFreeBoxAvailable()
    {
        return !MaxFreeBoxes() && DateTime.UtcNow >= GetNextFreeBoxTime();
    }

    public DateTime GetNextFreeBoxTime()
    {
        return GameData.LoadNextFreeBoxTime();
    }

    public DateTime GetNextFreeBoxResetTime()
    {
        return GameData.LoadFreeBoxResetTime();
    }

    /// <summary>True when today's boxes are used up; the count starts again a day after the first box.</summary>
    public bool MaxFreeBoxes()
    {
        return usedFreeBoxes() >= maxFreeBoxes;
    }

    private int usedFreeBoxes()
    {
        return DateTime.UtcNow >= GetNextFreeBoxResetTime() ? 0 : GameData.LoadFreeBoxesUsed();
    }

    public void UseFreeBox()
    {
        if (!IsFreeBoxAvailable())
        {
            return;
        }
        int used = usedFreeBoxes();
        if (used == 0)
        {
            GameData.SaveFreeBoxResetTime(DateTime.UtcNow.AddDays(1));
        }
        GameData.SaveFreeBoxesUsed(used + 1);
        GameData.SaveNextFreeBoxTime(DateTime.UtcNow.AddHours(hoursBetweenFreeBoxes));
        AddCoins(freeBoxCoins, "FreeBox");
        if (GUIController.Instance != null)
        {
            GUIController.Instance.FreeBox();
        }
    }

    private void DoSaveMe()
    {
        if (GameData.LoadStock("Bucks") < saveMePrice)
        {
            return;
        }
        GameData.AddStock("Bucks", -saveMePrice);
        GameData.SaveMissionsAttributes();
        GameData.SaveToDisk();
        GUICallbacks.instance.OnGPSaveMeVideoComplete();
    }
}
