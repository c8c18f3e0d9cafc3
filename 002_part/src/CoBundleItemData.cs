using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data of one bundle-backed menu item: its icon and its tooltip sound, each named as
/// "bundle/resource" with the bundle under RS_DATA/. The loader hangs it on a loading item
/// (GetLoadingItem); LoadResource downloads its bundles, OnBundleReady takes the resources out of
/// each, and once every bundle has answered OnAllDownloaded puts the icon on the item. Subclasses
/// add their own bundles in LoadResource and their own resources in OnBundleReady.
/// </summary>
public class CoBundleItemData : UiItemUserData
{
	/// <summary>
	/// Called once the item's resources are all downloaded; the loader uses it to know when a
	/// visible range has finished loading.
	/// </summary>
	public delegate void ItemReadyDelegate(CoBundleItemData inItem);

	private enum LoadState
	{
		NOT_LOADED,
		LOADING,
		LOADED
	}

	public string _IconResName = "";
	public string _IconResBundleName = "";
	public Texture _IconTexture = null;

	public string _SoundResName = "";
	public string _SoundResBundleName = "";
	public AudioClip _SoundClip = null;

	/// <summary>
	/// Free for the loader that made the item, e.g. which of its tables the row came from.
	/// </summary>
	public int _Index = 0;

	public ItemReadyDelegate _Dlg = null;

	private LoadState mState = LoadState.NOT_LOADED;
	private int mPendingBundles = 0;
	private List<string> mRequested = new List<string>();

	/// <summary>
	/// tn names the icon texture and sn the tooltip sound, each as "bundle/resource"; either may
	/// be null or empty for an item without one.
	/// </summary>
	public CoBundleItemData(string tn, string sn)
	{
		SplitResName(tn, out _IconResBundleName, out _IconResName);
		SplitResName(sn, out _SoundResBundleName, out _SoundResName);
	}

	private static void SplitResName(string inFullName, out string outBundle, out string outRes)
	{
		outBundle = "";
		outRes = "";
		if (inFullName == null || inFullName.Length == 0)
		{
			return;
		}

		int slash = inFullName.LastIndexOf('/');
		if (slash <= 0)
		{
			Debug.LogError("ERROR: Bundle resource name [" + inFullName + "] has no bundle part.");
			return;
		}
		outBundle = "RS_DATA/" + inFullName.Substring(0, slash);
		outRes = inFullName.Substring(slash + 1);
	}

	public bool IsNotLoaded()
	{
		return mState == LoadState.NOT_LOADED;
	}

	public bool IsLoaded()
	{
		return mState == LoadState.LOADED;
	}

	/// <summary>
	/// Starts the downloads of the icon and sound bundles. Overrides add their bundles with
	/// LoadBundle after calling this. A bundle loaded already answers at once, so the item is
	/// done only on a later frame, once every bundle asked for has answered.
	/// </summary>
	public virtual void LoadResource()
	{
		mState = LoadState.LOADING;
		mPendingBundles = 0;
		mRequested.Clear();
		if (_IconResBundleName.Length > 0)
		{
			LoadBundle(_IconResBundleName);
		}
		if (_SoundResBundleName.Length > 0)
		{
			LoadBundle(_SoundResBundleName);
		}
		// An item without any bundle has nothing to wait for.
		if (mPendingBundles == 0)
		{
			RsWiiLoader.Load(OnBundlesAnswered);
		}
	}

	private void OnBundlesAnswered(RsResourceLoadEvent inEvent)
	{
		if (mPendingBundles == 0 && mState == LoadState.LOADING)
		{
			OnAllDownloaded();
		}
	}

	/// <summary>
	/// Asks for one bundle; a bundle asked for twice by the same item answers once.
	/// </summary>
	public void LoadBundle(string inBundleName)
	{
		if (mRequested.Contains(inBundleName))
		{
			return;
		}
		mRequested.Add(inBundleName);
		mPendingBundles++;
		RsResourceManager.Load(inBundleName, new RsResourceEventHandler(this, "OnBundleLoadingEvent"));
	}

	public void OnBundleLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		RsBundle bundle = inObject as RsBundle;
		if (inEvent == RsResourceLoadEvent.COMPLETE && bundle != null)
		{
			CoBundleLoader.AddBundle(inURL, bundle);
			OnBundleReady(inURL, bundle);
		}
		else if (inEvent == RsResourceLoadEvent.COMPLETE || inEvent == RsResourceLoadEvent.ERROR)
		{
			Debug.LogError("ERROR: Bundle " + inURL + " of menu item " + _IconResName + " failed to load.");
		}
		else
		{
			return;
		}

		mPendingBundles--;
		if (mPendingBundles == 0)
		{
			RsWiiLoader.Load(OnBundlesAnswered);
		}
	}

	/// <summary>
	/// Takes the icon and the sound out of the bundle that holds them.
	/// </summary>
	public virtual void OnBundleReady(string inURL, RsBundle bd)
	{
		if (inURL == _IconResBundleName && _IconTexture == null)
		{
			_IconTexture = CoBundleLoader.LoadTexture(bd, _IconResName);
		}
		if (inURL == _SoundResBundleName && _SoundClip == null)
		{
			_SoundClip = CoBundleLoader.LoadAudioClip(bd, _SoundResName);
		}
	}

	/// <summary>
	/// Makes the item's data from its downloaded resources, puts the icon and the sound on the
	/// menu item and tells the loader.
	/// </summary>
	public void OnAllDownloaded()
	{
		mState = LoadState.LOADED;
		InstanceData();

		UiItem item = GetItem();
		if (item != null)
		{
			if (_IconTexture != null)
			{
				item.SetTexture(_IconTexture);
			}
			if (_SoundClip != null)
			{
				item.SetToolTipSound(_SoundClip);
			}
		}

		if (_Dlg != null)
		{
			ItemReadyDelegate dlg = _Dlg;
			_Dlg = null;
			dlg(this);
		}
	}

	/// <summary>
	/// Called when all bundles are in, and again each time the loaded item comes back into the
	/// menu's visible range: overrides make their objects out of the bundles here.
	/// </summary>
	public virtual void InstanceData()
	{
	}

	/// <summary>
	/// Called when the loaded item leaves the menu's visible range: overrides let go of what
	/// InstanceData made.
	/// </summary>
	public virtual void ReleaseData()
	{
	}
}
