using UnityEngine;

/// <summary>
/// Lays the track patterns; this program loads none, so loading is complete once it has started.
/// </summary>
public class PatternSystem : MonoBehaviour
{
    public static PatternSystem instance;
    public static PatternSystem Instance { get { return instance; } }

    private bool loadingComplete;
    private bool tutorial;

    void Awake()
    {
        instance = this;
        tutorial = GameData.LoadTutorial();
    }

    void Start()
    {
        loadingComplete = true;
    }

    public bool GetLoadingComplete()
    {
        return loadingComplete;
    }

    public void TutorialDone()
    {
        tutorial = false;
    }
}
