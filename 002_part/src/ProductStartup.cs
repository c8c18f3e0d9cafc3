using UnityEngine;

/// <summary>
/// This product specific script should handle the following product functions:
/// 
/// 1. Define the asset bundle usage for this product
/// 2. Load necessary data before launching into the first level
/// </summary>
public class ProductStartup : MonoBehaviour
{
    private static bool mIsReady = false;
    
    private bool mInitialized = false;
    private bool mReloadingDataFromReset = false;
    
    public static bool pIsReady
    {
        get{ return mIsReady; }
        set{ mIsReady = value; }
    }
    
    private void Awake()
    {   
        // On restart the slot index is cleared so Update treats the next run as a fresh start, not
        // a reload.
        if(WiiFrameUpdate.pGameMode == GameMode.Restart)
        {
            WiiFrameUpdate.pSlotIndex = -1;

            UiStartup startupInterface = GetComponent(typeof(UiStartup)) as UiStartup;
            if(startupInterface != null)
            {
                // wait to do startup until after frame update is initialized
                startupInterface.enabled = true;
            }
            
            // clear any prior history
            LhStatics.pLaunchedLesson = false;
        }
        
        // define product specific asset bundle buffers
        DefineBundleBuffers();
        
        // turn off debug logCallStack function
        Debug.logCallStack = false;
        
        // turn off the object type log
        WiiPerf.dumpGCAllocationStacktrace = 0;
        WiiPerf.logObjectLifetime = false;
        
        // turn off the wait for button on load transition
        WiiLoadTransition.mWaitForButton = false;

        // disable memory display at startup
        WiiMemoryStatus.mEnabled = false;
		
		// disable object stats
		ShowObjectStats.mEnabled = false;
    }
    
    void DefineBundleBuffers()
    {   
        // overworld levels
        string[] overworld = new string[]
        {
            "GameMenu",
            "AvatarCreator",
            "Neighborhood_Ext2",
            "ABCBook",
            "Petland_Ext2",
            "PetHouse",
            "Town_Ext2",
            "Jungle_Ext2",
            "Beach_Ext2",
            "Catacomb",
            "GroceryStore",
            "KishaCanoe",
            "Library",
            "LearningHouse",
            "MovieHouse",
            "StStoryBook",
            "CnDucky",
            "CnKite",
            "CnLadyBug",
            "CrCrates",
            "SqChest",
            "BuBug",
            "SrStoryRetell",
            "PnMonkey",
            "PnCow",
            "PnBunny",
            "LbLunchbox",
            "SbSoundbox",
            "CpCritter",
            "PtToy",
            "PsMusic",
            "DtDots",
            "PetStage",
            "PetGroom",
            "PetDiner",
            "MyHouse",
            "Submarine",
            "CJFishing",
            "EleanorCatch",
            "CutScene_Town",
            "CutScene_PetLand",
            "CutScene_Opening_Ext1",
            "CutScene_Neighborhood",
            "CutScene_EndingLessThan20",
            "CutScene_EndingEqualTo20",
            "CutScene_Ending_Ext1",
            "CutScene_Beach",
            "CutScene_EndingNoVO_Ext1"
        };

        // visited levels
        string[] visited = new string[]
        {
            "Neighborhood",
            "Petland",
            "Town",
            "Jungle",
            "Beach",
            "CutScene_Opening",
            "CutScene_Ending",
            "CutScene_EndingNoVO"
        };
 
        // no load levels
        string[] no_load = new string[]
        {
            "Neighborhood_Ext1",
            "Petland_Ext1",
            "Town_Ext1",
            "Jungle_Ext1",
            "Beach_Ext1"
        };
        
        // load transition
        string[] transitions = new string[]
        {
            "LoadTransition"
        };

        // Reserves 6 MiB (6,291,456 bytes) early. The array is never stored, so the null check
        // only logs its size.
        byte[] gcBuffer = new byte[1024*1024*6];
        
        if(gcBuffer != null)
        {
            Debug.Log("GC pre-alloc size: " + gcBuffer.Length);
        }
        else 
        {
             Debug.LogError("ERROR: Failed to pre-allocate gc buffer!");
        }
        
        // define buffers
        Application.DefineBundleBuffer(overworld);
        Application.DefineBundleBuffer(visited);
        Application.DefineBundleBuffer(no_load);
        Application.DefineBundleBuffer(transitions);
    }
    
    private void Update()
    {
        if(!mInitialized)
        {
            mInitialized = true;
            
            // reloading previous data on restart?
            if(WiiFrameUpdate.pGameMode != GameMode.Restart)
            {
                // get last slot selected (if any)
                int slot_index = WiiFrameUpdate.pSlotIndex;
                
                if(slot_index != -1)
                {
                    mReloadingDataFromReset = true;
                    
                    // reload last player data
                    WiiFrameUpdate.LoadUserDataBySlot(slot_index, true);
                }
                else 
                {
                    Debug.LogError("ERROR: Slot index not set on an application reset!");
                }
            }
            
            // initialize data through a few controller managers
            CoLevelData.Init();
            CoGlobalListing.Init();
        }
        else if(!mIsReady)
        {
            // wait until configuration data is ready and frame update has completed before loading first level
            if(CoGlobalListing.pIsReady && CoLevelData.pIsReady && WiiFrameUpdate.pStartComplete)
            {
                if(mReloadingDataFromReset)
                {
                    // check for a restore to home/wii menu state
                    if(WiiFrameUpdate.pWiiState == WiiState.ResetToMenu)
                    {  
                        // load the main menu to "reset" the game back to a fresh start
                        RsResourceManager.ClearResetValues();
                        RsResourceManager.LoadLevel("GameMenu");
                        
                        mIsReady = true;
                    }
                    else if(WiiFrameUpdate.pIsLoaded)
                    {
                        // process the reset
                        RsResourceManager.ProcessReset();
                        
                        mIsReady = true;
                    }
                }
                else 
                {
                    mIsReady = true;
                }
            }
        }
    }
}
