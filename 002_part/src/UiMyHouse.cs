/*
 * House editing screen, plus the HouseResData holder for a part's object, textures and level. The
 * static helpers map each part type to and from its name and to a menu component on this object.
 * Initialize collects those menus, starts idles and begins loading TbMyHouse through a locked
 * MhBundleLoader. On the first Update after activation or Back, it switches to the house camera,
 * hides the avatar and pet, clears input and starts a tutorial. Help replays the first-time
 * tutorial on the next Update. Back restores the avatar at the exit marker and saves the house if
 * it changed.
 */
using UnityEngine;

[System.Serializable]
public class HouseResData
{
	public Transform _Object;
	public Texture2D _Icon;
	public Texture2D _Texture;
	public int _Level;
}

public class UiMyHouse : UiInterface
{
	/// <summary>
	/// References to unity objects
	/// </summary>
	public GameObject _Camera;
	public MyHouse _MyHouse;
	public TextAsset _TutorialTextAsset;

	public int mCurrentLevel;

    private bool mCameraSwitched = false;
    private bool mHelpPressed = false;

	public AudioClip _NewContent;

	public int mGoodJobTimer;

    public AudioClip[] _GoodJob;

	
	private CoIdleManager mIdleMgr;
	private UiMyHouseMenuBase[] mPartMenus;

    public MhBundleLoader mBundleLoader;

