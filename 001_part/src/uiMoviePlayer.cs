/*
 * Runs a movie-player panel. Initialize resolves its buttons, icon and title items by their
 * configured names, then creates or finds the movie item and builds a level-filtered playlist.
 * Next and Prev move mSelectedIdx through SetCurMovie, which refreshes the icon, the title and the
 * arrow buttons. The Play button plays the selected entry's _Name. Movie events then switch the
 * buttons between the playing state and the ready-to-play state.
 */
using UnityEngine;

public class UiMoviePlayer : UiInterface{
	public UiMovieData [] _MovieList;
	public UiMovieData [] mInMovieList;
	public int			  mNumMovies;
	
	public string _NextBtnName;
	public string _PrevBtnName;
	public string _PlayBtnName;
	public string _StopBtnName;
	public string _PauseBtnName;
	public string _MovieItemName;
	public string _DownLoadingAnimName;
    public string _IconItemName;
	public string _MovieNameItemName;
	
	public int _MovieItemPriority;
	
	public int    _Level;
	public Rect   _MoveiRect;
	public Texture _MovieBKTexture;
	protected UiButton mPlayBtn;
    protected UiItem mStopBtn;
    protected UiItem mNextBtn;
    protected UiItem mPrevBtn;
    protected UiItem mPauseBtn;
    protected UiItem mDownLoading;
    public UiItem mIcon;	
    protected UiText mNameTextItem;
	
	protected UiMovie mMovieItem;	
	public int mSelectedIdx;
	
	/// <summary>
	/// Fills mInMovieList with the entries whose _Level runs from _Level down to 0, highest level
	/// first. For example, with _Level 1 and levels [0,1,2,1] the result is entries 1, 3 and 0, and
	/// mNumMovies is 3. The unused slot stays null, so only the first mNumMovies entries are valid.
	/// </summary>
	public void  LoadMovies (){
		mInMovieList = new UiMovieData[_MovieList.Length];
		mNumMovies = 0;		
		for(int lvl=_Level;lvl>=0;lvl--){
			foreach (UiMovieData m in _MovieList){
				if(m._Level==lvl){
					mInMovieList[mNumMovies] = m;
					mNumMovies++;
				}
			}
		}
	}

    public override void Initialize(){
        base.Initialize();
		//find items
        mPlayBtn = (UiButton)FindItem(_PlayBtnName);
        // The stop and pause buttons are optional and only looked up when named; the other items
        // are looked up unconditionally.
        if (_StopBtnName.Length > 0){
		  mStopBtn = FindItem(_StopBtnName);
		}
		if(_PauseBtnName.Length>0){
		mPauseBtn = FindItem(_PauseBtnName);
		}
		mNextBtn = FindItem(_NextBtnName);
		mPrevBtn = FindItem(_PrevBtnName);

		mIcon = FindItem(_IconItemName);
		mNameTextItem = (UiText)FindItem(_MovieNameItemName);
		
		mDownLoading = FindItem(_DownLoadingAnimName);
		//create MovieItem
		if (_MovieItemName.Length == 0){
			// With no movie item name configured, a movie item is created at the rectangle's
			// position. Otherwise an existing item is cast to UiMovie.
			mMovieItem = AddMovie("", null, _MoveiRect.x, _MoveiRect.y, _MovieItemPriority);
			mMovieItem.SetName("MovieScreenItem");
		}else{
            mMovieItem = (UiMovie)FindItem(_MovieItemName);
		}
		mMovieItem.SetTexture(_MovieBKTexture);
		
		mMovieItem.SetScaleInPixels(_MoveiRect.width, _MoveiRect.height);
		
        //play
        mMovieItem.SetDownLoadAnimItem(mDownLoading);
                    			
		//update how button
		SetButtonState(true);
		
		if(_MovieList.Length > 0){
			LoadMovies();
			// Reset first because SetCurMovie ignores an index equal to the current one. Without
			// the reset, a starting value of 0 would skip the icon and arrow refresh. If no entry
			// passes the level filter, the index stays -1.
			mSelectedIdx = -1;
			SetCurMovie(0);
		}
    }	
	
	public virtual void UpdateArrowBtnState(){
		if(mNextBtn!=null){
			// The Next button is disabled at the last entry, and the Prev button at the first
			// entry or when nothing is selected. For example, with 3 movies, index 2 disables Next
			// and index 0 disables Prev.
			if(mSelectedIdx>=mNumMovies-1){
				mNextBtn.Disable();
			}else{mNextBtn.Enable();}
		}
		if(mPrevBtn != null){
			if(mSelectedIdx <= 0){
				mPrevBtn.Disable();
			}else{mPrevBtn.Enable();}			
		}
	}
	public virtual void UpdateMovieIcon(){
		if(mIcon != null){
			mIcon.SetTexture(mInMovieList[mSelectedIdx]._Icon);
			// The title text is only updated when an icon item exists.
			if(mNameTextItem!=null)
			{
				mNameTextItem.SetText(mInMovieList[mSelectedIdx]._MovieDisplayName);
			};
        };
	}
	
	public virtual void SetCurMovie(int idx){
		if(mSelectedIdx==idx)return;
		// Out-of-range requests are ignored, so pressing Next at the last entry leaves the
		// selection unchanged.
		if(idx<0 || idx>=mNumMovies)return;
		mSelectedIdx = idx;
		UpdateMovieIcon();
		UpdateArrowBtnState();
	}
	
	public virtual void Play(string mname){
		Debug.Log("Playing movie ["+mname+" ].");

		mMovieItem.SetMovie(mname);
		//play
		mMovieItem.Play();
        //update buttons
        mPlayBtn.Disable();
	}
	
	public override void OnMovieEvent(UiItem item, UiMovieEventType eventType){
		base.OnMovieEvent(item, eventType);
		switch(eventType){
		case UiMovieEventType.START:
			// The movie item is resized to _MoveiRect again when playback starts.
			mMovieItem.SetScaleInPixels(_MoveiRect.width,_MoveiRect.height);
			SetButtonState(false);
			break;
		case UiMovieEventType.PAUSE:
            SetButtonState(true);
			break;
		case UiMovieEventType.END:
		case UiMovieEventType.STOP:
		    SetButtonState(true);
			break;
		}
        
    }

	public virtual void SetButtonState(bool canPlay){
		if(mStopBtn!=null){
			// Stop is disabled exactly when Play is enabled. While a movie plays, both arrow
			// buttons stay disabled, so the selection can't change.
			mStopBtn.SetDisabled(canPlay);
		}
		mPlayBtn.SetDisabled(!canPlay);
		//update movie scroll buttons
		if(canPlay){
			UpdateArrowBtnState();
		}
		else{
            if(mPrevBtn!=null) mPrevBtn.Disable();
            if(mNextBtn!=null) mNextBtn.Disable();
		}
	}
			
	public override void ProcessClicked(UiItem item){
		base.ProcessClicked(item);
		//button chose
		if (item == mNextBtn){
			SetCurMovie(mSelectedIdx+1);
		}
		else if (item == mPrevBtn){
			SetCurMovie(mSelectedIdx-1);	
		}
		else if (item == mPlayBtn){
			// Guards against playing when the list is empty or the index is still -1.
			if(mInMovieList != null && mSelectedIdx >= 0 && mSelectedIdx < mNumMovies)
				Play(mInMovieList[mSelectedIdx]._Name);
		}else if (item == mStopBtn){
			mMovieItem.Stop ();
		}else if (item == mPauseBtn){
			mMovieItem.Pause (true);
		}
		
	}
}
