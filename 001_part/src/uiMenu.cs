using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid menu whose items are laid out in a fixed-size grid inside mRect, scrolled by whole rows or
/// by pages, and drawn through MenuOnGUI and MenuUpdate instead of OnGUI and Update.
/// </summary>
public class UiMenu : UiInterface{
	
	public string		_ParentInterfaceName; // Parent interface name
	public string		_ParentBtnName; // Parent Button
	public string		_ScrollPrevBtnName; // Scroll previous Page
	public string		_ScrollNextBtnName; // Scroll next Page
	public Texture[]	 _BitmapList; // List of bitmap item
	public bool			_ScaleInPixels;
	public Vector3		_Scale;
	public bool			_PageFlip; // Page shifting or sliding?
	
	public Rect			_MenuRect; // Menu rectangle
	public Rect			_ItemRect; // Menu Item Rectangle

	public Texture		_HighlightTexture; // Highlight Texture
	public Texture		_SelectedTexture; // Selected Texture
	public Rect			_HighlightSelectedRect; // Highlight selected rectangle offset
	
	public bool		_ClickSkinAsBkg = false; // Render clickskin as background?
	public GUISkin	_ClickSkin; // Separate skin for clicking buttons
	public Rect		_ClickSkinRect; // Clickskin rect
	
	public bool				_IsRow; // Is it Row or Column
	/// <summary>
	/// Must be non-zero: the paging and scrolling code divides by it and takes remainders of it.
	/// </summary>
	public int				_NumRowOrCol; // Number of rows or columns

	public bool				_UsePriority;
	
	[System.NonSerialized]
	public bool mRendered=false; // for checking if onGUI is executed
	
	[System.NonSerialized]
	public UiItem	mTabBtn;
	
	[System.NonSerialized]
    protected UiItem mUpBtn; // item to scroll menu up
	
	[System.NonSerialized]
    protected UiItem mDnBtn; // Item to scroll menu down
	
	[System.NonSerialized]
	protected Vector2 mScrollPos=new Vector2(0,0); // Scroll Position;

	[System.NonSerialized]
    protected UiItem mSelectedItem; // Item that is currently selected

	public override void Awake(){
	}
	public override void Start(){
		UiInterface ifc = (UiInterface)gameObject.GetComponent(_ParentInterfaceName);
		if (ifc == null)
		{
			Debug.LogError("Menu parent "+_ParentInterfaceName+" not found");
		}
		
		Initialize(ifc);
		mHasGameObject = true;
	}
	public override void UpdateMatrix(){
	}

	public virtual void Initialize(UiInterface parentInt){
		// When a click skin is set, items are plain UiItems and RenderClickSkin draws the
		// clickable GUI.Button over them; otherwise each item is a UiButton.
		Initialize(parentInt,parentInt.FindItem(_ParentBtnName),_MenuRect,_ItemRect,_ClickSkin,_Background,_Priority,_HighlightTexture,_SelectedTexture);
		
		UiItem aitem=null;
		if(_BitmapList.Length>0){
			foreach( Texture b in _BitmapList ){
				if(_ClickSkin){
					aitem = new UiItem(b, _ItemRect.x,_ItemRect.y, _Priority);
				}
				else{
					aitem = new UiButton(b, _ItemRect.x,_ItemRect.y, _Priority);
				}
				if(_Scale.x>0.0f){
					if(_ScaleInPixels){
						aitem.SetScaleInPixels(_Scale.x,_Scale.y);								
					}
					else{	
						aitem.SetScale(_Scale.x,_Scale.y);								
					}
				}
				
				aitem.SetName(b.name);
				
				AddItem(aitem);
			
				aitem.SetCenterReg(true);
			}
		}else{
			foreach( UiItemInfo iteminfo in _ItemInfo ){
				aitem = AddItem(iteminfo);
				aitem.SetCenterReg(true);
			}
		}
		
		// Both scroll buttons are looked up only when a previous-button name is given.
		if(_ScrollPrevBtnName.Length>0){
			SetScrollButtons(parentInt.FindItem(_ScrollPrevBtnName),parentInt.FindItem(_ScrollNextBtnName),_PageFlip);		
		}
		
		SetVisibility(_Visible);
		if(_Disabled){
			Disable();		
		}else{
			Enable();		
		}
		
		// if set off we'll make this selection same as item size
		if(_HighlightSelectedRect.width==0){
			_HighlightSelectedRect.width=_ItemRect.width;
			_HighlightSelectedRect.height=_ItemRect.height;
		}
	}
	
