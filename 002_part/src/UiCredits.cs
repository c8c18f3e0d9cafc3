/*
 * Closes the credits screen and hands control back to the player choice menu, either when CloseBtn
 * is clicked or when the scrolling text runs out. Start makes CloseBtn clickable so its clicks
 * reach ProcessClicked.
 */
using UnityEngine;

public class UiCredits : UiInterface {
	
	[System.NonSerialized] public UiCreditsScroll	mScroll;
	
	// Use this for initialization
	void Start () 
	{
		UiItem closeBtn =  FindItem("CloseBtn");
		closeBtn.SetInteractive(true);
	}
		
	public override void ProcessClicked (UiItem item)
	{
		
		if ( item.GetName() == "CloseBtn" )
		{
			EndScroll();
		}
		
		base.ProcessClicked (item);
	}
	// Update is called once per frame
	public override void Update () 
	{
		base.Update ();
	}
	public void EndScroll()
	{
				// Objects are looked up by name at call time, so all three must exist in the scene
				// when EndScroll runs.
				UiCredits creds = (UiCredits)GameObject.Find("PfUiCredits").GetComponent("UiCredits");
				creds.enabled = false;
				
				UiCreditsScroll credsScroll = (UiCreditsScroll)GameObject.Find("PfUiCreditsScroll").GetComponent("UiCreditsScroll");
				credsScroll.enabled = false;
				
				UiPlayerChoiceMenu playerMenu = (UiPlayerChoiceMenu)GameObject.Find("pfUiPlayerChoiceMenu").GetComponent("UiPlayerChoiceMenu");
				playerMenu.enabled=true;	
	}
}
