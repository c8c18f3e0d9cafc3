/*
 * Spawns, finds, moves and removes NPC objects from a list of prefabs set up in the scene, and
 * hands out their icons and dialog clips. Awake stores this component in a static field and
 * OnDisable clears it. Static entry points that need the lists check that field first and return
 * null or do nothing when it is empty. Names may carry a "folder/" prefix, and only the part after
 * the last '/' is used for lookup. NPCs are stamped or unstamped through the StampCurrentPosition
 * and RemoveStamp messages, except while parked at NPC_OUT_OF_VIEW_OFFSET_Y.
 */
using UnityEngine;
using System;

/// <summary>
/// Instantiator for NPC's in a level
/// </summary>
public class NPCManager : MonoBehaviour
{
	[Serializable]
	public class Info
	{
		public GameObject _Prefab;
		public GameObject _DefaultMarker;
		public Texture _Icon;
	}

	public const float NPC_CLICK_DISTANCE = 6.096f;
    /// <summary>
    /// The squared forms let callers compare against sqrMagnitude without taking a square root.
    /// </summary>
    public const float NPC_CLICK_DISTANCE_SQ = NPC_CLICK_DISTANCE * NPC_CLICK_DISTANCE;
	public const float NPC_START_BUFFER_DISTANCE = 3.048f;
	public const float NPC_START_BUFFER_DISTANCE_SQ = NPC_START_BUFFER_DISTANCE * NPC_START_BUFFER_DISTANCE;
    private const string mBundleName = "RS_DATA/NPCs.unity3d";
    private const string mDlgBundleName = "RS_DATA/NPCGenDialog.unity3d";

    /// <summary>
    /// Height for parking NPCs out of sight. AddNPC and both teleport methods compare y against it
    /// exactly to decide whether to send stamp messages.
    /// </summary>
    public const float NPC_OUT_OF_VIEW_OFFSET_Y = -5000.0f;

    public Info [] _NPCInfo = null;
    public AudioClip [] _NPCAudio = null;
    
	private static bool mBd1Ready = false;
	private static bool mBd2Ready = false;
	private static NPCManager mNPCManagerScript = null;
	
	// Use this for initialization
	void Awake ()
	{
		mNPCManagerScript = this;		
	}
	
	void Start ()
	{
	}
	
	void OnDisable()
	{
		mNPCManagerScript = null;
	}
	
	static public bool pIsReady
	{
		// True only between this component's Awake and OnDisable.
		get { return (null == mNPCManagerScript) ? false : true ; }
	}
	
	static public NPCManager pInstance
	{
		get
		{
            return mNPCManagerScript;
		}
	}
	
	/// <summary>
	/// Linear scan where the first entry whose prefab name matches wins. Entries without a prefab
	/// are skipped.
	/// </summary>
	private GameObject 	GetPrefab ( string inName )
	{
        foreach ( Info iNPC in _NPCInfo )
        {
            if ( iNPC._Prefab != null && iNPC._Prefab.name == inName )
            {
                return iNPC._Prefab ;
            }
        }
		return null;
	}
	
	private Texture GetIcon(string inName)
	{
        foreach (Info iNPC in _NPCInfo)
        {
            if (iNPC._Prefab != null && iNPC._Prefab.name == inName)
            {
                return iNPC._Icon;
            }
        }
        return null;
	}
	
	/// <summary>
	/// Matches clips in _NPCAudio by asset name, and the first match wins.
	/// </summary>
	private AudioClip GetAudioClip ( string inName )
	{
        foreach (AudioClip iAudio in _NPCAudio)
        {
            if (iAudio != null && iAudio.name == inName)
            {
                return iAudio;
            }
        }
	    return null ;
	}
	
	public static void	Init ( )
	{
        // Outside STORY mode, every NPC is placed at its marker with the teleport effect.
        if (pIsReady && WiiFrameUpdate.pGameMode != GameMode.STORY)
            SetupNPCsAtDefaultLocations(null, true);
	}
	
