using System;
using UnityEngine;

/// <summary>
/// The limited starter pack offer: it runs offerHours from the first time it is shown.
/// </summary>
public class TimerOfferController : MonoBehaviour
{
    [SerializeField] private float offerHours = 48;

    public bool OfferHasExpired()
    {
        if (GameData.LoadOfferStartTime() == DateTime.MinValue)
        {
            GameData.SaveOfferStartTime(DateTime.UtcNow);
            GameData.SaveToDisk();
        }
        return DateTime.UtcNow >= GameData.LoadOfferStartTime().AddHours(offerHours);
    }
}