	// tabItem is the button that acts like the tab for this menu
	// when this is used, only the tabItem will be rendered from parent interface
	// all other elements of the menu will be rendered by the submenu
	public void Initialize(UiInterface parentInt, UiItem tabItem, Rect menuRect, Rect itemRect, GUISkin clickSkin, Texture bkTexture, int priority, Texture hlTexture, Texture slTexture){
		// The menu rect is given in parent coordinates and is shifted by _Pos, like the background
		// rect.
		Initialize(bkTexture,priority);
		mTabBtn = tabItem;
		mRect = menuRect;
		mRect.x+=_Pos.x;
		mRect.y+=_Pos.y;
		mBkRect.x+=_Pos.x;
		mBkRect.y+=_Pos.y;		
		_ItemRect = itemRect;
		_ClickSkin = clickSkin;
		_HighlightTexture = hlTexture;
		_SelectedTexture = slTexture;
		// Registers the menu with the parent, so the parent holds a reference to it.
		parentInt.AddMenu(this); // add sub menu to parent interface
		mParentInterface = parentInt;
		
		SetVisibility(_Visible);
		if(_Disabled){
			Disable();		
		}else{
			Enable();		
		}
	}
	
	/// <summary>
	/// Scroll position and selection are reset with the items, so the menu never keeps an offset or
	/// selection that points past the new list.
	/// </summary>
	public override void ClearItems(){
		base.ClearItems();
		mScrollPos.y=0;
		mScrollPos.x=0;
		mSelectedItem=null;
	}
	
	//adds an item to the interface
	public override UiItem AddItem(UiItem item){
		UiItem ret = base.AddItem(item);

		item.SetCenterReg(true);
		
		// A scale is applied only when its x value is positive.
		if(_Scale.x>0.001f){
			if(_ScaleInPixels){
				item.SetScaleInPixels(_Scale.x,_Scale.y);								
			}else{	
				item.SetScale(_Scale.x,_Scale.y);								
			}
		}
		
		// The menu's click sound fills in only for items that have none, so a sound set on an item
		// is kept.
		if(_ClickSnSound._AudioClip!=null){
			if(item.GetClickSoundClip()==null){
				item.SetClickSound(_ClickSnSound._AudioClip,_ClickSnSound._Settings);
			}
		}
		return ret;
	}
	//adds an item to the interface
	public override UiItem3D AddItem(Transform obj, int px, int py, int priority){
		UiItem3D ret = base.AddItem(obj,px,py,priority);
		SetVisibility(false);
		UtUtilities.SetObjectSelfLite(obj, true);
		return ret;
	}
	
	//adds an item to the interface
	public override UiItem InsertItemAt(UiItem item, int idx){
		base.InsertItemAt(item, idx);
			
		item.SetCenterReg(true);
		
		if(_Scale.x>0.001f){
			if(_ScaleInPixels){
				item.SetScaleInPixels(_Scale.x,_Scale.y);								
			}else{	
				item.SetScale(_Scale.x,_Scale.y);								
			}
		}

		if(_ClickSnSound._AudioClip!=null){
			if(item.GetClickSoundClip()==null){
				item.SetClickSound(_ClickSnSound._AudioClip,_ClickSnSound._Settings);
			}
		}
		
		return item;
	}

	public void SetRowCol(bool isCol, int num){
		_IsRow = !isCol;
		_NumRowOrCol = num;
	}
	
