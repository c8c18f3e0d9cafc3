/*
 * Wraps one WiiAudioStream behind the SnIStream properties. Every getter and setter checks for
 * null, so after Stop the getters return false or 0 and the setters do nothing.
 */
using UnityEngine;

public class SnStream : SnIStream
{
    private WiiAudioStream mAudioStream;

	internal SnStream(string inStreamName, int inPriority, float inVolume) 
	{
		// inPriority is not used; the stream is always created with priority 1.
		mAudioStream = new WiiAudioStream(inStreamName, 1, inVolume);
	}
	
	public bool pPlaying
	{
		get { return mAudioStream != null && mAudioStream.playing; }
	}

	public bool pPaused
	{
		get { return mAudioStream != null && mAudioStream.paused; }
		set { if (mAudioStream != null) mAudioStream.paused = value; }
	}

	public bool pActive
	{
		get { return mAudioStream != null && mAudioStream.active; }
	}

	public uint pPosition
	{
		get { return mAudioStream != null ? mAudioStream.position : 0; }
	}

	public uint pLength
	{

		get { return mAudioStream != null ? mAudioStream.length : 0; }
	}

	public float pVolume
	{
		get { return mAudioStream != null ? mAudioStream.volume : 0.0f; }
		set { if (mAudioStream != null) mAudioStream.volume = value; }
	}

	public bool pLoop
	{
		get 
		{
			return mAudioStream != null && mAudioStream.looped; 
		}
		set
		{
			if (mAudioStream != null) 
				mAudioStream.looped = value; 
		}
	}
	
    public static SnIStream Create(string inStreamName)
    {
		return new SnStream(inStreamName, 1, 1.0f);
	}
	
	public static SnIStream Create(string inStreamName, int inPriority)
    {        
		return new SnStream(inStreamName, inPriority, 1.0f);
    }

	public static SnIStream Create(string inStreamName, int inPriority, float inVolume)
    {
		return new SnStream(inStreamName, inPriority, inVolume);
    }
	
    public void Stop()
    {
		if (mAudioStream != null)
		{
			mAudioStream.Stop();
			// The stream is dropped after stopping, so this SnStream cannot play again and a new
			// one has to be created.
			mAudioStream = null;
		}
    }
}
