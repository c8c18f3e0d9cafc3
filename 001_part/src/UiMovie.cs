/*
 * Shows a movie on this UI item's texture and plays its sound through the interface's audio
 * source. Play asks the resource manager to load the movie, and OnMovieLoadingEvent stores the
 * loaded texture. Update, run each frame, starts playback once that texture is ready, swaps it in
 * for the item's bitmap, and later notices the end. The flags mStartPlaying, mIsPlaying and
 * mPaused carry state between these calls, and OnMovieEvent puts the saved bitmap back on END or
 * STOP.
 */
using UnityEngine;

public class UiMovie : UiItem
{
    protected MovieTexture mMovieTexture;
    protected Texture mOldTexture;
    /// <summary>
    /// Set by Play while waiting for a ready texture; Update clears it when playback really starts.
    /// </summary>
    protected bool mStartPlaying;
    protected bool mIsPlaying;
    protected UiItem mDownLoading;
    protected string mMovieName = "";
    /// <summary>
    /// Name last handed to the loader; Play compares it with mMovieName so the same movie is not
    /// loaded twice.
    /// </summary>
    protected string mLoadedMovieName = "";
    /// <summary>
    /// When true, Update keeps driving the movie even while the item is hidden or disabled.
    /// </summary>
    protected bool mOffscreen;
    protected bool mPaused;

    public UiMovie(UiItemInfoC uidata)
    {
        mItemInfo = uidata;
        Initialize(uidata._MovieName, uidata._Bitmap, uidata._Pos.x, uidata._Pos.y, uidata._Priority);
        if (uidata.mHasChild)
        {
            // The cast picks the SetData overload taking UiItemInfo at compile time.
            SetData((UiItemInfo)uidata);
        }
        else
        {
            SetData(uidata);
        }
        mItemInfo._Type = UiItemType.MOVIE;
        mItemInfo._Bitmap = mOldTexture = uidata._Bitmap;
        if (mDownLoading != null)
            mDownLoading.SetVisibility(false);
        // Playback starts here only with a non-negative _PlayAtStartIdx and a non-empty movie
        // name.
        if (uidata._PlayAtStartIdx >= 0 && uidata._MovieName.Length > 0)
            Play();
    }

    public UiMovie(string movieName, Texture bitmap, float px, float py, int priority)
    {
        if (mItemInfo == null)
        {
            mItemInfo = new UiItemInfoC();
        }
        Initialize(movieName, bitmap, px, py, priority);
        mItemInfo._Type = UiItemType.MOVIE;
    }

    public void Initialize(string movieName, Texture bitmap, float px, float py, int priority)
    {
        Initialize(bitmap, px, py, priority);
        SetMovie(movieName);
        mForceTexture = true;
    }

    public bool IsPlaying()
    {
        return mStartPlaying || mIsPlaying;
    }

    public Texture GetMovieTexture()
    {
        return mMovieTexture;
    }

    public void SetOffscreen(bool t)
    {
        mOffscreen = t;
    }

    public void SetMovie(string movieName)
    {
        mMovieName = movieName;
    }

    public void SetDownLoadAnimItem(UiItem item)
    {
        mDownLoading = item;
    }

    public override void Update()
    {
        base.Update();
        // Hidden or disabled items skip all movie handling unless mForceUpdate or mOffscreen is
        // set.
        if (mForceUpdate == false && mOffscreen == false)
        {
            if (!IsVisible() || IsDisabled())
            {
                return;
            }
        }

        if (mMovieTexture)
        {
            if (mMovieTexture.isReadyToPlay)
            {
                if (mIsPlaying == false)
                {
                    if (mStartPlaying)
                    {
                        if (mDownLoading != null)
                        {
                            if (mDownLoading.GetType() == UiItemType.ANIM2D)
                                ((UiAnim2D)mDownLoading).Stop();
                            mDownLoading.SetVisibility(false);
                        }
                        mStartPlaying = false;
                        mIsPlaying = true;
                        mMovieTexture.Play();
                        mInterface.audio.clip = mMovieTexture.audioClip;
                        mInterface.audio.Play();
                        // Saves the current bitmap so END or STOP can restore it through
                        // OnMovieEvent.
                        mOldTexture = mItemInfo._Bitmap;
                        SetTexture(mMovieTexture);
                        OnMovieEvent(UiMovieEventType.START);
                    }
                }
                else if (!mMovieTexture.isPlaying && !mPaused)
                {
                    // Reached when playback was started, no pause is set, and the texture stopped
                    // by itself, meaning the movie ended.
                    mMovieTexture.Stop();
                    mInterface.audio.Stop();
                    mIsPlaying = false;
                    OnMovieEvent(UiMovieEventType.END);
                }
            }
        }
    }

    public void OnMovieLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
    {
        switch (inEvent)
        {
            case RsResourceLoadEvent.PROGRESS:
                break;
            case RsResourceLoadEvent.COMPLETE:
                // PROGRESS and ERROR do nothing, so after a failed load mMovieTexture stays null
                // and mStartPlaying stays set.
                mMovieTexture = ((MovieTexture)inObject);
                break;
            case RsResourceLoadEvent.ERROR:
                break;
        }
    }

    public void Play()
    {
        // Playing the paused movie again resumes it where it was paused.
        if (mPaused && mLoadedMovieName == mMovieName)
        {
            Pause(false);
            return;
        }
        // A fresh start: mStartPlaying makes the next ready Update begin playback.
        mIsPlaying = false;
        mPaused = false;
        mStartPlaying = true;
        // Same name as loaded, so the existing texture is reused; calling Play twice with one name
        // loads it once and Update restarts it.
        if (mLoadedMovieName == mMovieName)
            return;
        // Clearing the texture makes Update wait until the new load completes.
        mMovieTexture = null;
        mLoadedMovieName = mMovieName;
        // With an empty name nothing is loaded, so Update never starts playback.
        if (mMovieName.Length > 0)
        {
            if (mDownLoading != null)
            {
                mDownLoading.SetVisibility(true);
                if (mDownLoading.GetType() == UiItemType.ANIM2D)
                    ((UiAnim2D)mDownLoading).Play(0, -1, 1f);
            }
            RsResourceManager.Load(mMovieName, new RsResourceEventHandler(this, "OnMovieLoadingEvent"), RsResourceType.MOVIE);
        }
    }

    public void Pause(bool t)
    {
        // Only a playing movie pauses; its sound pauses with it, and resuming starts both again.
        if (mMovieTexture == null || !mIsPlaying)
            return;
        mPaused = t;
        if (t)
        {
            mMovieTexture.Pause();
            mInterface.audio.Pause();
            OnMovieEvent(UiMovieEventType.PAUSE);
        }
        else
        {
            mMovieTexture.Play();
            mInterface.audio.Play();
            OnMovieEvent(UiMovieEventType.START);
        }
    }

    public void Stop()
    {
        if (mMovieTexture != null)
        {
            mMovieTexture.Stop();
            mInterface.audio.Stop();
        }
        // mStartPlaying is cleared by the STOP event in OnMovieEvent, which cancels a start still
        // waiting for its texture.
        mIsPlaying = false;
        mPaused = false;
        OnMovieEvent(UiMovieEventType.STOP);
    }

    public virtual void OnMovieEvent(UiMovieEventType eventType)
    {
        // The interface is told first, before the saved bitmap is restored below.
        mInterface.OnMovieEvent(this, eventType);
        switch (eventType)
        {
            case UiMovieEventType.END:
            case UiMovieEventType.STOP:
                mStartPlaying = false;
                SetTexture(mOldTexture);
                break;
        }
    }
}
