/*
 * Handles the pause, suspend and save-me video buttons by changing the shared GameAttribute flags
 * and two panels. Pause and suspend act only while a run is playing, and suspending also pauses.
 */
using UnityEngine;

public class GUICallbacks : MonoBehaviour
{
    public static GUICallbacks instance;

    [SerializeField] private GameObject panelPause;
    [SerializeField] private GameObject panelSaveMe;

    void Awake()
    {
        instance = this;
    }

    public void OnClickGPPause()
    {
        if (GameAttribute.gameAttribute.isPlaying)
        {
            GameAttribute.gameAttribute.pause = true;
            panelPause.SetActive(true);
        }
    }

    public void OnClickGPSuspend()
    {
        if (GameAttribute.gameAttribute.isPlaying)
        {
            GameAttribute.gameAttribute.suspended = true;
            // isPlaying was just checked, so this call always sets pause and shows the pause
            // panel.
            OnClickGPPause();
        }
    }

    /// <summary>The run is no longer suspended; it stays paused until the player resumes it.</summary>
    public void OnClickGPResumeSuspend()
    {
        GameAttribute.gameAttribute.suspended = false;
    }

    public void OnGPSaveMeVideoComplete()
    {
        // Life goes back to 1, the starting value set in GameAttribute.
        GameAttribute.gameAttribute.life = 1f;
        panelSaveMe.SetActive(false);
    }
}
