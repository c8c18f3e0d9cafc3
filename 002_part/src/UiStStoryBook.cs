/*
 * Routes storybook UI clicks to the StStoryBookAnimation on PfStStoryBookObject. It also cycles
 * the help voice clips, unlocks the listen-again button when its fade-in ends and loads the
 * Library level on back.
 */
using UnityEngine;

/// <summary>
/// Auto-generated user interface class for GM UI.
/// </summary>
public class UiStStoryBook : UiInterface
{   
    private StStoryBookAnimation mStoryBookAnim = null;
    private UiXsAppButtons mToolbarInterface = null;
    private int mToggleHelpVOBit = 0;

    public override void Start()
    {
        base.Start();
        
        GameObject animObj = GameObject.Find("PfStStoryBookObject");
        mStoryBookAnim = animObj.GetComponent("StStoryBookAnimation") as StStoryBookAnimation;
        Debug.Log("mStoryBookAnim: " + mStoryBookAnim);
        
        //get the instance of the toolbar interface
        mToolbarInterface = GameObject.Find("PfUiXsAppButtons").GetComponent("UiXsAppButtons") as UiXsAppButtons;
    }
    
    public override void ProcessClicked( UiItem item )
    {
        base.ProcessClicked( item );
        
        Debug.Log("clicked item name: " + item.GetName());
        switch(item.GetName())
        {
            case "BtnStScrollLeft":
                mStoryBookAnim.TurnPageBack();
                break;
            case "BtnStScrollRight":
                mStoryBookAnim.TurnPage();
                break;
            case "BtnStListenAgain":
                mStoryBookAnim.TurnPageBackToStartFromEnd();
                break;
            case "XsBtnSpeaker":
                mStoryBookAnim.PlayPageVO();
                break;
            case "XsBtnHelp":
                // mToggleHelpVOBit walks the help clips in order and wraps, so with three clips
                // successive clicks play 0, 1, 2, 0.
                SnChannel.Play( mStoryBookAnim._HelpVOs[mToggleHelpVOBit], "VO_Pool", true );
                mToggleHelpVOBit = (mToggleHelpVOBit + 1) % mStoryBookAnim._HelpVOs.Length;
                break;
            case "XsBtnBack":
                QuitGame();
                break;
        }
    }
    
    public override void EndColorBlendTo(UiItem item)
    {
        base.EndColorBlendTo(item);
        
        if(item.GetName() == "BtnStListenAgain")
        {
            // The fade-in ends at alpha 1 and enables clicks. The fade-out ends at alpha 0, so the
            // button stays unclickable.
            if(item.GetBlendColor().a == 1.0f)
            {
                item.SetInteractive(true);
            }
        }
    }

    void QuitGame()
    {
        SetVisibility(false);
        mToolbarInterface.SetVisibility(false);
        
        RsResourceManager.LoadLevel("Library");
    }
}
