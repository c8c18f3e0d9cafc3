/*
 * Caches loaded resources by URL in one static dictionary, and each entry shows the load state: an
 * RsResource while a load is pending, a WiiResource once it has loaded, and null when it failed.
 * Load picks a resource type from the URL extension and then either answers from the cache or
 * stores a new RsResource. That RsResource queues its handler with RsWiiLoader, and on a later
 * frame the handler loads from Resources or from a bundle file, stores the result and invokes the
 * collected callbacks. LoadAssetFromBundle reads single assets out of a cached bundle, or queues
 * them on a bundle that is still pending. LoadLevel and LoadLevelCallback either clear the cache
 * and change level, or save the target level in PlayerPrefs and restart the application, and
 * ProcessReset reads that saved level back after the restart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

public class RsResourceManager
{
	/// <summary>
	/// LoadLevelCallback forces a reset when the largest free block in memory pool 1 is below this
	/// size: 2 * 1024 * 1024 = 2097152 bytes.
	/// </summary>
	private const uint MEM1_RESET_LIMIT = (2 * 1024 * 1024);
	/// <summary>
	/// The same threshold for memory pool 2: 4 * 1024 * 1024 = 4194304 bytes.
	/// </summary>
	private const uint MEM2_RESET_LIMIT = (4 * 1024 * 1024);
	
	/// <summary>
	/// Holds one loaded object together with the type chosen by Load. GetValue converts the object
	/// into what callers receive, and the two release methods differ in whether a non-bundle object
	/// is unloaded.
	/// </summary>
	public class WiiResource
	{
		// allows for individual destruction control
		private object         mObject	    		= null;
		private RsResourceType mType				= RsResourceType.NONE;
		/// <summary>
		/// While this is true, LoadLevelCallback leaves the entry in the cache across level
		/// changes; both release paths for non-bundle objects set it back to false.
		/// </summary>
		private bool 		   mDontDestroy         = false;
		
		public WiiResource(object inObject, RsResourceType inType)
		{
			mObject	= inObject;
			mType	= inType;
		}
		
		public bool pDontDestroy
		{
			get { return mDontDestroy; }
			set
			{
				mDontDestroy = value;
			}
		}
		
		/// <summary>
		/// Called by Unload. A bundle goes through RsBundle.Unload and keeps its reference; any
		/// other object is cast to UnityEngine.Object and passed to Resources.UnloadAsset before
		/// the reference is dropped.
		/// </summary>
		public void ReleaseImmediate()
		{
			RsBundle bundle = mObject as RsBundle;
			if (bundle != null)
			{            
				bundle.Unload();
			}
			else
			{
				Debug.Log("!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^! WiiResource released immediate: " + ((mObject == null)?"NULL":((Object)mObject).name));
				Resources.UnloadAsset((Object)mObject);
				mObject			= null;
				mDontDestroy	= false;
			}

	        
			
		}
		
		/// <summary>
		/// Called by LoadLevelCallback. For a non-bundle object this only drops the reference and
		/// the flag, and nothing is unloaded here.
		/// </summary>
		public void Release()
		{
			RsBundle bundle = mObject as RsBundle;
			if (bundle != null)
			{            
				bundle.Unload();
			}
			else
			{
				Debug.Log("!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^!^! WiiResource released non-immediate (clear reference): " + ((mObject == null)?"NULL":((Object)mObject).name));
				mObject			= null;
				mDontDestroy	= false;
			}

		}
		
		/// <summary>
		/// XML gives the TextAsset's raw bytes, TEXT_ASSET gives its string, IMAGE gives the
		/// Texture and ASSET_BUNDLE gives the RsBundle. AUDIO, NONSTREAMING_AUDIO and MOVIE give
		/// null even when an object is held. Other types give bytes for a TextAsset and the object
		/// itself otherwise, and a null object yields null.
		/// </summary>
		public object GetValue()
		{
			object val = null;
			
			if (mObject != null)
			{
				switch (mType)
				{
					case RsResourceType.ASSET_BUNDLE:	val = (RsBundle)mObject;
														break;
						
					case RsResourceType.XML:			val = ((TextAsset)mObject).bytes;           
														break;
						
					case RsResourceType.IMAGE:			val = (Texture)mObject;      
														break;
					
					case RsResourceType.TEXT_ASSET:		val = ((TextAsset)mObject).text; 
														break;
					
					case RsResourceType.AUDIO:  
					case RsResourceType.NONSTREAMING_AUDIO:  
					case RsResourceType.MOVIE:			break;
					
					default:							
						// if this is a text asset, it is already in memory, so it does not need to be streamed
						if (mObject.GetType().Equals(typeof(TextAsset)))
						{
							val = ((TextAsset)mObject).bytes;
						}
						else
						{
							val = mObject;
						}
						break;
				}
			}
			
			return val;
		}
	}
    
	/// <summary>
	/// Loaded on first use by pBundleData.
	/// </summary>
	private static WiiBundleData mBundleData = null;
	/// <summary>
	/// Keyed by the URL exactly as passed to Load, so the same file under a differently spelled URL
	/// is loaded again. Values are RsResource while pending, WiiResource once loaded, or null after
	/// a failure.
	/// </summary>
	private static Dictionary<string, object> mLoadedResources = new Dictionary<string, object>();
	/// <summary>
	/// Takes the scene loaded when the class is first used; ProcessReset and LoadLevelCallback
	/// change it afterwards.
	/// </summary>
	private static string mCurrentLevel = Application.loadedLevelName;
	private static PersistString mLastLevel = new PersistString("Rs_mLastLevel", "");
	/// <summary>
	/// Not empty while a LoadLevel transition is under way, and LoadLevel refuses new requests
	/// until it is cleared. It is cleared only at the end of the non-reset path in
	/// LoadLevelCallback.
	/// </summary>
	private static string mLevelToLoad = "";
	private static WiiLoadingScreen mLevelProgress = null;
	/// <summary>
	/// Counts level loads whose target is pForceResetLevel; LoadLevelCallback compares it with
	/// pForceResetLimit.
	/// </summary>
	private static int mForceResetCount = 0;
	/// <summary>
	/// Counts transitions that ended without a reset; once it exceeds 3, the outdoor-level rule in
	/// LoadLevelCallback can apply.
	/// </summary>
	private static int mNonResetTransitionCount = 0;
	private static PersistInt mForceResetLimit = new PersistInt("Rs_mForceResetLimit", 0);
	private static PersistString mForceResetLevel = new PersistString("Rs_mForceResetLevel", "");
	/// <summary>
	/// LoadLevel stores the refused level here while a loading screen is active; within this class
	/// it is only stored and read back.
	/// </summary>
	private static string mDelayedLevelToLoad = "";

	public static string pForceResetLevel
	{
		get { return (string)mForceResetLevel; }
		set { mForceResetLevel.pValue = value; }
	}

	public static int pForceResetLimit
	{
		get { return (int)mForceResetLimit; }
		set { mForceResetLimit.pValue = value; }
	}

	public static string pCurrentLevel
	{
		get { return mCurrentLevel; }
	}

	public static string pLastLevel
	{
		get { return (string)mLastLevel; }
	}

	public static string pDelayedLevelToLoad
	{
		get { return mDelayedLevelToLoad; }
		set { mDelayedLevelToLoad = value; }
	}

    /// <summary>
    /// Loads the "BundleData" TextAsset from Resources, parses its bytes with WiiBundleData.Load
    /// and then destroys the TextAsset. If the load fails it logs and returns null, and because
    /// mBundleData stays null, the next access tries again.
    /// </summary>
    public static WiiBundleData pBundleData
    {
        get
        {
            if (mBundleData == null)
            {
                Object data = Resources.Load("BundleData");

                if (data != null)
                {
                    mBundleData = WiiBundleData.Load(((TextAsset)data).bytes);
                    Object.Destroy(data);
                }
                else
                {
                    Debug.LogError("ERROR: FAILED TO LOAD WII BUNDLE DATA!!");
                }
            }

            return mBundleData;
        }
    }     
	
	// util class for dealing with bundle assets
	private class AssetList
	{
		/// <summary>
		/// Holds one asset requested from a bundle that is still loading: the asset name, an
		/// optional type filter and the callback to notify.
		/// </summary>
		private class Asset
		{
			public string 					mName   = "";
			public Type						mType	= null;
			public RsResourceEventHandler 	mEventDelegate = null;
			
			public Asset(string inName, RsResourceEventHandler inCallback, Type inType)
			{
				mName       	= inName;
				mType         	= inType;
				mEventDelegate 	= inCallback;
			}
			
			/// <summary>
			/// Reports to the callback under the path "bundleURL/name". For COMPLETE it loads the
			/// named asset from the bundle, using the type filter when one is set. If the object is
			/// not exactly an RsBundle, or no asset with that name is found, the callback receives
			/// ERROR with progress 0 instead.
			/// </summary>
			public void Process(string inBundleURL, RsResourceLoadEvent inEvent, float inProgress, object inBundle)
			{
				if (mEventDelegate != null)
				{
					string path = inBundleURL + "/" + mName;
					
					switch (inEvent)
					{
						case RsResourceLoadEvent.PROGRESS: 
							mEventDelegate.DynamicInvoke(path, RsResourceLoadEvent.PROGRESS, inProgress, null);
							break;
						
						case RsResourceLoadEvent.COMPLETE: 
							if (!inBundle.GetType().Equals(typeof(RsBundle)))
							{
								Debug.LogError("ERROR: Object not an RsBundle: " + inBundleURL);
								mEventDelegate.DynamicInvoke(path, RsResourceLoadEvent.ERROR, 0.0f, null);
							}
							else
							{
								object asset = null;
				
								if(mType != null)
								{  
									asset = ((RsBundle)inBundle).Load(mName, mType);
								}
								else
								{
									asset = ((RsBundle)inBundle).Load(mName);
								}
								
								if (asset != null)
								{
									mEventDelegate.DynamicInvoke(path, RsResourceLoadEvent.COMPLETE, inProgress, asset);
								}
								else
								{
									Debug.LogError("ERROR: Asset not found: " + mName + ", AssetBundle: " + inBundleURL);
									mEventDelegate.DynamicInvoke(path, RsResourceLoadEvent.ERROR, 0.0f, null);
								}
							}
							break;
						
						case RsResourceLoadEvent.ERROR: 
							mEventDelegate.DynamicInvoke(path, RsResourceLoadEvent.ERROR, 0.0f, null);
							break;
						
						default: break;
					}
				}
			}
		}
		
		private List<Asset> mList = new List<Asset>();
		
		public AssetList() {}
		
		public void AddAsset(string inName, RsResourceEventHandler inCallback, Type inType)
		{
			mList.Add(new Asset(inName, inCallback, inType));
		}
	
		/// <summary>
		/// Notifies the assets in the order they were added.
		/// </summary>
		public void Process(string inBundleURL, RsResourceLoadEvent inEvent, float inProgress, object inBundle)
		{
			foreach (Asset a in mList)
			{
				a.Process(inBundleURL, inEvent, inProgress, inBundle);
			}
		}
	};

	/// <summary>
	/// Stands in the cache for a load that has not finished. The constructor only queues
	/// EventHandler with RsWiiLoader, so the actual load runs during a later Update; this lets the
	/// caller store the object in the cache before its handler runs.
	/// </summary>
	private class RsResource
    {
		private string 					  mURL 			   = "";
		private RsResourceEventHandler    mEventDelegate = null;	
		private RsResourceType 			  mType			 = RsResourceType.NONE;
		private AssetList				  mAssets 		 = null;
		
		public RsResource(string inURL, RsResourceEventHandler inCallback, RsResourceType inType)
		{
			Debug.Log("================================= NEW RESOURCE EVENT DELEGATE: " + inURL);
			
			// add the callback
			mEventDelegate  = RsResourceEventHandler.CombineInstances(mEventDelegate, inCallback);
			
			// The first callback was merged in above; AddDelegate merges any later ones, and all
			// of them are invoked once when the load ends.
			mURL  			= inURL;
			mType			= inType;
			
			// load the resource
			RsWiiLoader.Load(EventHandler);
		}
		
		/// <summary>
		/// A null or empty name is ignored, so its callback is never called.
		/// </summary>
		public void AddAsset(string inAsset, RsResourceEventHandler inCallback, Type inAssetType)
		{
			if (inAsset != null && inAsset != "")
			{
				Debug.Log("================================= ADDING ASSET: " + inAsset + " TO RESOURCE: " + mURL);
				
				if (mAssets == null)
				{
					mAssets = new AssetList();
				}
				
				mAssets.AddAsset(inAsset, inCallback, inAssetType);
			}
		}
		
		public void AddDelegate(RsResourceEventHandler inCallback)
		{
			Debug.Log("================================= ADDING EVENT DELEGATE TO RESOURCE: " + mURL);
			
			// add the callback
			mEventDelegate = RsResourceEventHandler.CombineInstances(mEventDelegate, inCallback);
		}
		
		/// <summary>
		/// Ignores inEvent and loads synchronously through GetObject. It then replaces the pending
		/// entry in the cache with the WiiResource or with null, and notifies whole-resource
		/// delegates and per-asset callbacks in that order.
		/// </summary>
		public void EventHandler(RsResourceLoadEvent inEvent)
		{
			// retrieve the loaded asset
			object asset = GetObject();
			
			// make sure the asset was loaded properly
			if (asset != null)
			{
				// The cache is written before any callback runs, so a callback that calls Load or
				// LoadAssetFromBundle for this URL finds the finished entry.
				RsResourceManager.mLoadedResources[mURL] = asset;
				
				// GetObject returns only a WiiResource or null, so every non-null result is
				// unwrapped here. Delegates receive the converted value, which for audio or movie
				// types is null even though the event is COMPLETE.
				if (asset.GetType().Equals(typeof(WiiResource)))
				{
					asset = ((WiiResource)asset).GetValue();
				}
				
				// call status updates
				if (mEventDelegate != null)
				{
					mEventDelegate.DynamicInvoke(mURL, RsResourceLoadEvent.COMPLETE, 1.0f, asset);
				}
				
				// process asset event handlers
				if (mAssets != null)
				{
					mAssets.Process(mURL, RsResourceLoadEvent.COMPLETE, 1.0f, asset);
				}
			}
			else
			{
				// drop the reference to the pending resource
				RsResourceManager.mLoadedResources[mURL] = asset;
				
				// call status updates
				if (mEventDelegate != null)
				{
					// A failed load is reported with progress 1.0 and a null value.
					mEventDelegate.DynamicInvoke(mURL, RsResourceLoadEvent.ERROR, 1.0f, null);
				}
				
				// process asset event handlers
				if (mAssets != null)
				{
					mAssets.Process(mURL, RsResourceLoadEvent.ERROR, 1.0f, asset);
				}
			}
		}
		
		/// <summary>
		/// Splits the URL on '.' and accepts at most two parts, then uses the part before the dot.
		/// For example, "RS_DATA/Town.unity3d" gives "RS_DATA/Town", while "a.b.c" fails and is
		/// logged as an error.
		/// </summary>
		public object GetObject()
		{
			object  resource    = null;
		
			string[] assetPath = mURL.Split('.');
			if (assetPath != null && assetPath.Length > 0 && assetPath.Length <= 2)
			{
				// A bundle is looked up by its extensionless path in pBundleData and read from
				// "/unity/Data/" plus the entry name, at the entry's index.
				if (mType == RsResourceType.ASSET_BUNDLE)
				{
					// get offset to load from
					WiiBundleEntry bundle = RsResourceManager.pBundleData.FindEntryFromPath(assetPath[0]);
					
					if (bundle != null)
					{
						string path = "/unity/Data/" + bundle.Name;
						
						Debug.Log("<><><><><><><><><><><><><> ASSET BUNDLE PATH TO LOAD: " + path + ", INDEX: " + bundle.Index);
						// Both pools are read before the load, so the two differences logged after
						// it show the memory the bundle load used.
						uint mem1 = WiiPerf.Memory1Allocated();
						uint mem2 = WiiPerf.Memory2Allocated();
						
						resource = new WiiResource(RsBundle.CreateReference(WiiDVDFile.LoadAssetBundle(path, bundle.Index), path, (int)bundle.Index), mType);
						Debug.Log("<><><><><><><><><><><><><> MEM1 USED FOR BUNDLE LOAD: " + (WiiPerf.Memory1Allocated() - mem1));
						Debug.Log("<><><><><><><><><><><><><> MEM2 USED FOR BUNDLE LOAD: " + (WiiPerf.Memory2Allocated() - mem2));
					}
					else
					{
						Debug.LogError("ERROR: ASSET BUNDLE NOT FOUND: " + assetPath[0]);
					}
				}
				else
				{
					// Other types come from Resources, found by the path without its extension; a
					// path Resources doesn't hold is a failed load.
					Object loaded = Resources.Load(assetPath[0]);
					if (loaded != null)
					{
						resource = new WiiResource(loaded, mType);
					}
				}
			}
			
			if (resource != null)
			{
				Debug.Log("RsResourceManager loaded asset at " + mURL);
			}
			else
			{
				Debug.LogError("ERROR: RsResourceManager load failed for asset at " + mURL);
			}
			
			return resource;
		}
	}

    #region METHODS    

	///////////////////////////// QUERY RELEVANT ////////////////////////////////////	

	public static RsResourceLoadEvent GetCurrentLoadEvent(string inURL)
	{
		object resource;		
		// No entry at all, meaning never requested or already unloaded, gives NONE. A WiiResource
		// gives COMPLETE even when its GetValue is null.
		if (mLoadedResources.TryGetValue(inURL, out resource))
		{
			// An RsResource entry means the load has not finished yet; a null entry is a load that
			// failed.
			if (resource == null)
			{
				return RsResourceLoadEvent.ERROR;
			}
			else if (resource.GetType().Equals(typeof(RsResource)))
			{
				return RsResourceLoadEvent.PROGRESS;
			}
			else
			{
				return RsResourceLoadEvent.COMPLETE;
			}
		}
		
		return RsResourceLoadEvent.NONE;
	}
	
    /// <summary>
    /// Without a callback: the value once loaded, null while pending (the load is started once).
    /// </summary>
    public static object Load(string inURL)
    {
		return Load(inURL, (RsResourceEventHandler)null);
    }

    /// <summary>
    /// The extension is the text after the last '.', in lower case. For example, "Data/Map.PNG"
    /// gives "png" and so IMAGE. A URL without a dot gives LastIndexOf -1 + 1 = 0, so the whole URL
    /// becomes the extension and the type stays NONE.
    /// </summary>
    public static object Load(string inURL, RsResourceEventHandler inCallback)
    {        
		// get extension to determine file type
		string url = inURL;
		int start = url.LastIndexOf('.') + 1;
		string ext = url.Substring(start);
		ext = ext.ToLower();
		
		// sort of stupid switch here, but gets the job done
		RsResourceType type = RsResourceType.NONE;
		switch (ext)
		{
			case "unity3d":	type 	= RsResourceType.ASSET_BUNDLE;
							break;
			
			case "xml":		type 	= RsResourceType.XML;
							break;
			
			case "jpg":
			case "png": 	type 	= RsResourceType.IMAGE;
							break;
			
			case "ogg":  	type 	= RsResourceType.AUDIO;
							break;
			
			case "txt":  	type 	= RsResourceType.TEXT_ASSET;
							break;
			
			default: break;
		}
		
		return Load(inURL, inCallback, type);
    }
	
	/// <summary>
	/// A pending entry gets the callback merged in and returns null. A finished entry calls the
	/// callback at once, synchronously, with COMPLETE and progress 1, and also returns the
	/// converted value. A URL not yet in the cache starts a new load.
	/// </summary>
	public static object Load(string inURL, RsResourceEventHandler inCallback, RsResourceType inType)
    {
        object value	= null;
		
		if (mLoadedResources.TryGetValue(inURL, out value))
		{
			if (value != null)
			{
				Type type = value.GetType();
				if (type.Equals(typeof(RsResource)))
				{
					if (inCallback != null)
					{
						RsResource resource = (RsResource)value;
						resource.AddDelegate(inCallback);
					}
					// While a load is pending the result arrives only through callbacks, so a
					// caller without one has to poll Load or GetCurrentLoadEvent.
					return null;
				}
				else if (type.Equals(typeof(WiiResource)))
				{
					value = ((WiiResource)value).GetValue();
				}
			}
			
		    if (inCallback != null)
		    {
		        inCallback.DynamicInvoke(inURL, RsResourceLoadEvent.COMPLETE, 1.0f, value);
		    }
			Debug.Log("RsResourceManager already loaded " + inURL);
		    return value;
		}
		// just make a note that we're waiting on this load
		mLoadedResources[inURL] = new RsResource(inURL, inCallback, inType);
        // The first request for a URL always returns null, even when the load will succeed on a
        // later frame.
        return null;	
	}
	
	/// <summary>
	/// A loaded object is released with ReleaseImmediate and its entry removed. A pending or failed
	/// entry is only removed. The handler queued for a pending load still runs later and writes its
	/// result into the cache again.
	/// </summary>
	public static void Unload(string inURL)
	{
		object obj = null;
		if (mLoadedResources.TryGetValue(inURL, out obj))
		{
			if (obj != null)
			{
				WiiResource resource = obj as WiiResource;
				if (resource != null)
				{
		        	resource.ReleaseImmediate();
				}
			}
			
			mLoadedResources.Remove(inURL);
		}
	}
	
	/// <summary>
	/// Returns true only when a finished WiiResource is cached. For a pending, failed or missing
	/// entry nothing is set, so call this after the load has completed.
	/// </summary>
	public static bool SetDontDestroy(string inURL, bool inDontDestroy)
	{
		object obj = null;
		if (mLoadedResources.TryGetValue(inURL, out obj) && (obj != null))
		{
			WiiResource resource = obj as WiiResource;
			if (resource != null)
			{
	        	resource.pDontDestroy = inDontDestroy;
				return true;
			}
		}
		
		return false;
	}
	
	public static object LoadAssetFromBundle(string inAssetPath)
	{
		return LoadAssetFromBundle(inAssetPath, null);
	}
	
    /// <summary>
    /// The path must split on '/' into exactly three parts, and the first two form the bundle key.
    /// For example, "RS_DATA/Town.unity3d/Tree" gives the bundle "RS_DATA/Town.unity3d" and the
    /// asset "Tree". Any other shape asserts and returns null.
    /// </summary>
    public static object LoadAssetFromBundle(string inAssetPath, Type inType)
    {
		string[] 	assetPath 	= inAssetPath.Split('/');
		
		UtDebug.Assert(assetPath.Length == 3, "MALFORMED ASSET PATH: " + inAssetPath);
		
		if (assetPath.Length == 3)
		{
			 return LoadAssetFromBundle(assetPath[0] + "/" + assetPath[1], assetPath[2], inType);
		}
		
		return null;	
    }

	/// <summary>
	/// Synchronous only and never starts a load. It returns null when the bundle is not cached,
	/// still pending, failed or not a bundle, or when the asset is missing.
	/// </summary>
	public static object LoadAssetFromBundle(string inBundlePath, string inAssetName, Type inType)
    {        
		object  obj;
		if (mLoadedResources.TryGetValue(inBundlePath, out obj))
		{
			WiiResource resource = obj as WiiResource;
			if (resource != null)
			{
				object  value  = resource.GetValue();
				RsBundle bundle = value as RsBundle;
				if (bundle != null)
				{
					if (inType != null)
					{
						return bundle.Load(inAssetName, inType);
					}
					else
					{
						return bundle.Load(inAssetName);
					}
				}
				else
				{
					Debug.LogError("ERROR: Object not an RsBundle: " + inBundlePath);
				}
			}
		}
		
		return null;
	}
	
	public static object LoadAssetFromBundle(string inBundleURL, string inAssetName, RsResourceEventHandler inCallback, Type inType)
	{
		object value	= null;
		if (mLoadedResources.TryGetValue(inBundleURL, out value))
		{
			RsBundle bundle = null;
			
			WiiResource resource = value as WiiResource;
			if (resource == null)
			{
				Debug.Log("NOTE: Bundle " + inBundleURL + " is not ready yet, Asset: " + inAssetName);
			}
			else
			{
				bundle = resource.GetValue() as RsBundle;
			}
			// The bundle is ready, so the asset loads now and the callback runs before this method
			// returns.
			if (bundle != null)
			{
				
				// good to go, already loaded
				object asset = null;
				
				if (inType != null)
				{  
					asset = bundle.Load(inAssetName, inType);
				}
				else
				{
					asset = bundle.Load(inAssetName);
				}
				
				if (inCallback != null)
				{
					string fullPath = inBundleURL + "/" + inAssetName;
					
					if (asset != null)
					{
						inCallback.DynamicInvoke(fullPath, RsResourceLoadEvent.COMPLETE, 1.0f, asset);
					}
					else
					{
						Debug.LogError("ERROR: Asset not found: " + inAssetName + ", AssetBundle: " + inBundleURL);
						inCallback.DynamicInvoke(fullPath, RsResourceLoadEvent.ERROR, 0.0f, null);
					}
				}
				
				return asset;
			}
			else
			{
				// A null cache entry is a bundle whose load failed.
				if (value != null && value.GetType().Equals(typeof(RsResource)))
				{
					// The asset is queued on the pending bundle and is reported when the bundle
					// finishes. Without a callback nothing is queued, and the caller only gets
					// null.
					if (inCallback != null)
					{
						RsResource pending = (RsResource)value;
						pending.AddAsset(inAssetName, inCallback, inType);
					}
					return null;
				}
				else
				{
					// Reached for a failed bundle (a null entry) and for a finished entry that
					// does not hold an RsBundle.
					Debug.LogError("ERROR: Object not an AssetBundle: " + inBundleURL);
					if (inCallback != null)
					{
						inCallback.DynamicInvoke(inBundleURL + "/" + inAssetName, RsResourceLoadEvent.ERROR, 0.0f, null);
					}
					return null;
				}
			}
		}
		else
		{
			// this asset hasn't even been intiated to load, so get it going and send it to Load()
			RsResource resource = new RsResource(inBundleURL, null, RsResourceType.ASSET_BUNDLE); 
			resource.AddAsset(inAssetName, inCallback, inType);
			mLoadedResources[inBundleURL] = resource;
		}
		
		return null;
	}
	
	/// This unloads all resources we've loaded
	public static void UnloadBundles()
	{   
		// remove all bundles
        List<string> 	removeList = new List<string>();
		
        // Only cached bundles are unloaded and removed; pending entries, failed entries and
        // non-bundle resources stay in the cache. Keys are collected first and removed in a second
        // loop, because a Dictionary cannot be changed while it is being enumerated.
        foreach (KeyValuePair<string, object> kv in mLoadedResources)
        {
			if (kv.Value != null)
			{
				WiiResource resource    = kv.Value as WiiResource;
            	RsBundle   bundle  		= (resource != null) ? resource.GetValue() as RsBundle : null;
            
                if (bundle != null)
                {
                    Debug.Log("<>*<>*<>*<>*<>*<> Unloading bundle: " + kv.Key);
                    bundle.Unload();
                    removeList.Add(kv.Key);
                }
            }	
        }
		
		foreach (string s in removeList)
		{
			mLoadedResources.Remove(s);
		}
		
	}
	
	public static void ClearResetValues()
	{
		Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* CLEARING RESET VALUES!");
		WiiPersistentTypes.ClearAll();
	}
	
	/// <summary>
	/// Counterpart of AppReset: a non-empty "load_level" key means the app was restarted by
	/// AppReset. The key is emptied first, so the saved level is used only once. A true result
	/// means a loading screen is now taking the player to the saved level, and false means a normal
	/// start.
	/// </summary>
	public static bool ProcessReset()
	{	
		if (PlayerPrefs.HasKey("load_level"))
		{
			string level = PlayerPrefs.GetString("load_level");
			if (level != null && level != "")
			{
				Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET DETECTED, PREVIOUS LEVEL: " + mLastLevel);
				Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET DETECTED, LOADING LEVEL: " + level);
				
				// reset the value so we don't loop-the-loop
				PlayerPrefs.SetString("load_level", "");
				
				// set current level
				mCurrentLevel = level;
				
				// unload everything
				UnloadBundles();
				
				// create loading screen
				mLevelProgress = WiiLoadingScreen.Create(mCurrentLevel, ResetLoadLevelCallback, WiiLoadingScreen.Phase.FADE_IN_TEXTURE, Application.loadedLevelName);

				return true;
			}
		}
		return false;
	}
	
	private static void ResetLoadLevelCallback(string inLevel)
	{
		Application.LoadLevel(inLevel);
	}
	
	/// <summary>
	/// Restarts into the current level.
	/// </summary>
	public static void AppReset(int inFadeTime, Vector2 inTexturePosition, string[] inTextureFileList)
	{
		AppReset(mCurrentLevel, inFadeTime, inTexturePosition, inTextureFileList);
	}
	
	/// <summary>
	/// Records the current level as the last level, then writes the target level, the fade time,
	/// the texture position truncated to whole numbers and the first two texture names to
	/// PlayerPrefs. All of this happens before Application.Execute restarts the application, and
	/// inTextureFileList must hold at least two entries.
	/// </summary>
	public static void AppReset(string inLoadLevel, int inFadeTime, Vector2 inTexturePosition, string[] inTextureFileList)
	{
		//. save current level name
		mLastLevel.pValue = mCurrentLevel;
		
		// make note of this so we can start the level on the other side
		PlayerPrefs.SetString("load_level", 	inLoadLevel);
		
		// save fade time
		PlayerPrefs.SetInt("fade_time", 		inFadeTime);
		
		// save texture position
		PlayerPrefs.SetInt("tex_pos_x", 		(int)inTexturePosition.x);
		PlayerPrefs.SetInt("tex_pos_y", 		(int)inTexturePosition.y);
		
		// save textures for display
		
		PlayerPrefs.SetString("tex_0", 			inTextureFileList[0]);
		PlayerPrefs.SetString("tex_1", 			inTextureFileList[1]);
		
		// do the damn reset!
	    Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* RESET AT LEVEL: " + pCurrentLevel);
	    Debug.Log("*!!*!!*!!*!!*!!*!!*!!*!!* LOAD LEVEL: " + inLoadLevel);

        Application.Execute(WiiAppParams.CheckoutUnitySession(WiiApp.SM_DEVICE_APPS_CHANNEL_WII, "/wii/apps/Sneedom", null, null));
	}
	
    /// <summary>
    /// Only one transition runs at a time. A request made while a loading screen is active is kept
    /// in pDelayedLevelToLoad, while one made during another transition is dropped. The loading
    /// screen calls LoadLevelCallback when it is done.
    /// </summary>
    public static void LoadLevel(string inLevel)
    {
		if (mLevelToLoad != "")
		{
			Debug.LogError("ERROR: LEVEL " + mLevelToLoad + " IS CURRENTLY LOADING, IGNORING LOAD LEVEL CALL FOR " + inLevel);
			return;
		}
		
		if (WiiLoadingScreen.pActive)
		{
			Debug.LogError("ERROR: LOADING SCREEN IS CURRENTLY ACTIVE, IGNORING LOAD LEVEL CALL FOR " + inLevel);
			pDelayedLevelToLoad = inLevel;
			return;
		}
		
		// similar to the wii action code, we original pause avatar on the wii so they can't move any more
		// could be done in other places, had to end up doing it here since SetActiveRecursively(false) won't let
		// the state change to paused.
		if (AvAvatar.pObject)
		{
			AvAvatar.pState 	= AvAvatarState.PAUSED;
			AvAvatar.pSubState 	= AvAvatarSubState.NORMAL;
		}
		
		mLevelToLoad 	= inLevel;
		mLevelProgress 	= WiiLoadingScreen.Create(inLevel, LoadLevelCallback, WiiLoadingScreen.Phase.FADE_OUT);
        
		// in case the loading screen failed to load (shouldn't happen)
		if (mLevelProgress == null)
		{
			LoadLevelCallback(inLevel);
		}
	}
	
	/// <summary>
	/// Only on the web players does this start loading "RS_DATA/&lt;level&gt;.unity3d" through
	/// Load. On other platforms it returns null and never calls inCallback.
	/// </summary>
	public static object PreloadLevel(string inLevel, RsResourceEventHandler inCallback)
	{
		// on the web player, we will always load level content assets individually
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
	        string assetBundleURL = "RS_DATA/" + inLevel + ".unity3d";
			return RsResourceManager.Load(assetBundleURL, inCallback);
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing when no loading screen exists; otherwise it hides the avatar before the screen
	/// fades out.
	/// </summary>
	public static void DestroyLoadScreen()
	{
		if (mLevelProgress != null)
		{		
			if (AvAvatar.pObject != null)
			{
				AvAvatar.pObject.SetActiveRecursively(false);
			}
			
			mLevelProgress.FadeOutAndDestroy();
			mLevelProgress = null;
		}
	}
		
	/// <summary>
	/// Decides between a full application reset and a plain scene change; in the editor no rule
	/// applies and it never resets. For example, with mNonResetTransitionCount at 4, going from
	/// "Beach" to a level outside the five outdoor names forces a reset.
	/// </summary>
	private static void LoadLevelCallback(string inLevel)
	{
		UtDebug.Assert(inLevel == mLevelToLoad);
		
		bool forceReset = false;
		
		if (!Application.isEditor)
		{
			
			// reset if the memory is too fragmented for a bundle load
			uint found = WiiPerf.GetLargestFreeBlock(1);
			Debug.Log("MEM1 LARGEST BLOCK AVAILABLE ON LEVEL LOAD: " + found);
			// For example, a largest free block of 1.5 MiB (1572864 bytes) is below 2097152, so
			// pool 2 is not checked at all.
			if (found < MEM1_RESET_LIMIT) 
			{
				forceReset = true;
			}
			else
			{
				found = WiiPerf.GetLargestFreeBlock(2);
				Debug.Log("MEM2 LARGEST BLOCK AVAILABLE ON LEVEL LOAD: " + found);
				if (found < MEM2_RESET_LIMIT)
				{
					forceReset = true;
				}
			}

			// Outside the editor these four levels are always entered through a reset.
			if (inLevel == "AvatarCreator" || inLevel == "LearningHouse" || inLevel == "Library" || inLevel == "PetHouse")
			{
				forceReset = true;
			}
			
			// optional check for reset after a certain number of non-forced resets
			if (!forceReset && mNonResetTransitionCount > 3 && inLevel != "Neighborhood" && inLevel != "Town" && inLevel != "Beach" && inLevel != "Petland" && inLevel != "Jungle")
			{
				// The outdoor-level rule applies only when leaving one of the five outdoor levels
				// for a level that is not among them.
				if (mCurrentLevel == "Neighborhood" || mCurrentLevel == "Town" || mCurrentLevel == "Beach" || mCurrentLevel == "Petland" || mCurrentLevel == "Jungle")
				{
					forceReset = true;
				}
			}
			
			// mForceResetCount rises on every arrival at pForceResetLevel. With a limit of 3, the
			// third arrival forces a reset; with a limit of 0, the first arrival does, because the
			// count is already 1.
			if (!forceReset && pForceResetLevel != "" && pForceResetLevel != null && inLevel == pForceResetLevel)
			{
				++mForceResetCount;
				if (mForceResetCount >= pForceResetLimit)
				{
					forceReset = true;
				}
			}
		}
		
		if (forceReset)
		{
			// AppReset restarts the application, so the cache cleanup and the scene change below
			// are skipped.
			AppReset(inLevel, ProductConfig.pResetFadeTime, ProductConfig.pResetTexturePosition, ProductConfig.pResetTextureNames);
		}
		else
		{
			// The plain path: pause and detach the avatar, record the levels, empty the cache,
			// then change scene.
			++mNonResetTransitionCount;
			
			// deactive the avatar, we will reload it in the new level
			if (AvAvatar.pObject != null)
			{
				AvAvatar.pObject.SetActiveRecursively(false);
				AvAvatar.pObject.transform.parent = null;
				
				// it would be easier to just have this inactive, but it's so that the actor buttons are in sync with the avatar
				AvAvatar.pState 	= AvAvatarState.PAUSED;
				AvAvatar.pSubState 	= AvAvatarSubState.NORMAL;
			}
			
			// save current level name
			mLastLevel.pValue = mCurrentLevel;
			
			// current level becomes the new level
			mCurrentLevel = mLevelToLoad;
			
			// make sure we reset the paths used by RsPath
			RsPath.Uninitialize();
			
			Debug.Log("ATTENTION >>>>>>>>>>>>>>>>>>> Cleaning up level: " + mLastLevel);
		        List<string> removeList = new List<string>();
		
		        // Every entry is removed except WiiResources with pDontDestroy set, and that
		        // includes pending and failed entries. Released objects lose only their reference,
		        // through Release.
		        foreach (KeyValuePair<string, object> kv in mLoadedResources)
		        {
				if (kv.Value != null)
				{
					// some bundles we want to keep, like the tutorial
					
					WiiResource resource = kv.Value as WiiResource;
				
					if (resource != null)
					{
						if (resource.pDontDestroy)
						{
							// Entries kept here stay cached into the next level with their flag
							// still set.
							continue;
						}
				
						resource.Release();
					}
				}
			
				removeList.Add(kv.Key);
		        }
		        
		        foreach (string s in removeList)
		        {
		            Debug.Log("[-][-][-][-][-][-][-] Removing reference to asset: " + s);
		            mLoadedResources.Remove(s);
		        }
			
			// The scene change goes through the "LoadTransition" scene, which gets its target from
			// WiiLoadTransition.mNextLevel. mLevelToLoad is cleared after that, so LoadLevel
			// accepts requests again.
			WiiLoadTransition.mNextLevel = mCurrentLevel;
			Application.LoadLevel("LoadTransition");
			mLevelToLoad = "";
		}
	}


	// this obviously won't do anything!
	public static void LoadApp(string inApp)
	{
		// right now, the load level will take care of everything here
		Debug.LogError("ERROR: LoadApp NOT IMPLEMENTED!: " + inApp);
		return;
	}
	
	private static void LoadAppCallback(UtAsyncEvent inEvent, UtIWWWAsync inFileReader)
	{
	}
    
	
	private static string ResolveURL(string inURL)
    {
        if (inURL.IndexOf("file://") == 0 || inURL.IndexOf("http://") == 0)
        {
            return inURL;
        }
        else
        {
            return ParseURL(inURL);
        }                    
    }
    
    private static string ParseURL(string inURL)
    {        
		return inURL;
    }  
    
    
#endregion

}
