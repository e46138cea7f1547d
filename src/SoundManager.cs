using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager instance;
    public static SoundManager Instance { get { return instance; } }

    [SerializeField] private AudioSource[] sounds;

    void Awake()
    {
        instance = this;
    }

    public void Play(string soundName)
    {
        foreach (AudioSource sound in sounds)
        {
            if (sound.name == soundName)
            {
                sound.Play();
            }
        }
    }

    public void PauseAllSounds()
    {
        foreach (AudioSource sound in sounds)
        {
            sound.Pause();
        }
    }

    public void ResumeAllSounds()
    {
        foreach (AudioSource sound in sounds)
        {
            sound.UnPause();
        }
    }
}