	public void SetScrollButtons(UiItem upbtn,UiItem dnbtn,bool pageflip){
		mUpBtn = upbtn;
		mDnBtn = dnbtn;
		_PageFlip = pageflip;		
	}
		
	public void SetSelectedItem(UiItem item){
		mSelectedItem=item;
	}
	
	public UiItem GetSelectedItem(){
		return mSelectedItem;
	}
	
	// sessions calls this when item is selected(clicked)
	public virtual void ProcessSelected(UiItem item,int idx){
		mSelectedItem = item;
	}
	
	/// <summary>
	/// Overlap test of r2 against the rect (0,0,w,h) using inclusive pixel ends, so an item that is
	/// only partly inside still counts as visible.
	/// </summary>
	private bool RectCollides(float w, float h, Rect r2){
		return (
                (0 <= (r2.x + r2.width - 1) && w - 1 >= r2.x) &&
                (0 <= (r2.y + r2.height - 1) && h - 1 >= r2.y));
	}
		
	/// <summary>
	/// Rounds down to the start of idx's row; with 3 per row, idx 7 scrolls so that item 6 is at
	/// the top.
	/// </summary>
	public void SetTopItemIdx(int idx){
		int Row;
		Row = idx/_NumRowOrCol;
		if(_IsRow){
			mScrollPos.x=_ItemRect.width*Row;
		}else{
			mScrollPos.y=_ItemRect.height*Row;
		}
	}
	
	public int GetTopItemIdx(){
		int Row=0;
		if(_IsRow){
			Row = (int)(mScrollPos.x/_ItemRect.width);
		}else{
			Row = (int)(mScrollPos.y/_ItemRect.height);
		}
		// Returns the index of the first item in the top row, not the exact item that was passed
		// to SetTopItemIdx.
		return Row*_NumRowOrCol;
	}
	
	public UiItem GetTopItem(){
		int idx = GetTopItemIdx();
		if(idx>=0 && idx < mItems.Count){
			return mItems[idx];
		}
		return null;
	}
	
	// overrideable
	// Called when scrolled
	public virtual void OnScrolled(float dir){}
	
	// scroll the menu
	// dir = 1 - Scroll items upward
	// dir = -1 - Scorll items donwward
	public virtual void Scroll(float dir){
		Vector2 presp = mScrollPos;
		
		if(_IsRow){
			ScrollLR(dir);		
		}else{
			ScrollUD(dir);					
		}
		
		// if not the same fire the ScrolledEvent
		if(presp!=mScrollPos){
			OnScrolled(dir);		
		}
	}
	
	public int GetCurPageNo(){
		int numPerPage = GetNumItemsPerPage();
		if(numPerPage>0){
			return GetTopItemIdx()/numPerPage;		
		}
		return 0;
	}
	
	public int GetNumPages(){
		int numItems = GetNumItems();
		int numPerPage = GetNumItemsPerPage();
		if(numPerPage<=0){
			return 0;
		}
		
		// Ceiling division: 10 items at 4 per page gives 9/4+1 = 3 pages. With no items, -1/4
		// truncates to 0, so this still returns 1.
		int numPage = (numItems-1)/numPerPage+1;
		return numPage;
	}
	
	public int GetNumItemsPerPage(){
		int numRow =0;		
		if(_IsRow){
			// Only whole rows count; a partly visible row is not part of a page here.
			numRow = (int)(_MenuRect.width/_ItemRect.width);
		}else{
			numRow = (int)(_MenuRect.height/_ItemRect.height);
		}
		return numRow*_NumRowOrCol;
	}
	
