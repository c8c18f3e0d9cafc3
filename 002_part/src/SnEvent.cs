using UnityEngine;

/// <summary>
/// One report of a sound channel, as its listeners receive it: what happened, to which clip, in
/// which pool.
/// </summary>
public class SnEvent
{
    public SnEventType mType;
    public AudioClip mClip;
    public string mPool;

    public SnEvent(SnEventType inType, AudioClip inClip, string inPool)
    {
        mType = inType;
        mClip = inClip;
        mPool = inPool;
    }
}
