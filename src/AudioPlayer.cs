using UnityEngine;

[RequireComponent(typeof(AudioSource))]
/// <summary>
/// Play sound given to the player.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public enum Sound { ObjectiveReady }

    [SerializeField]
    [Tooltip("The sound that should be played when the objective appears.")]
    private AudioClip _objectiveReady = default;

    [SerializeField]
    private AudioSource _audioSource = default;

    /// <summary>
    /// The serialized reference is always replaced by the AudioSource on this same object, which
    /// RequireComponent guarantees exists.
    /// </summary>
    public void Awake() => _audioSource = GetComponent<AudioSource>();

    /// <summary>
    /// Play a game's sound.
    /// </summary>
    /// <param name="sound">Sound.</param>
    public void Play(Sound sound)
    {
        // Stopping first makes a repeated cue restart from the beginning instead of overlapping or
        // being ignored.
        _audioSource.Stop();
        if (sound == Sound.ObjectiveReady)
        {
            _audioSource.clip = _objectiveReady;
            _audioSource.Play();
        }
        _audioSource.Play();
    }
}
