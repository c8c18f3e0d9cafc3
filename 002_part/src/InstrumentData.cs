/*
 * Holds one instrument's looping audio channels and the index of the channel that a click toggles
 * next.
 */
using UnityEngine;

public class InstrumentData
{
    public AudioClip[] _MusicClip;

    [System.NonSerialized]
    public SnChannel[] mSnChannel;
    [System.NonSerialized]
    public int mCurrChannelIndex = 0;
}
