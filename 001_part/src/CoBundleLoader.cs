using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads a screen's content from a master table and the bundles it names. The order of calls,
/// which subclasses build on:
///   LoadMainTable(xml, table) reads the table file; when it is in, OnMainTableLoadingEvent keeps
///   its tables in _TableParser and the master table in _MasterTbl and calls OnMainTableLoaded.
///   OnMainTableLoaded (overrides pick their level tables into _LevelTables first) calls
///   CreateAndLoadBundleList, which (overrides name their bundles with ProcessBundle first) loads
///   every bundle of _BundleNames into _Bundles, in the same order, and then calls
///   OnAllBundlesLoaded. A bundle that fails is reported and left null in _Bundles.
/// A menu is filled with InitializeMenuItems: one loading item per record of the level tables
/// that IsRecordInMenu keeps, its data made by GetUserData; SetVisibleRange loads the items the
/// menu shows. Rows whose lock value is above LockState.UNLOCKED stay out while locks are in force
/// (SetLocked), unless _ForceUnlockAll is set from the console.
/// </summary>
public class CoBundleLoader
{
	/// <summary>
	/// Set from the debug console: every lock is open.
	/// </summary>
	public static bool _ForceUnlockAll = false;

	/// <summary>
	/// Every bundle loaded through a loader or an item, by its URL, for FindBundle.
	/// </summary>
	private static Dictionary<string, RsBundle> mLoadedBundles = new Dictionary<string, RsBundle>();

	public UtTable _MasterTbl = null;
	public Dictionary<string, UtTable> _TableParser = null;
	public List<UtTable> _LevelTables = new List<UtTable>();
	public List<string> _BundleNames = new List<string>();
	public List<RsBundle> _Bundles = new List<RsBundle>();
	public bool _Locked = false;

	protected string mMasterTblName = "";
	protected int mNumBundles = 0;

	private bool mTableLoading = false;
	private int mBundlesPending = 0;
	private List<CoBundleItemData> mLoadingItems = new List<CoBundleItemData>();

	#region Static helpers

	public static void AddBundle(string inURL, RsBundle inBundle)
	{
		if (inBundle != null)
		{
			mLoadedBundles[inURL] = inBundle;
		}
	}

	/// <summary>
	/// A bundle already loaded by a loader or an item; null, with an error, if none is.
	/// </summary>
	public static RsBundle FindBundle(string inURL)
	{
		RsBundle bundle;
		if (mLoadedBundles.TryGetValue(inURL, out bundle))
		{
			return bundle;
		}
		Debug.LogError("ERROR: Bundle " + inURL + " is not loaded.");
		return null;
	}

	private static Object LoadAsset(RsBundle bd, string inName, System.Type inType)
	{
		if (bd == null)
		{
			Debug.LogError("ERROR: No bundle to load " + inName + " from.");
			return null;
		}
		Object asset = bd.Load(inName, inType);
		if (asset == null)
		{
			Debug.LogError("ERROR: " + inType.Name + " " + inName + " not found in bundle " + bd.name);
		}
		return asset;
	}

	public static AudioClip LoadAudioClip(RsBundle bd, string inName)
	{
		return (AudioClip)LoadAsset(bd, inName, typeof(AudioClip));
	}

	public static Texture LoadTexture(RsBundle bd, string inName)
	{
		return (Texture)LoadAsset(bd, inName, typeof(Texture));
	}

	public static GameObject LoadGameObject(RsBundle bd, string inName)
	{
		return (GameObject)LoadAsset(bd, inName, typeof(GameObject));
	}

	#endregion

	#region Locks

	/// <summary>
	/// true puts the tables' lock values in force; false opens every row.
	/// </summary>
	public void SetLocked(bool inLocked)
	{
		_Locked = inLocked;
	}

	/// <summary>
	/// Whether a row with this lock value is open.
	/// </summary>
	public bool IsNotLocked(int inLockValue)
	{
		if (_ForceUnlockAll || !_Locked)
		{
			return true;
		}
		return inLockValue <= (int)LockState.UNLOCKED;
	}

	#endregion

	#region Master table

	public virtual void LoadMainTable(string xmlName, string tName)
	{
		mMasterTblName = tName;
		mTableLoading = true;
		RsResourceManager.Load(xmlName, new RsResourceEventHandler(this, "OnMainTableLoadingEvent"));
	}

