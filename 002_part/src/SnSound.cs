using UnityEngine;

/// <summary>
/// A clip with its play settings, as an inspector field holds it.
/// </summary>
[System.Serializable]
public class SnSound
{
    public AudioClip _AudioClip;
    public SnSettings _Settings = new SnSettings();

    /// <summary>
    /// Plays the clip with its settings, taking the channel; null when there is no clip.
    /// </summary>
    public SnIChannel Play()
    {
        if (_AudioClip == null)
        {
            return null;
        }
        return SnChannel.Play(_AudioClip, _Settings, true);
    }
}
