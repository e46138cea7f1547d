/*
 * Exposes the first I2 Localization language source through a static instance set in Awake.
 */
using I2.Loc;
using UnityEngine;

public class Missions : MonoBehaviour
{
    public static Missions instance;

    void Awake()
    {
        instance = this;
    }

    public LanguageSource GetLanguageSource()
    {
        return LocalizationManager.Sources[0];
    }
}