	private void ScrollUD(float dir){
		
		// Calculate how many rows of items we got to show
		int lcl_numrows=mItems.Count/_NumRowOrCol;
		if(mItems.Count%_NumRowOrCol > 0) lcl_numrows++;
		float lcl_totscroll = (float)lcl_numrows*_ItemRect.height;
		
		// If every row fits, scrolling is a no-op.
		if(mRect.height>=lcl_totscroll){
			return;
		}
		// if Pageflip, shift the page instead of scroll
		if(_PageFlip){
			// Calculate number of rows that are visible at a time
			int lcl_page_rows = (int)(mRect.height/_ItemRect.height);
			if(mRect.height > _ItemRect.height*(float)lcl_page_rows){
				lcl_page_rows++; // we got a half row at the end, so number of rows is a fracion						
			}
			
			float lcl_newpos = mScrollPos.y - dir*(float)(lcl_page_rows)*_ItemRect.height;
			if(dir<0){
				// A flip forward is allowed while the new offset stays before the end of the
				// content, even if the last page is not full.
				if(lcl_newpos < lcl_totscroll){
					mScrollPos.y = lcl_newpos;
				}
			}else{
				if(lcl_newpos >= 0){
					mScrollPos.y = lcl_newpos;
				}
			}
		}
		else{
			float lcl_newpos = mScrollPos.y - dir*_ItemRect.height;
			if(dir<0){
				// when it's time to scroll down column, we want to make sure the last item is fully in view
				if(lcl_totscroll-lcl_newpos>=mRect.height){
					mScrollPos.y = lcl_newpos;
				}
			}else{
				if(lcl_newpos >= 0){
					mScrollPos.y = lcl_newpos;
				}
			}
		}
	}
	
	// Scroll Left - Right
	private void ScrollLR(float dir){
		
		// Calculate how many rows of items we got to show
		int lcl_numrows=mItems.Count/_NumRowOrCol;
		if(mItems.Count%_NumRowOrCol > 0) lcl_numrows++;
		float lcl_totscroll = (float)lcl_numrows*_ItemRect.width;
		
		if(mRect.width>=lcl_totscroll){
			return;
		}
		// if Pageflip, shift the page instead of scroll
		if(_PageFlip){
			// Calculate number of rows that are visible at a time
			int lcl_page_rows = (int)(mRect.width/_ItemRect.width);
			if(mRect.width > _ItemRect.width*(float)lcl_page_rows){
				lcl_page_rows++; // we got a half row at the end, so number of rows is a fracion						
			}
			
			float lcl_newpos = mScrollPos.x - dir*(float)(lcl_page_rows)*_ItemRect.width;
			if(dir<0){
				if(lcl_newpos < lcl_totscroll){
					mScrollPos.x = lcl_newpos;
				}
			}else{
				if(lcl_newpos >= 0){
					mScrollPos.x = lcl_newpos;
				}
			}
		}
		else{
			float lcl_newpos = mScrollPos.x - dir*_ItemRect.width;
			if(dir<0){
				// when it's time to scroll down column, we want to make sure the last item is fully in view
				if(lcl_totscroll-lcl_newpos>=mRect.width){
					mScrollPos.x = lcl_newpos;
				}
			}else{
				if(lcl_newpos >= 0){
					mScrollPos.x = lcl_newpos;
				}
			}
		}		
	}

	public override void ProcessClicked(UiItem item){		
		if(item == mUpBtn){
			Scroll(1.0f);
		}
		else if(item == mDnBtn){
			Scroll(-1.0f);
		}
	}
	
	// retuns calculated rect for the idx'th item //
	private Rect GetItemRect(int idx){
		float fx,fy;
		int	  r,c;
		
		// With _IsRow, items fill _NumRowOrCol down y before moving along x; with 3 per line, idx
		// 7 is at x = 2*width and y = 1*height, minus the scroll offset.
		if(_IsRow){
			r = idx/_NumRowOrCol;
			c = idx%_NumRowOrCol;
		}else{
			r = idx%_NumRowOrCol;
			c = idx/_NumRowOrCol;		
		}
		fx = r*_ItemRect.width - mScrollPos.x;
		fy = c*_ItemRect.height - mScrollPos.y;
		return new Rect(fx, fy, _ItemRect.width,_ItemRect.height);
	}
	
	public Rect GetMenuItemRect(int idx){
		Rect itemrect = GetItemRect(idx);
		itemrect.x+=mRect.x;
		itemrect.y+=mRect.y;
		return itemrect;
	}
		