	/// <summary>
	/// Get the string associate with the part type
	/// </summary>
	/// <param name="pt"></param>
	/// <returns></returns>
	public static string GetPartTypeString( HousePartType pt )
	{
		switch ( pt )
		{
			case HousePartType.Roof: return "Roof";
            case HousePartType.Base: return "Base";
            case HousePartType.Door: return "Door";
			case HousePartType.Mailbox: return "Mailbox";
			case HousePartType.Window: return "Window";
			case HousePartType.Fence: return "Fence";
			default: 
				break;
		}
		return "Unknown";
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive. Any other string, such as "roof", logs an error and
	/// returns Roof, so callers cannot tell it from a real Roof.
	/// </summary>
	public static HousePartType GetPartType( string pt )
	{
		if ( pt == "Roof" ) return HousePartType.Roof;
		if ( pt == "Base" ) return HousePartType.Base;
        if (pt == "Door") return HousePartType.Door;
		if ( pt == "Mailbox" ) return HousePartType.Mailbox;
		if ( pt == "Window" ) return HousePartType.Window;
		if ( pt == "Fence" ) return HousePartType.Fence;
		
		Debug.LogError( "House part type [" + pt + "] is not a valid type." );
		return HousePartType.Roof;
	}

    /// <summary>
    /// The names are component names looked up on this GameObject; Base maps to the wall menu.
    /// </summary>
    public UiMyHouseMenuBase GetMenu( HousePartType pt )
	{
		string menuName = "";
		switch ( pt )
		{
			case HousePartType.Roof:
				menuName = "UiMyHouseRoofMenu";
				break;
			case HousePartType.Base:
				menuName = "UiMyHouseWallMenu";
				break;
            case HousePartType.Door:
                menuName = "UiMyHouseDoorMenu";
                break;
            case HousePartType.Mailbox:
				menuName = "UiMyHouseMailMenu";
				break;
			case HousePartType.Window:
				menuName = "UiMyHouseWindMenu";
				break;
			case HousePartType.Fence:
				menuName = "UiMyHouseFenceMenu";
				break;
			default:
                break;
		}
	return gameObject.GetComponent( menuName ) as UiMyHouseMenuBase;
	}

    /// <summary>
    /// Same mapping as the enum overload, keyed by the strings GetPartType accepts.
    /// </summary>
    public UiMyHouseMenuBase GetMenu(string pt)
    {
        string menuName = "";
        if (pt == "Roof") menuName = "UiMyHouseRoofMenu";
        else if (pt == "Base") menuName = "UiMyHouseWallMenu";
        else if (pt == "Door") menuName = "UiMyHouseDoorMenu";
        else if (pt == "Mailbox") menuName = "UiMyHouseMailMenu";
        else if (pt == "Window") menuName = "UiMyHouseWindMenu";
        else if (pt == "Fence") menuName = "UiMyHouseFenceMenu";
        return gameObject.GetComponent(menuName) as UiMyHouseMenuBase;
    }
    
	public override void Initialize()
	{
		base.Initialize();
		int numParts = (int)HousePartType.NUM;
		mPartMenus = new UiMyHouseMenuBase[ numParts ];
		// Indexed by (int)HousePartType, the same as MyHouse's arrays.
		for ( int i = 0; i < numParts; ++i )
		mPartMenus[ i ] = GetMenu( ( HousePartType )i );
		 
		mIdleMgr = ( CoIdleManager )gameObject.GetComponent( "CoIdleManager" );
		mIdleMgr.StartIdles();		
		// Random.Range with int bounds excludes the upper bound, so this is 0, 1 or 2.
		mGoodJobTimer = Random.Range( 0, 3 );

        mBundleLoader = new MhBundleLoader();
        mBundleLoader.SetLocked(true);  // turn off ability to check level since the DB is not loaded
        mBundleLoader.LoadMainTable("RS_DATA/TbMyHouse.xml", "tnMyHouse");
        
	}
	
	public override void SelectMenu(UiMenu menu)
    {
        base.SelectMenu(menu);
        // A menu's tutorial plays only after Update has completed the first-frame setup.
        if (mCameraSwitched)
		{
			for (int i = 0; i < mPartMenus.Length; i++) 
			{
                if (mPartMenus[i] == menu)
                {
                    mPartMenus[i].PlayTutorial(); 
                }
            }
		}
	}
	
	public override void Update()
	{
		// False on the first Update and again after Back, so this block runs once per visit.
		if ( mCameraSwitched == false )
		{
            PsPet.HideCurrentPet(true);
            mCameraSwitched = true;
			_Camera.gameObject.SetActiveRecursively( true );
			AvAvatar.SetActive( false );
			UiCursorManager.SetDefaultCursor( "Arrow", true );

			// Input system is not in Update, it is in LateUpdate
			// MarkInputProcessed() must be called after all uses of UiMyHouse's Update() method to prevent avatar movement;
			UiInterface.MarkInputProcessed();	
			
			// The input axes for X and Z in the last level may have been left in a "state of motion." Those values are sticky until
			// they are reset to zero. 
			UnityEngine.Input.ResetInputAxes();
			
			// Play MyHouse VO tutorial that is defined as "new content"
			bool newContent = false;
			if ( newContent )
			{
				SnChannel.Play( _NewContent, "VO_Pool", false, null );				
			}
			
			// If the first-time tutorial does not start, the revisit tutorial is tried instead.
			if ( !TutorialManager.StartTutorial(_TutorialTextAsset, "tnMyHouseFirstTime", true, 12u, null) )
			{
				TutorialManager.StartTutorial(_TutorialTextAsset, "tnMyHouseRevisit", false, 12u, null);
			}
		}
		if ( mHelpPressed )
        {
            mHelpPressed = false;
            // The flag is forced on only for this call and then restored, so Help replays the
            // first-time tutorial even when it is complete.
            bool tempIgnore = TutorialManager.mIgnoreCompletedCheck;
            Debug.Log( "<<<Old TutorialManager.mIgnoreCompletedCheck is " + tempIgnore );
            TutorialManager.mIgnoreCompletedCheck = true;
            TutorialManager.StartTutorial( _TutorialTextAsset, "tnMyHouseFirstTime", true, 12u, null );
            TutorialManager.mIgnoreCompletedCheck = tempIgnore;
            Debug.Log( ">>>TutorialManager.mIgnoreCompletedCheck set to " + tempIgnore );
        }
		base.Update();
	}
	
	public override void ProcessClicked(UiItem item)
    {
        base.ProcessClicked(item);
        if (item.GetName() == "BtnMhBack")
        {
            TutorialManager.StopTutorials();
            mCameraSwitched = false;
			_Camera.gameObject.SetActiveRecursively( false );
			AvAvatar.SetActive( true );
			// Deactivating this UI ends the visit; mCameraSwitched was reset, so the next
			// activation runs the setup again.
			gameObject.active = false;
			UiCursorManager.SetDefaultCursor( "Arrow", true );

			// The exit marker must be in the scene, or the next line fails.
			GameObject kEntity = GameObject.Find( "PfMarker_MyHouseExit" );
			AvAvatar.SetPosition( kEntity.transform );
            PsPet.HideCurrentPet(false);

            SnChannel.StopPool("VO_Pool");

			// The Build task check and the save happen only when a part changed during this visit.
			if (_MyHouse.mModified)
			{
				// do a build task check
				TaskManager.CheckForTaskCompletion("Build", "", "PfMarker_MyHouse", "");

				_MyHouse.UpdateHouseData();
			}

        }
        else if (item.GetName() == "BtnMhHelp")
        {
            mHelpPressed = true;
        }
    }
}
