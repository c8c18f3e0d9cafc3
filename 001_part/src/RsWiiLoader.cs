/*
 * Runs resource-load handlers one per frame. Load adds a handler to the queue of a single
 * "WiiLoader" object, which is created on first use and kept across scene loads. Update then
 * removes the oldest handler and calls it with COMPLETE, and LoadPending reports whether any
 * handlers are still queued. In the editor, quitting unloads the cached bundles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RsWiiLoader : MonoBehaviour
{
	public delegate void EventHandler(RsResourceLoadEvent inEvent);
	
	private static RsWiiLoader mInstance;
	
    internal List<RsWiiLoader.EventHandler> 	mCallbacks 		= new List<RsWiiLoader.EventHandler>();

	internal static RsWiiLoader GetInstance()
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("WiiLoader");
			if (go != null)
			{
				DontDestroyOnLoad(go);
				mInstance = (RsWiiLoader)go.AddComponent(typeof(RsWiiLoader));
			}
		}
		
		return mInstance;
	}
	
	public static void Load(RsWiiLoader.EventHandler inCallback)
	{
		RsWiiLoader loader = GetInstance();
		if (loader != null)
		{
			loader.mCallbacks.Add(inCallback);
		}
		else
		{
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");
		}
	}
	
	
	/// <summary>
	/// A query function which tells us if we are currently loading a resource.
	/// </summary>
	public static bool LoadPending()
	{
		RsWiiLoader loader = GetInstance();
		if (loader != null)
		{
			return (loader.mCallbacks.Count > 0);
		}
		else
		{
			Debug.LogError("ERROR: FAILED TO GET LOADER INSTANCE!!");
			return false;
		}
	}
	
	void OnApplicationQuit()
    {
		if (Application.isEditor)
		{
			RsResourceManager.UnloadBundles();
		}
    }

	void Update()
	{
		// The handler is removed before it is called, so a handler that queues a new load puts it
		// at the back of the queue.
		if (mCallbacks.Count > 0)
		{
			RsWiiLoader.EventHandler f = mCallbacks[0];
			mCallbacks.RemoveAt(0);
			if (f != null) f(RsResourceLoadEvent.COMPLETE);
		}
	}
}