	/// <summary>
	/// Runs the per-frame update for the items inside the visible area, hides the ones outside it,
	/// and sets the scroll buttons from what is hidden.
	/// </summary>
	public virtual void MenuUpdate(){
		if(!_Visible){
			return;
		}
		mClickedItem=null;
		mMouseOverItem=null;
		
		Rect lcl_rect = new Rect(0,0,0,0);
		float ofsx,ofsy;
		Vector2 ofs = new Vector2(0,0);
		int lcl_clickedidx=-1, idx;
		bool vis1 =false;
		bool vis2 =false;
		bool viswas =false;
		idx = -1;
		foreach( UiItem item in mItems){
			++idx;
			lcl_rect = GetItemRect(idx);
			//after menu rect update we have to update item positions
			//only if it's inside the rect
			if(RectCollides(mRect.width,mRect.height,lcl_rect)){
				mItems[idx].Set3DItemVisibilityRecursive(true, false);
				
				ofs = item.GetPosition();
				ofsx = ofs.x; ofsy = ofs.y;
				// The item position is used as an offset from the centre of its grid cell. It is
				// replaced only for Update and then restored, so the stored position keeps being
				// an offset.
				float posx = lcl_rect.x + lcl_rect.width*.5f + ofs.x+mRect.x;
				float posy = lcl_rect.y + lcl_rect.height*.5f + ofs.y+mRect.y;
				item.SetPosition((int)posx, (int)posy);
				item.Update();
				item.SetPosition(ofsx, ofsy);
				// if user clicked on an item, which one did they click on?
				if(mClickedItem!=null && mClickedItem == item){
					mClickedItem = item;
					lcl_clickedidx=idx;
				}
				viswas = true;
			}else{
				item.Set3DItemVisibilityRecursive(false, false);
				// vis1 means an item before the visible block is hidden, so the up button is
				// enabled; vis2 means an item after it is hidden, so the down button is enabled.
				if(viswas){
					vis2=true;
				}else{
					vis1 = true;
				}
			}
		}
	
		// Show or Hide Scroll Buttons depending on what we gotta show
		
		if(!vis1 && !vis2){
			if(mUpBtn!=null){
				mUpBtn.SetVisibility(false);
			}
			if(mDnBtn!=null){
				mDnBtn.SetVisibility(false);
			}
		}else{
			if(mUpBtn!=null){
				mUpBtn.SetVisibility(true);
				if(vis1){
					mUpBtn.Enable();
				}else{
					mUpBtn.Disable();
				}
			}
			if(mDnBtn!=null){
				mDnBtn.SetVisibility(true);
				if(vis2){
					mDnBtn.Enable();
				}else{
					mDnBtn.Disable();
				}
			}			
		}
		
		// Fire events up to parent interface
		if(mMouseOverItem != null){
			mParentInterface.SetMouseOverItem(mMouseOverItem);
		}

		if(mClickedItem != null){
			mParentInterface.SetClickedItem(mClickedItem);
			if(lcl_clickedidx>=0){
				ProcessSelected(mClickedItem,lcl_clickedidx);
			}
		}
	}

	public override bool RemoveItem(UiItem item){
		// The selection is cleared first, so a removed item is never drawn as selected.
		if(item==mSelectedItem){
			mSelectedItem = null;
		}
		bool ret = base.RemoveItem(item);
		if(ret){
			// we have to scroll up if we don't have anything to show at current position
			int topidx = GetTopItemIdx();
			int numitems = GetNumItems();
			// If the removal left the top row empty, the menu scrolls back one step.
			if(topidx>=numitems){
				Scroll(1.0f);			
			}
		}
		return ret;
	}

