using System.IO;
using UnityEngine;

/// <summary>
/// Level bootstrap. Awake starts the managers, and Update polls their readiness every frame.
/// Control passes to the player once everything is ready.
/// </summary>
public class CoCommonLevel : MonoBehaviour
{
	public Transform _AvatarStartMarker = null;
	public TextAsset _HeightMap = null;
	public Vector2 _HeightMapOffset = new Vector2( 0.0f, 0.0f );	// x & y offset to (0,0), use 0.0 for FleaPit.
	public bool _DrawHeightMap = false;
	public TextAsset _BuildTable = null;
	public TextAsset _CameraTable = null;
	public TextAsset _NPCStartTable = null;
	public Transform _MarkerPrefab = null;

	// instance fields
	private bool mInitialized = false;
	private bool mbPetExists = false;

	public void OnCurPetDataLoaded( PetDataPet pd )
	{
		if ( pd.Geometry.Length > 0 )
		{
			PsPet.SetGlobalBundleType( Pet_Bundle_Type.Navigation );
			PsPet.Init( _MarkerPrefab, pd );
			mbPetExists = true;
		}
	}
	
	// instance initializations
	private void Awake()
	{
		// This component initializes the global listing and level data itself only when running in
		// the editor.
		if (Application.isEditor)
		{
			CoGlobalListing.Init();
			CoLevelData.Init();
		}
		
		NPCManager.Init();
		AvAvatarStatus.Init();
		TaskManager.Init();

		SceneData.Init( RsResourceManager.pCurrentLevel );
		
		if ( _HeightMap != null )
			mpPath.Initialize( new MemoryStream(_HeightMap.bytes), _HeightMapOffset.x, _HeightMapOffset.y );
	}
	
	private void Start()
	{
		SnChannel.SetGlobalVolumeReduction( "VO_Pool", "VOChannel", 0.80f );
	}
	
	private void OnLevelWasLoaded( int inLevel )
	{
		TaskManager.OnLevelChange();
	}
	
	private void OnDrawGizmos()
	{
		if ( _HeightMap != null && _DrawHeightMap )
		{
			mpPath.Draw();
		} 
	}

	// Update is called once per frame
	void Update ()
	{
		// Inventory waits for the global listing. The pIsReady check keeps Init from running again
		// once inventory is ready.
		if ( CoGlobalListing.pIsReady && InventoryData.pIsReady == false )
			InventoryData.Init();
		
		if (mbPetExists && PsPet.mIsReady)
		{
			// The flag is cleared first, so the pet moves to the avatar only once for each pet
			// loaded with geometry.
			mbPetExists = false;

			PsPet currentPet = PsPet.GetCurrentPet();
			if (currentPet != null)
				currentPet.MoveToAvatar();
		}

		// This runs once. mInitialized latches after every system reports ready and the task
		// manager has left UNINITIALIZED.
		if (mInitialized == false 
			&& CoGlobalListing.pIsReady 
			&& CoLevelData.pIsReady 
			&& NPCManager.pIsReady
			&& CoMessageSystem.pIsReady
			&& AvAvatarStatus.pIsReady 
			&& InventoryData.pIsReady
			&& SceneData.pIsReady
			&& TaskManager.pState != TaskManager.State.UNINITIALIZED)
		{
			// Action mode also waits for task data. Other modes go ahead without it.
			if (WiiFrameUpdate.pGameMode != GameMode.ACTION || TaskData.pIsReady)
			{
				mInitialized = true;

				RsResourceManager.DestroyLoadScreen();

				UiInterface interfaceL = AvAvatar.pToolbar.GetComponent( "UiToolbar" ) as UiInterface;		
				interfaceL.enabled = true;

				AvAvatar.SetActive( true );
	
				// make sure avatar is in running state on start
				AvAvatar.pState = AvAvatarState.FREE;
				AvAvatar.pSubState = AvAvatarSubState.NORMAL;
				// the map or a cut scene of the last level switched clicks off
				ObClickable.pGlobalActive = true;
	
				// check start location
				string startLocation = AvAvatar.pStartLocation;
				// A named start location takes priority over _AvatarStartMarker. It is cleared
				// even when no object has that name, so it applies to one level start only.
				if (startLocation != null && startLocation != "")
				{
					GameObject location = GameObject.Find( startLocation );
					if (location != null)
					{
						AvAvatar.SetPosition( location.transform );
					}
					
					// make sure to clear out start location string
					AvAvatar.pStartLocation = null;
				}
				else if ( _AvatarStartMarker != null )
				{	// find if there is a default start location
					AvAvatar.SetPosition( _AvatarStartMarker );
				}
				
				PetData.InitCurrent( gameObject );
				
				if (WiiFrameUpdate.pGameMode == GameMode.ACTION)
					ProductData.pInstance.LastScene = RsResourceManager.pCurrentLevel;
			}
		}

		// This is called every frame, both before and after initialization.
		TaskManager.OnUpdate();
	}
}
