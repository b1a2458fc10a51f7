using UnityEngine;

/// <summary>
/// Marks a character's audio; its sounds are played through rwAudioMaster at its position.
/// </summary>
public class rwAudioController : MonoBehaviour
{
}
