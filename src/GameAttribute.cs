/*
 * Holds the shared run state (life, pause, suspended, playing), reached through a static field set
 * in Awake.
 */
using UnityEngine;

public class GameAttribute : MonoBehaviour
{
    public static GameAttribute gameAttribute;

    public float life = 1f;
    public bool pause;
    public bool suspended;
    public bool isPlaying;

    void Awake()
    {
        gameAttribute = this;
    }
}
