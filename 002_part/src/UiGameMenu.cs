/*
 * Runs the mode menu. Choosing story or explore sets the game mode and starts loading the save
 * slot picked in the player choice menu. Update then waits until loading finishes before loading
 * either the last scene or the avatar creator. Back hands control to the player choice menu.
 * Initialize turns world clickables off and OnDisable turns them back on.
 */
using UnityEngine;

public class UiGameMenu : UiInterface
{
    // skin/music vol
    private float mGameVolume;
    GameObject frank;
    bool mWaitingState;

    public UiGameMenu() {
    }
    
    public override void Initialize()
    {
        base.Initialize();

        RsResourceManager.DestroyLoadScreen();

        ObClickable.pGlobalActive = false;

        mWaitingState = false;
    }

    public void OnEnable()
    {
        UiItem item = FindItem("TxtStoryMode");
        if (item != null && ProductData.pIsReady)
        {
            // Story mode is disabled once the product's play-through count reaches 3.
            item.SetDisabled(ProductData.pInstance.PlayThrough >= 3);
        }
    }

    public override void ProcessClicked(UiItem inItem)
    {
        base.ProcessClicked(inItem);

        if (inItem.GetName() == "TxtBack")
        {
            this.enabled = false;
            UiPlayerChoiceMenu.Show();
        }
        else if (inItem.GetName() == "TxtStoryMode" || inItem.GetName() == "TxtExploreMode")
        {
            WiiFrameUpdate.pGameMode = GameMode.EXPLORE;
            if (inItem.GetName() == "TxtStoryMode")
                WiiFrameUpdate.pGameMode = GameMode.STORY;
            
            // Input is blocked so that a second mode cannot be picked while the load is pending.
            SetInteractive(false);
            WiiFrameUpdate.LoadUserDataBySlot(UiPlayerChoiceMenu.pSlotIdx);
            mWaitingState = true;
        }
    }


    public override void Update()
    {
        base.Update();

        if (mWaitingState && WiiFrameUpdate.pIsLoaded && WiiFrameUpdate.pWiiState != WiiState.Downloading)
        {
            this.enabled = false;
            mWaitingState = false;

            // With no avatar parts saved, the player goes to the avatar creator first.
            if (WsWebService.mWiiSaveGame.pAvatarData.Part != null)
            {
                RsResourceManager.LoadLevel(ProductData.pInstance.LastScene);
            }
            else
            {
                RsResourceManager.LoadLevel("AvatarCreator");
            }
        }
    }

    public void OnDisable()
    {
        ObClickable.pGlobalActive = true;
    }
    
}
