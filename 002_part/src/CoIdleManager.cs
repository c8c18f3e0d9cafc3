using UnityEngine;

/// <summary>
/// The idle voice-overs of a level: once started, when the player has done nothing for _Interval
/// seconds the next of _VOs plays, in order and round again, and the wait starts over. The level
/// calls ResetIdles on each interaction, StopIdles while it talks itself, and OnIdlePlay for its
/// help button.
/// </summary>
public class CoIdleManager : MonoBehaviour
{
    public AudioClip[] _VOs = new AudioClip[0];
    public float       _Interval = 20.0f;   // SECONDS WITHOUT INTERACTION BEFORE AN IDLE PLAYS
    public string      _Pool = "VO_Pool";
    public int         _Priority = 0;

    public int mNextPlayIdx = 0;            // THE VO THAT PLAYS NEXT

    private bool  mRunning;
    private float mIdleTime;                // SECONDS SINCE THE LAST INTERACTION

    /// <summary>
    /// Starts the wait for the next idle.
    /// </summary>
    public void StartIdles()
    {
        mRunning = true;
        mIdleTime = 0.0f;
    }

    public void StopIdles()
    {
        mRunning = false;
    }

    /// <summary>
    /// An interaction: the wait for the next idle starts over.
    /// </summary>
    public void ResetIdles()
    {
        mIdleTime = 0.0f;
    }

    /// <summary>
    /// Puts the VOs in a random order, starting from the first.
    /// </summary>
    public void ShuffleIdles()
    {
        for (int i = _VOs.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            AudioClip clip = _VOs[i];
            _VOs[i] = _VOs[j];
            _VOs[j] = clip;
        }

        mNextPlayIdx = 0;
    }

    /// <summary>
    /// Plays the next idle VO, its sound events going to this object, and starts the wait over.
    /// </summary>
    public virtual void OnIdlePlay()
    {
        if (_VOs == null || _VOs.Length == 0)
            return;

        if (mNextPlayIdx >= _VOs.Length)
            mNextPlayIdx = 0;

        SnChannel.Play(_VOs[mNextPlayIdx], _Pool, _Priority, true, gameObject);

        ResetIdles();

        mNextPlayIdx = (mNextPlayIdx + 1) % _VOs.Length;
    }

    void Update()
    {
        if (!mRunning)
            return;

        mIdleTime += Time.deltaTime;

        if (mIdleTime >= _Interval)
        {
            OnIdlePlay();
            // An idle with nothing to play still starts the wait over.
            mIdleTime = 0.0f;
        }
    }
}
