/*
 * Plays a looping music clip chosen by name from the decor manager's items. The name comes from
 * SceneData once it is ready, or is set later through pObject. Every frame, Update compares the
 * wanted clip with the playing channel. It stops the channel and plays "Still" when the clip is
 * cleared, swaps the clip when it changes, and starts a new "JukeBox" channel with the looping
 * "Idle" animation when music first appears.
 */
using UnityEngine;

public class ObJukeBox : ObBuildSpot 
{
	private string mMusicName = null;
	AudioClip mMusic = null;
	SnIChannel mChannel = null;
	
	public override object pObject
	{
		get { return mMusicName; }
	    set
	    {
			if (mDecorManager != null)
			{
		        mMusicName = (string)value;
		        if (mMusicName != null)
				{
					DecorManager.DecorItem item = mDecorManager.GetItem(mMusicName);
					if (item != null)
					{
						// The as cast leaves mMusic null for an item that is not an AudioClip, and
						// Update then stops any playing music.
						mMusic = item._Object as AudioClip;
					}
					else
					{
						Debug.LogError("ERROR: ObJukeBox set pObject -- Decor item not found: " + mMusicName);
					}
				}
		        else
				{
					mMusic = null;
				}
			}
			else
			{
				Debug.LogError("ERROR: ObJukeBox set pObject -- Decor manager not found!!");
			}
	    }
	}
	
	public override string pObjectName
	{
		get { return mMusicName; }
	}
	
	
	void Update()
	{
		// setup jukebox once we get a go from the scene data system
		if (!mInitialized && SceneData.pIsReady)
		{
			mInitialized = true;
			// ok, go ahead and init
			mMusicName = SceneData.GetBuildObject(gameObject.name);
			if (mMusicName != null)
			{
				if (mDecorManager != null)
				{
					DecorManager.DecorItem item = mDecorManager.GetItem(mMusicName);
					if (item != null)
					{
						// Unlike the setter, this cast throws for an item that is not an
						// AudioClip.
						mMusic = (AudioClip)item._Object;
					}
					else
					{
						Debug.LogError("ERROR: ObJukeBox.Update - Decor item not found: " + mMusicName);
					}
				}
				else
				{
					Debug.LogError("ERROR: ObJukeBox.Update - Decor manager not found, unable to create item: " + mMusicName);
				}
			}				
		}
		
		// play current music if there is any
		if (mChannel != null)
		{
			// switch music to empty?
			if (mMusic == null)
			{
				mChannel.Stop();
				mChannel = null;
				if (animation.IsPlaying("Idle"))
				{
					animation.Play("Still");
					animation.wrapMode = WrapMode.Once;
				}
			}
			// switch music?
			else if (mChannel.pClip != mMusic)
			{
				mChannel.Stop();
				mChannel.pClip = mMusic;
				mChannel.Play();
			}
		}
		else
		{
			// start up music?
			if (mMusic != null)
			{
				mChannel = SnChannel.Play(mMusic, "JukeBox", 0, true);
				if (!animation.IsPlaying("Idle"))
				{
					animation.Play("Idle");
					animation.wrapMode = WrapMode.Loop;
				}
			}
		}
		
	}

}