	private void RenderClickSkin(UiItem item, Rect itemrect){
		if(_ClickSkin){
			GUI.skin = _ClickSkin;
			Rect lcl_skinrect;
			if(_ClickSkinRect.width>0){
				lcl_skinrect = new Rect(_ClickSkinRect.x+itemrect.x,_ClickSkinRect.y+itemrect.y,_ClickSkinRect.width,_ClickSkinRect.height);
			}else{
				lcl_skinrect = itemrect;
			}
			lcl_skinrect.x+=mRect.x;
			lcl_skinrect.y+=mRect.y;
			// The disabled state applies only to this one button; GUI.enabled is set back right
			// after it.
			if((item.IsInteractive() && item.IsDisabled()) || (_Disabled && (!_NotInteractive)))
			{
				GUI.enabled = false;
			}	
			if(GUI.Button(lcl_skinrect,new GUIContent("",item.GetToolTipText()))){}
			 GUI.enabled = true;
		}
	}

	public override void OnGUI(){}		
	public override void Update(){}
	
	/// <summary>
	/// mRendered is set even when the menu is hidden or has no parent, so it records that the call
	/// happened, not that something was drawn.
	/// </summary>
	public virtual void MenuOnGUI(){
		mRendered = true;
		if(mParentInterface==null || !_Visible) return;
		
		GUI.contentColor=Color.white;
		GUI.backgroundColor=Color.white;
		if(_Background!=null){
			GUI.skin = null;
			GUI.DrawTexture(mBkRect,_Background);
		}
		
		Rect lcl_rect = new Rect(0,0,0,0);
		float ofsx,ofsy;
		Vector2 ofs = new Vector2(0,0);
		Rect lcl_hlrect = new Rect(0,0,0,0);
		int idx=-1;
		foreach( UiItem item in mItems){
			++idx;
			lcl_rect = GetItemRect(idx);
			//after menu rect update we have to update item positions
			//only if it's inside the rect
			if(RectCollides(mRect.width,mRect.height,lcl_rect)){
				if(_ClickSkinAsBkg){
					RenderClickSkin(item,lcl_rect);
				}
				// record vector offset
				ofs = item.GetPosition();
				ofsx = ofs.x; ofsy = ofs.y;
				// Change the offset to the real one
				float posx = lcl_rect.x + lcl_rect.width*.5f + ofs.x+mRect.x;
				float posy = lcl_rect.y + lcl_rect.height*.5f + ofs.y+mRect.y;
				// Same temporary repositioning as in MenuUpdate: the item is drawn at its cell
				// centre, then its offset is restored.
				item.SetPosition((int)posx, (int)posy);
				// Render it
				item.OnGUI();
				// restore original offset so we don't mess with the physical position of the item
				item.SetPosition(ofsx, ofsy);
				if(!_ClickSkinAsBkg){
					RenderClickSkin(item,lcl_rect);
				}

				// Render Highlight or Selected Textures
				if(_HighlightTexture != null && mMouseOverItem!=null && mMouseOverItem == item && (!item.IsDisabled()) && (!_NotInteractive)){
					if(_HighlightSelectedRect.width>0){
						lcl_hlrect = new Rect(_HighlightSelectedRect.x+lcl_rect.x, _HighlightSelectedRect.y+lcl_rect.y, _HighlightSelectedRect.width, _HighlightSelectedRect.height);
					}else{
						lcl_hlrect = lcl_rect;
					}
					lcl_hlrect.x+=mRect.x;
					lcl_hlrect.y+=mRect.y;
					GUI.DrawTexture(lcl_hlrect,_HighlightTexture);
				}
				else if(_SelectedTexture != null && mSelectedItem!=null && mSelectedItem == item){
					if(_HighlightSelectedRect.width>0){
						lcl_hlrect = new Rect(_HighlightSelectedRect.x+lcl_rect.x, _HighlightSelectedRect.y+lcl_rect.y, _HighlightSelectedRect.width, _HighlightSelectedRect.height);
					}else{
						lcl_hlrect = lcl_rect;
					}
					lcl_hlrect.x+=mRect.x;
					lcl_hlrect.y+=mRect.y;
					GUI.DrawTexture(lcl_hlrect,_SelectedTexture);
				}
			}
		}
	}
		
}
