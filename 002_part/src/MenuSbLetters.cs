/*
 * Drives a grid of letter tiles that sits inside a `UiSbMain` parent interface, plus one animated
 * highlight that can be placed over any tile. `Initialize` must run first: it gives each tile its
 * parent's rollover voice clip and moves the highlight item from the parent into this menu.
 * `PositionHightLetter` places and plays the highlight using the grid geometry from
 * `GetLetterPosition`. `update` hides the highlight once its animation has stopped.
 */
using System;
using UnityEngine;

public class MenuSbLetters : UiMenu
{
	private UiSbMain mParent;
	public UiAnim2D mLetterHighLightAnim;

	public void update()
	{
	  // A current animation ID of -1 means nothing is playing, so the highlight stays on screen
	  // only while its animation runs.
	  if(mLetterHighLightAnim.IsVisible() && 
		 mLetterHighLightAnim.GetCurrAnimID() == -1)
	  {
		mLetterHighLightAnim.SetVisibility(false);
	  }
	}
	public override void Initialize( UiInterface parentInt )
	{
		base.Initialize( parentInt );
		
		Show (true);

		// save off pointer to access our parent interface
	    mParent = (UiSbMain) parentInt;
		
		int i;
		// Item i takes `_LetterTileData[i]`, so the parent's tile data must have at least as many
		// entries as this menu has items.
		for(i = 0; i < GetNumItems(); i++)
		{
		  UiItem curItem = FindItemAt(i);
		  curItem.SetToolTipSound(mParent._LetterTileData[i].rollOverVO);
		}		

		// The highlighter is added only after the tooltip loop; added earlier, `GetNumItems` would
		// count it and pair it with a letter's tile data.
		SetInteractive(false);
		UiItem lHighLighter=mParent.FindItem("HighLightLetter");
		lHighLighter.SetInteractive(false);
		AddItem(lHighLighter);
		mParent.RemoveItem(lHighLighter);
		mLetterHighLightAnim = (UiAnim2D) FindItem("HighLightLetter");
	}
	
	public Vector2 GetLetterPosition(int iLetterIndex)
	{
	  // Tiles per row and rows per menu come from truncated division of the menu rect by the item
	  // rect; row and column are then the quotient and remainder of the index. With 8 tiles per
	  // row, index 10 gives row 1, column 2.
	  int horCount= (int) (_MenuRect.width/_ItemRect.width);
	  int rowCount= (int) (_MenuRect.height/_ItemRect.height);
	  int row=iLetterIndex/horCount;
	  int column=iLetterIndex%horCount;
	  
	  Vector2 pos = new Vector2(_MenuRect.left, _MenuRect.top);
	  pos.x+=column*_ItemRect.width;
	  pos.y+=row*_ItemRect.height;
	  
	  int letterCount=26;
	  // The result is then shifted left by one more than the letters left over in the last row:
	  // with 8 per row, 26 % 8 + 1 = 3 item widths. It is also shifted up by the full row count
	  // and back down half an item height.
	  pos.x-= ((letterCount%horCount)+1)*_ItemRect.width;
	  pos.y-=rowCount*_ItemRect.height;
	  pos.y+=_ItemRect.height/2;
	  return pos;
	}

	public override void ProcessHoverEnter(UiItem item)
	{
	  UiItem highlightItem =FindItem("HighLightLetter");
	}
	public void PositionHightLetter(int index)
	{
	  // Does nothing until `Initialize` has cached the highlight animation.
	  if(mLetterHighLightAnim==null)
	    return;

	  Vector2 pos=GetLetterPosition(index);
	  	  
	  mLetterHighLightAnim.SetVisibility(true);
      mLetterHighLightAnim.Play(0, 2, 4f);
	  
	  mLetterHighLightAnim.SetPosition(pos.x, pos.y);
	}
	
	public override void ProcessSelected( UiItem item, int idx )
	{
		base.ProcessSelected( item, idx );

		string itemName = item.GetName();
        if(itemName != null)
        {
		  if(itemName.StartsWith("Help"))
		  {
		  }
        }
	}	
}