	public static void	SetupNPCsAtDefaultLocations ( TextAsset inTable, bool withEffect )
	{
		if (!pIsReady)
        {
            return;
        }

        if (mNPCManagerScript._NPCInfo == null)
        {
            Debug.LogError("ERROR: NPC LEVEL SETUP _NPCInfo IS NULL!!");
            return;
        }

        // For each entry, an NPC already in the scene is teleported to its marker, and otherwise a
        // new one is created. A missing prefab or marker is logged and that entry is skipped.
        foreach (Info iInfo in mNPCManagerScript._NPCInfo)
        {
            if (iInfo == null)
                continue;
            if (iInfo._Prefab != null)
            {
                GameObject lStartMarker = iInfo._DefaultMarker;
                if (lStartMarker != null)
                {
                    GameObject lNPC = NPCManager.FindNPC(iInfo._Prefab.name);
                    if (lNPC != null)
                    {
                        NPCManager.TeleportNPCToObject(lNPC, lStartMarker, withEffect);
                    }
                    else
                    {
                        if (withEffect)
                        {
                            string lName = iInfo._Prefab.name;
                            // With the effect on, the NPC is created at the parked height and then
                            // teleported. The effect therefore plays only at the marker, and
                            // TeleportNPCToObject sends no stamp because the old height is the
                            // parked one.
                            Vector3 lPos = new Vector3(0.0f, NPC_OUT_OF_VIEW_OFFSET_Y + 0.0f, 0.0f);
                            lNPC = NPCManager.AddNPC(lName, lPos, Vector3.forward);
                            if (lNPC != null)
                            {
                                NPCManager.TeleportNPCToObject(lNPC, lStartMarker, true);
                            }
                            else
                            {
                                Debug.LogError("ERROR: FAILED TO ADD NPC " + iInfo._Prefab.name + "!!");
                            }
                        }
                        else
                        {
                            // Without the effect, the NPC is created directly at the marker, and
                            // AddNPC stamps it there.
                            NPCManager.AddNPC(iInfo._Prefab.name, lStartMarker.transform.position, lStartMarker.transform.forward);
                        }
                    }
                }
                else
                {
                    Debug.LogError("ERROR: NPC START MARKER FOR " + iInfo._Prefab.name + " NOT FOUND!!");
                }
            }
            else
            {
                Debug.LogError("ERROR: NPC PREFAB MISSING!!");
            }
        }
	}
	
	public static GameObject	AddNPC ( string inNPCName, Vector3 inPos, Vector3 inLookAt	)
	{
		if (!pIsReady)
        {
            Debug.LogError ( "ERROR: NPC MANAGER NOT READY, CAN NOT ADD NPC " + inNPCName ) ;
            return null;
        }

        // Convert data path to asset bundle name.
        string[] lNameParts = inNPCName.Split('/');
        if (lNameParts.Length > 1)
        {
            UtDebug.Assert(mBundleName.Contains(lNameParts[0]));
        }

        string lName = lNameParts[lNameParts.Length - 1];

        GameObject lPrefab = null;
        lPrefab = mNPCManagerScript.GetPrefab(lName);
        if (lPrefab == null)
        {
            Debug.LogError("ERROR: NO ASSETS FOUND FOR NPC " + inNPCName + ", NAME: " + lName);
            return null;
        }

        GameObject lNPCObj = (GameObject)GameObject.Instantiate(lPrefab, inPos, Quaternion.identity);

        Transform lTrans = lNPCObj.transform;
        // The instance is renamed to the bare prefab name so FindNPC's lookup by name can locate
        // it later.
        lTrans.name = lName;
        // Turns the NPC to face along inLookAt from its spawn point.
        lTrans.LookAt(inPos + inLookAt);

        // NPCs spawned at the parked height are not stamped. All others get a StampCurrentPosition
        // message.
        if (inPos.y != NPC_OUT_OF_VIEW_OFFSET_Y)
        {
            lNPCObj.SendMessage("StampCurrentPosition");
        }
        return lNPCObj;
	}
	
