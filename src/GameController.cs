/*
 * Holds the player reference, the lane positions, the no-ads flag and the handling of a declined
 * save-me. noAds is read from GameData in Awake, and PurchasesManager writes it directly when
 * no-ads is bought or refunded.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Instance returns this field, which Awake sets.
    /// </summary>
    public static GameController instace;
    public static GameController Instance { get { return instace; } }

    [HideInInspector] public bool noAds;
    [SerializeField] private PlayerController player;
    /// <summary>
    /// Scene.Build does not set the lane fields, so the defaults hold: the lanes sit at -2.5 and
    /// 2.5, with a lane size of 2.5.
    /// </summary>
    [SerializeField] private float leftLaneX = -2.5f;
    [SerializeField] private float rightLaneX = 2.5f;
    [SerializeField] private float sizeLaneX = 2.5f;
    [SerializeField] private GameObject panelIni;
    [SerializeField] private GameObject panelSaveMe;

    void Awake()
    {
        instace = this;
        noAds = GameData.LoadNoAds();
    }

    public PlayerController GetPlayerController()
    {
        return player;
    }

    public float GetLeftLaneX()
    {
        return leftLaneX;
    }

    public float GetRightLaneX()
    {
        return rightLaneX;
    }

    public float GetSizeLaneX()
    {
        return sizeLaneX;
    }

    public bool IsPlaying()
    {
        return GameAttribute.gameAttribute.isPlaying;
    }

    /// <summary>The save-me offer was not taken: the run ends and the main menu shows.</summary>
    public void ResetSaveMe()
    {
        // Clearing isPlaying means later pause and suspend clicks do nothing until a new run
        // starts.
        GameAttribute.gameAttribute.isPlaying = false;
        panelSaveMe.SetActive(false);
        panelIni.SetActive(true);
    }
}
