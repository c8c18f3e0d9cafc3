/*
 * Fills a pet ball-play menu with one item per configured ball, each showing the ball's icon with
 * its voice clip as tooltip sound. Picking an item hides the menu and passes that ball's data to
 * the owning play-ball screen, which this menu registers with during Initialize.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PetBallData
{
	public Transform _Object;
	public Texture2D _Icon;
	public AudioClip _VO;
	public AudioClip _KickSound;
}


public class MenuPetBalls : UiMenu
{
	public PetBallData[] _BallData;
	
	private UiPetPlayBall mMainUI;
	

	
	public override void Initialize(UiInterface parentInt)
	{
		this.mItemInitialzied = false;
		this.mMainUI = (UiPetPlayBall)parentInt;
		
		this.mMainUI.mBallMenu = this;
		
		base.Initialize(parentInt);
		
		this.mMainUI.SelectMenu(this);
		
		foreach (PetBallData b in this._BallData)
		{
			UiItem i = this.AddItem(b._Icon, 0, 0);
			
			i.SetToolTipSound(b._VO, "VO_Pool");
		}
	}
	
	private bool mItemInitialzied = false;

	public Texture _BlankTexture;

	bool mNeedPageCheck = true;

	public override void SetVisibility(bool t)
	{
		base.SetVisibility(t);
		this.mMainUI.EnableMenuItems(t);
	}	
	
	public override void ProcessSelected(UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		this.Show(false);
		// Items were added in _BallData order, so the selection index maps straight back to the
		// matching ball entry.
		this.mMainUI.StartBallGame(this._BallData[idx]);		
	}

}
