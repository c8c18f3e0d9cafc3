using UnityEngine;

/// <summary>
/// A sound channel as SnChannel.Play and SnChannel.FindChannel hand it out.
/// </summary>
public interface SnIChannel
{
    /// <summary>
    /// The clip the channel plays or last played.
    /// </summary>
    AudioClip pClip { get; set; }

    /// <summary>
    /// True from Play until the clip has ended or the channel was stopped.
    /// </summary>
    bool pIsPlaying { get; }

    /// <summary>
    /// True while the channel plays, is paused, or is held by Acquire.
    /// </summary>
    bool pInUse { get; }

    bool pLoop { get; set; }
    float pVolume { get; set; }
    Transform pTransform { get; }
    AudioSource pAudioSource { get; }

    /// <summary>
    /// Starts the channel's clip, or resumes it after Pause.
    /// </summary>
    void Play();

    void Pause();

    /// <summary>
    /// Stops the clip and its queue and reports STOPPED to its listeners.
    /// </summary>
    void Stop();
}
