using UnityEngine;

/// <summary>
/// How a clip is played: pool and channel, priority, volume and pitch, looping, the object that
/// receives its reports, and its 3D rolloff. Set in the inspector or by code.
/// </summary>
[System.Serializable]
public class SnSettings
{
    public string _Pool = SnChannel.DEFAULT_POOL;
    /// <summary>
    /// The pool's channel to play on; empty takes the pool's own channel.
    /// </summary>
    public string _Channel = "";
    public int _Priority = 0;
    public float _Volume = 1.0f;
    public float _Pitch = 1.0f;
    public float _MinVolume = 0.0f;
    public float _MaxVolume = 1.0f;
    public float _RolloffFactor = 1.0f;
    public float _RolloffBegin = 1.0f;
    public float _RolloffEnd = 500.0f;
    public bool _UseRolloffDistance = false;
    public bool _Loop = false;
    /// <summary>
    /// An acquired channel is given back when it stops.
    /// </summary>
    public bool _ReleaseOnStop = true;
    /// <summary>
    /// The channel stays at the listener, so the sound is heard the same wherever it was started.
    /// </summary>
    public bool _FollowListener = true;
    /// <summary>
    /// The object that receives the channel's reports as messages (OnSnEvent and the others).
    /// </summary>
    public GameObject _EventTarget = null;
}
