/// <summary>
/// UtWWWAsync - Handles requests from the web
/// DESIGN:
///		- Has Public API for client communication which is sent through a specified http connection.
///		- All data returned from the connection is transmitted to the client
///		  instances for parsing/usage. 
/// </summary>

using System;
using UnityEngine;

public class UtWWWAsync : MonoBehaviour, UtIWWWAsync, UtIAsync
{
	/// <summary>
	/// mTryCount is incremented on every send, before Update checks it, so a request is sent up to
	/// four times: errors at counts 1, 2 and 3 resend, and an error at count 4 (4 &gt; 3) reports
	/// ERROR.
	/// </summary>
	private const int	TRY_LIMIT = 3;
	
	//-------- Instance (private) Data ---------
	private WWW						mWWW = null;
	/// <summary>
	/// The form is kept so a retry can tell a post from a plain download and resend the same form;
	/// it stays null for downloads.
	/// </summary>
	private WWWForm					mForm = null;
	private UtWWWEventHandler		mEventDelegate = null;
	private bool					mProcessProgressEvents = false;
	/// <summary>
	/// Holds the last progress value written to the log; it moves only when progress passes it by
	/// more than 0.25.
	/// </summary>
	private float					mLastProgress = 0.0f;
	/// <summary>
	/// Reset on each send, so the total time logged on success covers only the last attempt, not
	/// earlier failed tries.
	/// </summary>
	private float					mTimeSent = 0.0f;
	private int						mTryCount = 0;
	
	//-------- Public Properties
	public WWW				pWWW			{ get	{ return mWWW; }}
	public string			pURL			{	get { return mWWW == null ? null : mWWW.url; } }
	public bool				pIsDone			{	get { return mWWW != null && mWWW.isDone; } }
	public float			pProgress		{	get { return mWWW == null ? 0.0f : mWWW.progress; } }
	public string			pError			{	get { return mWWW == null ? null : mWWW.error; } }
	public string			pData			{	get { return mWWW == null ? null : mWWW.data; } }
	public byte[]			pBytes			{	get { return mWWW == null ? null : mWWW.bytes; } }
	public Texture			pTexture		{	get { return mWWW == null ? null : mWWW.texture; } }
	public AudioClip		pAudioClip		{	get { return mWWW == null ? null : mWWW.audioClip; } }
	public MovieTexture		pMovie			{	get { return mWWW == null ? null : mWWW.movie; } }
	public AudioClip		pOggVorbis		{	get { return mWWW == null ? null : mWWW.oggVorbis; } }
	public AssetBundle		pAssetBundle	{	get { return null; } }
	
	/// <summary>
	/// Each call gets its own GameObject that survives scene loads; the component destroys that
	/// object itself in Update once the request finishes, so the returned reference is only usable
	/// until then.
	/// </summary>
	public static UtIWWWAsync Load( string inURL, UtWWWEventHandler inCallback, bool inSendProgressEvents )
	{
		GameObject		go = new GameObject("WWWAsyncDownload");
		DontDestroyOnLoad(go);
		
		UtWWWAsync	dl;		
		// The string form of AddComponent returns a plain Component, hence the cast.
		dl = (UtWWWAsync)go.AddComponent( "UtWWWAsync" );
		
		Debug.Log ("*****UtWWWAsync downloading " + inURL) ;
		dl.Download( inURL, inCallback, inSendProgressEvents );
		
		return dl;
	}
	
	public static UtIWWWAsync Post( string inURL, WWWForm inForm, UtWWWEventHandler inCallback, bool inSendProgressEvents )
	{
		GameObject		go = new GameObject("WWWAsyncFormPost");
		DontDestroyOnLoad(go);
		
		UtWWWAsync	dl;		
		dl = (UtWWWAsync)go.AddComponent( "UtWWWAsync" );

		Debug.Log ("*****UtWWWAsync posting to " + inURL) ;
		dl.PostForm( inURL, inForm, inCallback, inSendProgressEvents );		
		
		return dl;
	}
	
	// -----------------------------
	// UtIAsync Implementation
	// -----------------------------
	public void Load( string inURL, UtAsyncEventHandler inCallback, bool inSendProgressEvents )
	{
		Debug.LogError("ERROR: UtWWWAsync.Load NOT IMPLEMENTED!! URL: " + inURL) ;
	}	

	// -----------------------------
	// UtIWWWAsync Implementation
	// -----------------------------
	public void Download( string inURL, UtWWWEventHandler inCallback, bool inSendProgressEvents )
	{
		// Replaces any request held by this component and overwrites the callback and progress
		// flag; mTryCount is not reset, so retries made through this method share one limit.
		mWWW = null;
		
		mEventDelegate = inCallback;
		mProcessProgressEvents = inSendProgressEvents;
		mTimeSent = Time.realtimeSinceStartup;
		
		mWWW = new WWW(inURL);
		
		mTryCount++;
	}
	
	public void PostForm( string inURL, WWWForm inForm, UtWWWEventHandler inCallback, bool inSendProgressEvents )
	{
		mWWW = null;
		
		mEventDelegate = inCallback;
		mProcessProgressEvents = inSendProgressEvents;
		mTimeSent = Time.realtimeSinceStartup;
		mForm = inForm;
		mWWW = new WWW( inURL, inForm );		
		
		mTryCount++;
	}
	
    /// <summary>
    /// Polls once per frame; when the request is done it reports ERROR or COMPLETE and then
    /// destroys the GameObject, but if no callback was given the result is dropped and the object
    /// is destroyed without any report.
    /// </summary>
    private void Update() 
	{
		if( mWWW != null )
		{
			if( mWWW.isDone == true )
			{
				if( mEventDelegate != null )
				{
					if( mWWW.error != null )
					{
						Debug.Log ("*****UtWWWAsync try " + mTryCount + " processing error: " + mWWW.error );
						
						if( mTryCount > TRY_LIMIT )
						{	mEventDelegate( UtAsyncEvent.ERROR, this );
						}
						else
						{	
							Debug.Log("*****UtWWWAsync retry: " + mWWW.url );
							
							// The URL is read from the finished request before the resend replaces
							// mWWW.
							String 						url = mWWW.url;
							WWWForm 					form =  mForm;
							UtWWWEventHandler			callback = mEventDelegate;
							bool						progress = mProcessProgressEvents;
							
							if( mForm != null )
								PostForm( url, form, callback, progress );
							else
								Download( url, callback, progress );
							
							// Returning here skips Destroy so the same object keeps polling the
							// new request.
							return;
						}
					}
					else
					{				
						Debug.Log ("*****UtWWWAsync processing done. Total time for " + mWWW.url + " = " + (Time.realtimeSinceStartup - mTimeSent) );
						mEventDelegate( UtAsyncEvent.COMPLETE, this );
					}
				}
				
				// Destroy comes after the callback, so callers must read pData, pBytes or the
				// other results inside the callback.
				Destroy(gameObject);
			}
			else if( mProcessProgressEvents == true )
			{
				// Only the log is throttled: from 0.0, progress 0.3 logs 30 and stores 0.3, and
				// the next log needs more than 0.55.
				if( mWWW.progress > mLastProgress + 0.25f )
				{
					mLastProgress = mWWW.progress;
					Debug.Log ("*****UtWWWAsync progress update: " + Mathf.Round(mLastProgress * 100.0f) );
				}
				
				// PROGRESS is sent every frame while the request is not done, whatever the 0.25
				// throttle above decided.
				if( mEventDelegate != null )
					mEventDelegate( UtAsyncEvent.PROGRESS, this );
			}
		}
	}
}