	public static void		TeleportNPCToObject ( GameObject inNPC, GameObject inObject, bool withEffect )
	{
		Vector3 lOldPos = inNPC.transform.position;
		inNPC.transform.position = inObject.transform.position;
		inNPC.transform.rotation = inObject.transform.rotation;
			
		// Stamps only when the NPC arrives from a visible position. Arriving from the parked
		// height skips the stamp.
		if (lOldPos.y != NPC_OUT_OF_VIEW_OFFSET_Y)
		{
			inNPC.SendMessage("StampCurrentPosition");
		}
		
		if (withEffect)
		{
			float lDistSq = (lOldPos - inNPC.transform.position).sqrMagnitude;
			// The departure effect needs a visible old position and a squared move above 0.2. The
			// arrival effect always plays when withEffect is set.
			if (lOldPos.y != NPC_OUT_OF_VIEW_OFFSET_Y && lDistSq > 0.2)
			{
				TeleportFx.PlayAt(lOldPos);
			}
			TeleportFx.PlayAt(inNPC.transform.position);
		}
	}
	
	public static void		TeleportNPCOffscreen ( GameObject inNPC, bool withEffect )
	{
		Vector3 lOldPos = inNPC.transform.position;
		inNPC.transform.position = new Vector3(0, NPC_OUT_OF_VIEW_OFFSET_Y, 0);
			
		// If the NPC was already parked, it is only moved: no RemoveStamp and no effect.
		if (lOldPos.y != NPC_OUT_OF_VIEW_OFFSET_Y)
		{
			inNPC.SendMessage("RemoveStamp");
			
			if (withEffect)
			{
				TeleportFx.PlayAt(lOldPos);
			}
		}
	}
	
	public static GameObject	FindNPC(string inNPCName)
	{
        // Convert data path to asset bundle name.
        string[] lNameParts = inNPCName.Split('/');
        if (lNameParts.Length > 1)
        {
            UtDebug.Assert(mBundleName.Contains(lNameParts[0]));
        }

        string lName = lNameParts[lNameParts.Length - 1];
		// GameObject.Find returns only active objects, matched on the name AddNPC assigned.
		return GameObject.Find (lName);
	}
	
	public static string			GetNPCNameKey(GameObject inNPC)
	{
        // The key is the part of mBundleName after its first '/', then '/', then the object's
        // name.
        string[] lParts = mBundleName.Split('/');

        return lParts[1] + "/" + inNPC.name;
	}


	public static void	RemoveNPC ( string inNPCName )
	{
		GameObject lNPC = FindNPC(inNPCName);
		if ( lNPC != null )
		{
			RemoveNPC(lNPC);
		}
	}
	
	public static void	RemoveNPC ( GameObject inNPC )
	{
		// RemoveStamp is sent before Destroy whether or not the NPC was parked.
		inNPC.SendMessage("RemoveStamp");
		GameObject.Destroy ( inNPC );
	}

	public static AudioClip	GetNPCGeneralDialog(string inDialogName)
	{
		if (!pIsReady)
        {
            return null;
        }

        // Convert data path to asset bundle name.
        string[] lNameParts = inDialogName.Split('/');
        if (lNameParts.Length > 1)
        {
            // Dialog names are checked against the dialog bundle name, then looked up among
            // _NPCAudio by their bare name.
            UtDebug.Assert(mDlgBundleName.Contains(lNameParts[0]));
        }

        string lDialogName = lNameParts[lNameParts.Length - 1];

        return mNPCManagerScript.GetAudioClip (lDialogName) ;
	}
	
	public static Texture	GetNPCIcon(string inNPCName)
	{
		if (!pIsReady)
        {
            return null;
        }

        // Convert data path to asset bundle name.
        string[] lNameParts = inNPCName.Split('/');
        if (lNameParts.Length > 1)
        {
            UtDebug.Assert(mBundleName.Contains(lNameParts[0]));
        }

        string lName = lNameParts[lNameParts.Length - 1];

		return mNPCManagerScript.GetIcon ( lName ) ;
	}
}