	public virtual void OnMainTableLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		if (inEvent == RsResourceLoadEvent.COMPLETE)
		{
			mTableLoading = false;
			_TableParser = new Dictionary<string, UtTable>();
			byte[] bytes = inObject as byte[];
			if (bytes == null || UtDataIO.TableCollectionResAssign(bytes, _TableParser) != UtStatus.NO_ERROR)
			{
				Debug.LogError("ERROR: Table file " + inURL + " could not be read.");
				return;
			}
			if (!_TableParser.TryGetValue(mMasterTblName, out _MasterTbl))
			{
				Debug.LogError("ERROR: Table file " + inURL + " has no table " + mMasterTblName);
				return;
			}
			OnMainTableLoaded();
		}
		else if (inEvent == RsResourceLoadEvent.ERROR)
		{
			mTableLoading = false;
			Debug.LogError("ERROR: Table file " + inURL + " failed to load.");
		}
	}

	/// <summary>
	/// Overrides pick their level tables out of _TableParser, then call this.
	/// </summary>
	public virtual void OnMainTableLoaded()
	{
		CreateAndLoadBundleList();
	}

	#endregion

	#region Bundles

	/// <summary>
	/// Names a bundle to load; a name given twice is kept once.
	/// </summary>
	public void ProcessBundle(string inBundleName)
	{
		if (!_BundleNames.Contains(inBundleName))
		{
			_BundleNames.Add(inBundleName);
		}
	}

	/// <summary>
	/// Overrides name their bundles with ProcessBundle, then call this to load them all.
	/// </summary>
	public virtual void CreateAndLoadBundleList()
	{
		mNumBundles = _BundleNames.Count;
		_Bundles.Clear();
		for (int i = 0; i < mNumBundles; i++)
		{
			_Bundles.Add(null);
		}

		if (mNumBundles == 0)
		{
			OnAllBundlesLoaded();
			return;
		}

		// Counted before any load starts: a bundle loaded already answers at once.
		mBundlesPending = mNumBundles;
		foreach (string bundleName in _BundleNames.ToArray())
		{
			RsResourceManager.Load(bundleName, new RsResourceEventHandler(this, "OnBundleLoadingEvent"));
		}
	}

	public void OnBundleLoadingEvent(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		RsBundle bundle = inObject as RsBundle;
		if (inEvent == RsResourceLoadEvent.COMPLETE && bundle != null)
		{
			AddBundle(inURL, bundle);
			int idx = _BundleNames.IndexOf(inURL);
			if (idx >= 0 && idx < _Bundles.Count)
			{
				_Bundles[idx] = bundle;
			}
		}
		else if (inEvent == RsResourceLoadEvent.COMPLETE || inEvent == RsResourceLoadEvent.ERROR)
		{
			// A bundle that failed before is answered as complete with nothing.
			Debug.LogError("ERROR: Bundle " + inURL + " failed to load.");
		}
		else
		{
			return;
		}

		if (mBundlesPending > 0)
		{
			mBundlesPending--;
			if (mBundlesPending == 0)
			{
				OnAllBundlesLoaded();
			}
		}
	}

	public virtual void OnAllBundlesLoaded()
	{
		Debug.Log("All " + mNumBundles + " bundles loaded for " + mMasterTblName);
	}

	/// <summary>
	/// The table, a bundle or an item of the visible range is still on its way.
	/// </summary>
	public bool IsLoading()
	{
		return mTableLoading || mBundlesPending > 0 || mLoadingItems.Count > 0;
	}

	#endregion

	#region Menu

	/// <summary>
	/// Whether a record of a level table gets a menu item.
	/// </summary>
	public virtual bool IsRecordInMenu(UtTable table, int recIdx)
	{
		return true;
	}

	/// <summary>
	/// The data of a record's menu item: by default its icon (column 0) and sound (column 1).
	/// </summary>
	public virtual CoBundleItemData GetUserData(UtTable table, int recIdx)
	{
		return new CoBundleItemData(table.GetValue<string>(0, recIdx), table.GetValue<string>(1, recIdx));
	}

	/// <summary>
	/// A menu item showing the blank texture until its data has loaded its icon.
	/// </summary>
	public UiItem GetLoadingItem(CoBundleItemData inData, Texture inBlank)
	{
		UiItem item = new UiItem(inBlank, 0, 0, 0);
		item.SetUserData(inData);
		return item;
	}

	/// <summary>
	/// Adds a loading item for every record of the level tables that IsRecordInMenu keeps.
	/// </summary>
	public virtual void InitializeMenuItems(UiMenu menu, Texture blank)
	{
		foreach (UtTable table in _LevelTables)
		{
			int numRec = table.GetRecordCount();
			for (int i = 0; i < numRec; i++)
			{
				if (!IsRecordInMenu(table, i))
				{
					continue;
				}
				CoBundleItemData data = GetUserData(table, i);
				if (data != null)
				{
					menu.AddItem(GetLoadingItem(data, blank));
				}
			}
		}
		Debug.Log("Menu items initialized with " + menu.GetNumItems() + " entries");
	}

	/// <summary>
	/// Loads the items from sIdx on that the menu shows (numItems of them, clamped to the last
	/// item) and brings back the loaded ones; loaded items outside the range let go of their
	/// data.
	/// </summary>
	public void SetVisibleRange(UiMenu menu, int sIdx, int numItems)
	{
		if (menu == null)
		{
			return;
		}
		int count = menu.GetNumItems();
		int eIdx = sIdx + numItems - 1;
		if (eIdx >= count)
		{
			eIdx = count - 1;
		}

		for (int i = 0; i < count; i++)
		{
			UiItem item = menu.FindItemAt(i);
			CoBundleItemData data = (item != null) ? item.GetUserData() as CoBundleItemData : null;
			if (data == null)
			{
				continue;
			}

			if (i < sIdx || i > eIdx)
			{
				if (data.IsLoaded())
				{
					data.ReleaseData();
				}
			}
			else if (data.IsNotLoaded())
			{
				data._Dlg = OnItemLoaded;
				data.LoadResource();
				if (!data.IsLoaded())
				{
					mLoadingItems.Add(data);
				}
				else
				{
					data._Dlg = null;
				}
			}
			else if (data.IsLoaded())
			{
				data.InstanceData();
			}
		}
	}

	private void OnItemLoaded(CoBundleItemData inItem)
	{
		mLoadingItems.Remove(inItem);
	}

	#endregion
}
