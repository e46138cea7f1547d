using UnityEngine;

/// <summary>The player's car.</summary>
public class PlayerController : MonoBehaviour
{
}
