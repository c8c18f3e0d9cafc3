using UnityEngine;

/// <summary>
/// An item that flips through frames: animation n is the n-th run of _FramesPerAnim frames of its
/// item info (all frames when _FramesPerAnim is 0). When an animation has played its loops the item
/// stays on its last frame and its interface gets OnAnimEnd.
/// </summary>
public class UiAnim2D : UiItem
{
    protected int mAnimID = -1;
    protected int mLoops;
    protected float mFrameTime;
    protected float mTime;
    protected int mFrame;

    public UiAnim2D()
    {
    }

    public UiAnim2D(Texture bitmap, float px, float py, int priority) : base(bitmap, px, py, priority)
    {
        mItemInfo._Type = UiItemType.ANIM2D;
    }

    /// <summary>The animation playing, -1 when none is.</summary>
    public int GetCurrAnimID()
    {
        return mAnimID;
    }

    /// <summary>Plays animation animID, repeated loops more times (-1: for ever), frameTime seconds a frame.</summary>
    public void Play(int animID, int loops, float frameTime)
    {
        mAnimID = animID;
        mLoops = loops;
        mFrameTime = frameTime;
        mTime = 0f;
        mFrame = 0;
        ShowFrame();
    }

    public void Stop()
    {
        mAnimID = -1;
    }

    private int FramesPerAnim()
    {
        Texture[] frames = mItemInfo != null ? mItemInfo._Frames : null;
        if (frames == null || frames.Length == 0)
        {
            return 0;
        }
        return mItemInfo._FramesPerAnim > 0 ? mItemInfo._FramesPerAnim : frames.Length;
    }

    private void ShowFrame()
    {
        int n = FramesPerAnim();
        int idx = mAnimID * n + mFrame;
        if (n > 0 && idx < mItemInfo._Frames.Length)
        {
            SetTexture(mItemInfo._Frames[idx]);
        }
    }

    public override void Update()
    {
        if (mAnimID >= 0)
        {
            mTime += Time.deltaTime;
            int n = Mathf.Max(1, FramesPerAnim());
            while (mAnimID >= 0 && mTime >= mFrameTime)
            {
                mTime -= mFrameTime > 0f ? mFrameTime : mTime;
                if (mFrame + 1 < n)
                {
                    mFrame++;
                }
                else if (mLoops != 0)
                {
                    if (mLoops > 0)
                    {
                        mLoops--;
                    }
                    mFrame = 0;
                }
                else
                {
                    int ended = mAnimID;
                    mAnimID = -1;
                    if (mInterface != null)
                    {
                        mInterface.OnAnimEnd(this, ended);
                    }
                    break;
                }
                ShowFrame();
            }
        }
        base.Update();
    }
}
