/*
 * Holds the avatar part and shared-style definitions as a single component, looked up through
 * static helpers that all go through GetInstance. Awake fills empty part and style arrays from
 * AvPart's name lists and asks the resource manager for the master table file.
 * MasterTableLoadEventHandler parses that file into named tables and binds rows to parts, their
 * variations and shared styles, then raises a flag. When ForceCompleteInitialization has cleared
 * the shared finished flag, Update sees that flag and starts a coroutine that sets up, and
 * optionally loads, every variation and style. XMLReadComplete reports readiness once that
 * coroutine has finished and the Wii loader has nothing pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvPartAssets : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared by Release; the static helpers reach the component through it.
    /// </summary>
    private static AvPartAssets mInstance = null;
    /// <summary>
    /// Copied from ForceCompleteInitialization; when false the setup coroutines call SetupStyles on
    /// each entry and move on without loading anything.
    /// </summary>
    private static bool mForceLoad = false;
    public AvPart[]			_PartInfo;                  // Editor data.
	public AvPart.SharedStyle[]	_SharedStyles;              // Editor data.
	/// <summary>
	/// Keyed by table name and filled by MasterTableLoadEventHandler; it stays null until the
	/// master table load completes, which GetPartRecord checks before reading.
	/// </summary>
	internal Dictionary<string, UtTable> mMasterTables;

	public bool	_LoadMasterTable = true;
	
    /// <summary>
    /// Raised by the load handler once the tables are bound, and consumed exactly once by Update.
    /// </summary>
    private bool mReadPartTables = false;
    /// <summary>
    /// Static and starting true, so the setup coroutine runs only when ForceCompleteInitialization
    /// has set it false; an instance made through GetInstance alone never runs that setup.
    /// </summary>
    private static bool mXMLReadFinished = true;

    public static bool pExists
    {
        get
        {
            // Matches by object name only, so the "AvatarAssets" object that GetInstance or
            // ForceCompleteInitialization creates does not count here.
            return GameObject.Find("PfPartAssets") != null;
        }
    }

	//////////////////////////////////////////////////////
	///
	public void Awake()
	{
		// Awake runs inside AddComponent, which is how the creating helpers end up with mInstance
		// set.
		mInstance = this;

		// A null array and an empty array are both treated as unset; entries supplied in the
		// editor are kept as they are. With three type names, for example, _PartInfo becomes three
		// AvPart objects that carry only a name.
		bool lExpand = false;
		
		if(_PartInfo == null)
		{
			lExpand = true;
		}
		else if(_PartInfo.Length == 0)
		{
			lExpand = true;
		}
	
		if(lExpand == true)
		{
			if(AvPart.mTypeNames != null)
			{
				_PartInfo = new AvPart[AvPart.mTypeNames.Length];
				
				for(int i=0;i<AvPart.mTypeNames.Length;i++)
				{
					_PartInfo[i] = new AvPart();
					_PartInfo[i]._Name = AvPart.mTypeNames[i];
				}
			}
		}

		lExpand = false;
		
		if(_SharedStyles == null)
		{
			lExpand = true;
		}
		else if(_SharedStyles.Length == 0)
		{
			lExpand = true;
		}
	
		if(lExpand == true)
		{
			if(AvPart.mSharedStyleNames != null)
			{
				_SharedStyles = new AvPart.SharedStyle[AvPart.mSharedStyleNames.Length];
				
				for(int i=0;i<AvPart.mSharedStyleNames.Length;i++)
				{
					_SharedStyles[i] = new AvPart.SharedStyle();
					_SharedStyles[i]._Name = AvPart.mSharedStyleNames[i];
				}
			}
		}

		if(_LoadMasterTable == true)
		{
			// The load is asynchronous; the tables exist only once the named handler receives
			// COMPLETE.
			RsResourceManager.Load("RS_SHARED/TbAvatarParts.xml",
			                       new RsResourceEventHandler(this, "MasterTableLoadEventHandler"),
			                       RsResourceType.NONE);
		}
	}
	
	//////////////////////////////////////////////////////
	///
	public void Update()
	{
		// Update polls every frame, but the two flags together let the setup coroutine start at
		// most once per load.
		if(mXMLReadFinished == false)
		{
			if(mReadPartTables == true)
			{
				Debug.Log("-------------------------------- READING PART TABLES!!");
				// Cleared before the coroutine starts so the next frame does not start a second
				// one.
				mReadPartTables = false;
				StartCoroutine(WiiStartupDoSetup());
			}
		}
	}

	//////////////////////////////////////////////////////
	///
	public IEnumerator WiiStartupDoSetup()
	{
		// Parts are handled before shared styles, and the finished flag is set only after both are
		// done, so XMLReadComplete stays false the whole time.
		yield return StartCoroutine(WiiStartupSetupParts());
		yield return StartCoroutine(WiiStartupSetupSharedStyles());

		mXMLReadFinished = true;
	}

	//////////////////////////////////////////////////////
	///
	public IEnumerator WiiStartupSetupParts()
	{
        Texture lIcon = null;

        				//++++++++++++++++++++++++++++++++++++++++++++++++
		{				// TEMP WORKAROUND: FORCE LOAD OF ALL PARTS INTO MEMORY
			Texture[] lStyleList = null;
			Vector3[] lStyleOffset = null;
			AvPart.Geometry[] lStyleGeom = null;
			
					// Every variation gets SetupStyles whether or not loading is forced; the
					// wait-and-load steps below run only when mForceLoad is true.
					foreach(AvPart lP in _PartInfo)
					{
						foreach(AvPart.Variation lV in lP._Variations)
						{
							lV.SetupStyles();

							if(mForceLoad == true)
							{
								Debug.Log("#*#*#*#*#*#*# LOADING VARIATION: " + lV.pName);
								lV.Load();
							}
							else
							{
								continue;
							}
							
							// Yields one frame at a time until the variation is READY and has no
							// pending styles; there is no limit on how many frames it waits.
							while((lV.pState != AvPart.State.READY) || (lV.pHasPendingStyles == true))
							{
								Debug.Log("!_!_!_!_!_!_! VARIATION LOAD PENDING, STATE: " + lV.pState);
								yield return true;
							}

							lIcon = lV.pIcon;
							lStyleGeom = lV.pGeometry;
							
							if(lV._Styles != null)
							{
								// Styles load one after another, each one waited on before the
								// next is requested.
								foreach(AvPart.Style lF in lV._Styles)
								{
									Debug.Log("#+#+#+#+#+#+# LOADING STYLE: " + lF._Name);
									lF.Load();
									
									while(lF.pState != AvPart.State.READY)
									{
										Debug.Log("!_!_!_!_!_!_! STYLE LOAD PENDING, STATE: " + lF.pState);
										yield return true;
									}
									
									lIcon = lF.pIcon;
									lStyleOffset = lF.pOffsets;
									lStyleList = lF.pTextures;
                                    lStyleList = lF.pPresets;
								}
							}
						}
					}
		}               //++++++++++++++++++++++++++++++++++++++++++++++++
	}

	//////////////////////////////////////////////////////
	///
	public IEnumerator WiiStartupSetupSharedStyles()
	{
        Texture lIcon = null;

        				//++++++++++++++++++++++++++++++++++++++++++++++++
		{				// TEMP WORKAROUND: FORCE LOAD OF ALL PARTS INTO MEMORY
			Texture[] lStyleList = null;
			Vector3[] lStyleOffset = null;
			
					foreach(AvPart.SharedStyle lP in _SharedStyles)
					{
						// Shared styles are not loaded as a whole; the coroutine only waits until
						// none of their styles are pending, then loads each style in turn.
						lP.SetupStyles();
							
							if(mForceLoad == true)
							{
								Debug.Log("#*#*#*#*#*#*# LOADING SHARED STYLE: " + lP.pName);
							}
							else
							{
								continue;
							}
							
							while(lP.pHasPendingStyles == true)
							{
								Debug.Log("!_!_!_!_!_!_! SHARED STYLE LOAD PENDING: " + lP.pName);
								yield return true;
							}

							if(lP._Styles != null)
							{
								foreach(AvPart.Style lF in lP._Styles)
								{
									Debug.Log("#+#+#+#+#+#+# LOADING STYLE: " + lF._Name);
									lF.Load();
									
									while(lF.pState != AvPart.State.READY)
									{
										Debug.Log("!_!_!_!_!_!_! STYLE LOAD PENDING, STATE: " + lF.pState);
										yield return true;
									}
									
									lIcon = lF.pIcon;
									lStyleOffset = lF.pOffsets;
									lStyleList = lF.pTextures;
                                    lStyleList = lF.pPresets;
								}
							}
					}
		}               //++++++++++++++++++++++++++++++++++++++++++++++++
	}

	////////////////////////////////////////////////////////////////////
	//
	public void MasterTableLoadEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		// Events other than COMPLETE and ERROR, such as progress updates, fall through and do
		// nothing.
		if(inEvent == RsResourceLoadEvent.COMPLETE)
		{                                  
			mMasterTables = new Dictionary<string,UtTable>();
			// Turns the raw bytes into tables stored by name in the new dictionary.
			UtDataIO.TableCollectionResAssign((byte[])inObject, mMasterTables);
			
			// Add all part-based tables.
			UtTable lTable = mMasterTables["tnAvatarMaster"];
			if(lTable != null)
			{
				// Each master row names either a part or a shared style; the shared-style lookup
				// happens only when no part has that name.
				foreach(UtTable.Record lRec in lTable)
				{
					string lPartName = (string)lRec["tfPart"];
					AvPart lPF = GetPartData(lPartName);
					if(lPF != null)
					{
						// SET TABLE RECORD TO PART!
						lPF.pPartRecord = lRec;
						
						// Any nonzero tfMeshSwap value turns mesh swapping on, for example 1 gives
						// true and 0 gives false.
						lPF._MashSwapEnabled = (int)lRec["tfMeshSwap"] != 0 ? true : false;
						
						// Add variation style tables.
						string lVarTableName = (string)lRec["tfTable"];
						if(lVarTableName != null)
						{
							// The part's tfTable names its variation table, and each row of that
							// table becomes a variation through AddVariation.
							UtTable lVarTable = mMasterTables[lVarTableName];
							if(lVarTable != null)
							{
								foreach(UtTable.Record lVarTableRec in lVarTable)
								{
									AvPart.Variation lVar = lPF.AddVariation(lVarTableRec);
									if(lVar != null)
									{
										string lStyleTableName = (string)lVarTableRec["tfStyles"];
										if(lStyleTableName != null)
										{
											UtTable lStyleTable;
											// TryGetValue makes a missing style table name produce
											// a logged error rather than a KeyNotFoundException
											// from the indexer.
											if(mMasterTables.TryGetValue(lStyleTableName, out lStyleTable))
											{
												if(lStyleTable != null)
												{
													// Record 0 of the style table is used as the
													// variation's style list.
													lVar.pStyleListRec = new UtTable.Record(lStyleTable, 0);
													Debug.Log("ADDED STYLE LIST: " + lStyleTableName + ", RESULT: " +
													          (lVar.pStyleListRec == null ? "NULL" : "OK"));
												}
												else
												{
													Debug.LogError("ERROR: STYLE LIST TABLE " + lStyleTableName + " IS NULL!!");
												}
											}
											else
											{
												Debug.LogError("ERROR: STYLE LIST TABLE " + lStyleTableName + " NOT FOUND!!");
											}
										}
									}
								}
							}
						}
					}
					else
					{
						AvPart.SharedStyle lSharedStyle = GetSharedStyle(lPartName);
						if(lSharedStyle != null)
						{
							string lStyleTableName = (string)lRec["tfTable"];
							if(lStyleTableName != null)
							{
								UtTable lStyleTable = mMasterTables[lStyleTableName];
								if(lStyleTable != null)
								{
									lSharedStyle.pStyleListRec = new UtTable.Record(lStyleTable, 0);
								}
								
								Debug.Log("ADD SHARED STYLE LIST: " + lStyleTableName + ", RESULT: " + (lSharedStyle.pStyleListRec == null ? "NULL" : "OK"));
							}
						}
					}
				}			
			}

			Debug.Log("-------------------------------- FINISHED MASTER TABLE LOAD!!");

			// This is the signal Update waits for before starting the setup coroutine.
			mReadPartTables = true;
		}
		
		if(inEvent == RsResourceLoadEvent.ERROR)
		{
			Debug.LogError("MasterTableLoadEventHandler ERROR!!");
		}
	}
	
	//////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	//////////////////////////////////////////////////////
	///
	internal static int GetUnlockLevel()
	{
		// Always returns 0.
		return(0);
	}
	
	//////////////////////////////////////////////////////
	///
	internal static AvPartAssets GetInstance()
	{
		// If no object named "PfPartAssets" exists, a new "AvatarAssets" object is created and its
		// Awake sets mInstance; an existing one supplies its component directly.
		if(mInstance == null)
		{
			GameObject lInfo = GameObject.Find("PfPartAssets");
			if(lInfo == null)
			{
				lInfo = new GameObject("AvatarAssets");
				lInfo.AddComponent("AvPartAssets");
			}
			else
			{
				mInstance = (AvPartAssets)lInfo.GetComponent(typeof(AvPartAssets));
			}
		}

		return mInstance;
	}

	//////////////////////////////////////////////////////
	///
	public static void ForceCompleteInitialization(bool inForceLoad)
	{
		// Only the first call has any effect. Awake runs during AddComponent, so the table request
		// has already gone out when the flags below are set; mForceLoad is read later, by the
		// coroutines.
		if(mInstance == null)
		{
			GameObject lInfo = new GameObject("AvatarAssets");
			lInfo.AddComponent("AvPartAssets");

			mXMLReadFinished = false;	// FLAG PART DATA LOAD.
			mForceLoad = inForceLoad;
			
			// Keeps the asset holder alive across scene changes.
			UnityEngine.Object.DontDestroyOnLoad(lInfo);
		}
	}
	
	//////////////////////////////////////////////////////
	///
	public static void Release()
	{
		if(mInstance != null)
		{
			// Destroys the whole GameObject; the next GetInstance builds a new one, which requests
			// the tables again.
			GameObject.Destroy(mInstance.gameObject);
		
			mInstance = null;
		}
	}

	//////////////////////////////////////////////////////
	///
	public static UtTable.Record GetPartRecord(string inPartName)
	{
		if(GetInstance().mMasterTables != null)
		{
			UtTable lTable = GetInstance().mMasterTables["tnAvatarMaster"];
			if(lTable != null)
			{
				// Searches the tfPart column starting at record 0; a result of -1 means no row
				// matched.
				int lIndex = lTable.FindRecord(0, lTable.GetFieldIndex("tfPart"), inPartName);
				if(lIndex != -1)
				{
					return(lTable.GetRecord(lIndex));
				}
			}
		}
		
		return(null);
	}

	//////////////////////////////////////////////////////
	///
	public static UtTable GetPartTable(string inPartName)
	{
		UtTable.Record lPartRecord = GetPartRecord(inPartName);
		if(lPartRecord != null)
		{
			string lTableName = (string)lPartRecord["tfTable"];
			if(lTableName != null)
			{
				// Returns the same variation table that the load handler used for this part.
				return(GetInstance().mMasterTables[lTableName]);
			}
		}
		
		return(null);
	}

	//////////////////////////////////////////////////////
	///
	public static AvPart GetPartData(string inPartName)
	{
		AvPartAssets lInst = GetInstance();

		if(lInst._PartInfo != null)
		{
			foreach(AvPart lP in lInst._PartInfo)
			{
				// Returns the first exact match, so a later duplicate name is never reached.
				if(lP._Name == inPartName)
				{
					return(lP);
				}
			}
		}
		
		return(null);
	}

	//////////////////////////////////////////////////////
	///
	public static AvPart GetPartData(int inPartIndex)
	{
		AvPartAssets lInst = GetInstance();
		
		if(lInst._PartInfo != null)
		{                                  
			// An index at or past the end of the array returns null.
			if(inPartIndex < lInst._PartInfo.Length)
			{
				return(lInst._PartInfo[inPartIndex]);
			}
		}
		
		return(null);
	}

	//////////////////////////////////////////////////////
	///
	public static AvPart.SharedStyle GetSharedStyle(string inStyleName)
	{
		AvPartAssets lInst = GetInstance();

		if(lInst._SharedStyles != null)
		{
			foreach(AvPart.SharedStyle lP in lInst._SharedStyles)
			{
				if(lP._Name == inStyleName)
				{
					return(lP);
				}
			}
		}
		
		return(null);
	}

	//////////////////////////////////////////////////////
	///
	public static AvPart.SharedStyle GetSharedStyle(int inStyleIndex)
	{
		AvPartAssets lInst = GetInstance();
		
		if(lInst._SharedStyles != null)
		{                                  
			if(inStyleIndex < lInst._SharedStyles.Length)
			{
				return(lInst._SharedStyles[inStyleIndex]);
			}
		}
		
		return(null);
	}

	////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////
	//
	public static bool XMLReadComplete()
	{
		// Both conditions must hold: the setup coroutine has finished and RsWiiLoader reports no
		// pending loads.
		if(mXMLReadFinished == true)
		{
			if(RsWiiLoader.LoadPending() == false)
			{
				return(true);
			}
		}
		
		return(false);
	}
}
