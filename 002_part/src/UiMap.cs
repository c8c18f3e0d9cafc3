/*
 * Level map screen that shows each level's book icon in a state matching the avatar's progress and
 * lets leaf buttons travel between levels. OnEnable refreshes textures and leaf buttons from
 * AvAvatarStatus each time the map opens. Clicks either close the map back to the toolbar on the
 * same object or go to a level through GoToLevel.
 */
using UnityEngine;

public class UiMap : UiInterface {
	public float _BookItemScale = 0.0f;	
	// Use this for initialization
	public void Start () 
	{
		
	}
	
	public 	void OnEnable()
	{
		int count = AvAvatarStatus.pLevelCount;
		int level = AvAvatarStatus.pLevel;
		
		int exp = AvAvatarStatus.pExperience;
		bool expDone = AvAvatarStatus.pExperience >= AvAvatarStatus.pExperienceNeeded;
		
		for (int i = 0; i < count; i++)
		{
			string leafBtn = "";
			string bookBtn = "";
			
			// Index 0 has no leaf button, so only its book is updated; indices above 4 leave
			// bookBtn empty.
			switch (i)
			{
				case 0: bookBtn  = "NeighborhoodBook"; break;
				case 1: bookBtn = "PetlandBook";  leafBtn = "MapPetlandBtn"; break;
				case 2: bookBtn = "TownBook";  leafBtn = "MapTownBtn"; break;
				case 3: bookBtn =  "BeachBook";  leafBtn =  "MapBeachBtn"; break;
				case 4: bookBtn = "JungleBook";  leafBtn = "MapJungleBtn"; break;
			}
			
			UiItem item = FindItem(bookBtn);
			
			if (item != null)
			{
				// Example with level 2 and experience not yet met: books 0 and 1 get the finished
				// image (status -1), book 2 shows the current experience, books 3 and 4 get status
				// 0 and their leaves disabled; once experience is met, book 2 also counts as
				// finished.
				if (i < level || (i == level && expDone == true) )
				{
					item.SetTexture(AvAvatarStatus.GetStatusImage(i, -1));
					
					// Leaf buttons are only enabled or disabled in GameMode.MAIN; in other modes
					// they keep their state.
					if (leafBtn != "" && WiiFrameUpdate.pGameMode == GameMode.MAIN )
					{
						UiItem leaf = FindItem(leafBtn);
						if(leaf  != null)
						{
							leaf.Enable();
						}
					}
				}
				else
				if (i == level)
				{
					item.SetTexture(AvAvatarStatus.GetStatusImage(i, exp));
					if (leafBtn != "" && WiiFrameUpdate.pGameMode == GameMode.MAIN )
					{
					UiItem leaf = FindItem(leafBtn);
					if(leaf  != null)
						{
							leaf.Enable();
						}
					}
				}
				else
				{
					item.SetTexture(AvAvatarStatus.GetStatusImage(i, 0));
					if (leafBtn != "" && WiiFrameUpdate.pGameMode == GameMode.MAIN )
					{
						UiItem leaf = FindItem(leafBtn);
						if(leaf  != null)
						{
							leaf.Disable();
						}
					}
				}
				
				if (_BookItemScale != 0.0f)
				{
					item.SetScale(_BookItemScale,_BookItemScale);
				}
				
			}
			else
			{
				Debug.Log("WARNING: NO STATUS ITEM NOT FOUND: " + bookBtn);
			}
		}
	}
	
	public override void ProcessClicked (UiItem item)
	{
		UiInterface map = (UiInterface)gameObject.GetComponent("UiMap");
		UiInterface toolbar = (UiInterface)gameObject.GetComponent("UiToolbar");
		
		if (item.GetName() == "MapBackBtn")
		{
			map.enabled = false;
			toolbar.enabled = true;
			AvAvatar.pState = AvAvatarState.IDLE;
			ObClickable.pGlobalActive = true;
			CoMessageSystem.CloseMessage();
		}
		else if (item.GetName() == "MapNeighborBtn")
		{
			GoToLevel(map, toolbar, "Neighborhood");
		}
		else if (item.GetName() == "MapTownBtn")
		{
			GoToLevel(map, toolbar, "Town");
		}
		else if (item.GetName() == "MapPetlandBtn")
		{
			GoToLevel(map, toolbar, "Petland");
		}
		else if (item.GetName() == "MapBeachBtn")
		{
			GoToLevel(map, toolbar, "Beach");
		}
		else if (item.GetName() == "MapJungleBtn")
		{
			GoToLevel(map, toolbar, "Jungle");
		}

		base.ProcessClicked (item);
	}
	
	// Closes the map; returns to the toolbar when already in the level, otherwise loads it
	private void GoToLevel (UiInterface map, UiInterface toolbar, string level)
	{
		map.enabled = false;
		
		// Loading is skipped when the chosen level is already loaded, so the map just restores the
		// idle, clickable state instead.
		if (Application.loadedLevelName == level)
		{
			toolbar.enabled = true;
			AvAvatar.pState = AvAvatarState.IDLE;
			ObClickable.pGlobalActive = true;
		}
		else
		{
			RsResourceManager.LoadLevel(level);
		}
	}
}
