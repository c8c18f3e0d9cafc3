/*
 * Runs a decorating mode for one build spot. Enable hides the avatar, pet and toolbar, aims a
 * dedicated camera using a camera-table row, reads the spot's page buttons and child spot names
 * from a build table, and fills the menu from inventory. Choosing a menu item takes one from
 * inventory and makes it the drag object: a cursor icon on the music page, otherwise an
 * instantiated GameObject that Update moves under the pointer. Clicking a spot either places what
 * is held or picks up what the spot holds, while a release elsewhere returns the held item to
 * inventory. Disable undoes Enable, and saves and checks tasks only if mSomethingChanged was set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UiBuildMode : UiInterface 
{
	/// <summary>
	/// Static, so any code can read it; it is cleared in Awake and Disable and set only when Enable
	/// runs to its end.
	/// </summary>
	public static bool pBuildModeActive = false;
	public GameObject _BuildSpot;
	public GameObject _Camera;
	public TextAsset _TbTutBuild;
	public AudioClip _SndBuildOpen;
	public AudioClip _SndBuildReturn;
	public AudioClip _SndBuildPlaceImage;
	public AudioClip _SndBuildPlaceObject;
	public AudioClip[] _SndHelpMusic;
	public AudioClip[] _SndHelpDecor;
	
	private string[] mButtons;
	private string[] mSpotNames;
	private Dictionary<string, GameObject> mSpots;
	private DecorManager mDecorManager = null;
	private UiBuildModeMenu mBuildModeMenu;
	
	//controls
	private UiItem mCurrentItem = null;
	/// <summary>
	/// Holds either an instantiated GameObject or a music UiItem icon, told apart by exact
	/// GetType() checks; null means nothing is held.
	/// </summary>
	private System.Object mDragObject = null;
	/// <summary>
	/// Camera-to-first-spot distance measured in Enable, used as the screen-to-world depth so a
	/// dragged object hovers about as far away as the spots.
	/// </summary>
	private float mDragDistance;
	/// <summary>
	/// Static, so it outlives a single instance; set on any placement or pickup, then consumed and
	/// cleared by Disable.
	/// </summary>
	private static bool mSomethingChanged;
	
	/// <summary>
	/// Position in the help clip list for the current page; SetPage resets it to zero.
	/// </summary>
	private int mHelpIndex;
	private int mNumImageRecieved;
	private int mCurImageIdx;
	private int mNumImageEachBatch = 3;
	
	public override void Awake() {
		base.Awake();
		pBuildModeActive = false;
		mBuildModeMenu = (UiBuildModeMenu)GetComponent("UiBuildModeMenu");
	}
	
	public override void Update() {
		base.Update();
		
		// Set non-interactive by Enable while some spot is not ready; each frame every spot is
		// looked up by name until all report pIsReady, then input resumes and spot clickability is
		// reset.
		if(_NotInteractive) {
			int remaining = 0;
			for(int i = 0; i < mSpotNames.Length; i++) {
				GameObject go = GameObject.Find(mSpotNames[i]);
				ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
				if(!data.pIsReady) remaining++;
			}
			if(remaining == 0) {
				SetInteractive(true);
				SetSpotsActive(false);
			}
		}//end if !isInteractive
	
		// Only GameObjects are moved here, because the music icon already follows the cursor
		// through AttachToCursor.
		if(mDragObject != null && mDragObject.GetType().Equals(typeof(GameObject))) {
			GameObject obj = (GameObject)mDragObject;
	
			// With mDragDistance 5, the object lands on the point 5 units from the camera along
			// the ray under the pointer.
			Vector3 touchPos = Input.mousePosition;
			touchPos.z = mDragDistance;
			touchPos = _Camera.camera.ScreenToWorldPoint(touchPos);
			obj.transform.position = touchPos;
		}//end if dragObject
		
		// A release in a frame where this interface did not process a click counts as a drop on
		// nothing, so the held item goes back to inventory at index 0.
		if(Input.GetMouseButtonUp(0) && mClickProcessedFrame != Time.frameCount) {
			DeleteDragObject(true,0);
		}
	}//end Update

	public void LateUpdate() {}
	
	public override void ProcessClicked(UiItem item) {
		// A click on one of this interface's own items first returns any held item to inventory.
		if(item.mInterface == (UiInterface)this) {
			DeleteDragObject(true,0);
		}
		
		switch (item.GetName()) {
		case "BtnBmBack":
			Disable();
			break;
		case "BtnBmHelp":
			PlayHelp();
			break;
		case "BtnBmDecor":
			SetPage(item);
			break;
		case "BtnBmMusic":
			SetPage(item);
			break;
		default:
			break;
		}
		
		base.ProcessClicked(item);
		// Marking the input processed and resetting axes keeps this same press from also being
		// read as a drop in Update.
		MarkInputProcessed();
		Input.ResetInputAxes();
	}//end ProcessInput
	
	public void Enable() {
		AvAvatar.pObject.SetActiveRecursively(false);
		AvAvatar.pState = AvAvatarState.SITTING;
		AvAvatar.pAvatarCam.active = false;
		
		PsPet.HideCurrentPet(true);
		
		ObClickable.pGlobalActive = false;
	
		UiInterface tb = (UiInterface)gameObject.GetComponent("UiToolbar");
		tb.enabled = false;
		
		_Camera.active = true;
		SetCamera(_Camera.camera);
		
		GameObject managerObj = GameObject.Find("PfDecorManager");
		if(managerObj != null) {
			mDecorManager = (managerObj.GetComponent(typeof(DecorManager))) as DecorManager;
		}
		
		// The parent's CoCommonLevel supplies the raw bytes of both the camera and build tables.
		CoCommonLevel main = (CoCommonLevel)transform.parent.GetComponent("CoCommonLevel");
		
		Dictionary<string,UtTable> tableLib = new Dictionary<string,UtTable>();
		
		Debug.Log("+++++++++++++++++++++++++++++++++++++++ Parsing Camera Table!!");
		UtDataIO.TableCollectionResAssign(main._CameraTable.bytes,tableLib);
		
		UtTable table = tableLib["tnCameraSettings"];
		int obIdx = table.GetFieldIndex("tfObject");
		int offsetIdx = table.GetFieldIndex("tfBuildOffset");
		int atIdx = table.GetFieldIndex("tfOrientationAt");
		int upIdx = table.GetFieldIndex("tfOrientationUp");
		
		int i = 0;
		string myOb;
		// Linear search for the row whose tfObject equals the build spot's name; when nothing
		// matches, i ends equal to the record count.
		for (; i < table.GetRecordCount(); i++) {
			myOb = table.GetValue<string>(obIdx,i);
			if (myOb == _BuildSpot.name) { 
				break;
			}//end if found
		}//end for i
		
		// Without a matching row, this logs and stops, and nothing after this line runs.
		if (i == table.GetRecordCount()) {
			Debug.LogError(">>>>>>>>>> object not found in Camera Settings: " + _BuildSpot.name);
			return;
		}
		
		Vector3 offset = table.GetValue<Vector3>(offsetIdx, i);
		Vector3 at = table.GetValue<Vector3>(atIdx, i);
		Vector3 up = table.GetValue<Vector3>(upIdx, i);
		// 0.3048 metres per foot: an offset of (0, 10, 20) becomes (0, 3.048, 6.096).
		offset = offset * 0.3048f; //convert from feet to meters
		
		// Offset, look direction and up vector are in the spot's local frame; TransformDirection
		// rotates them into world space so the view follows the spot's orientation.
		_Camera.transform.position = _BuildSpot.transform.position + _BuildSpot.transform.TransformDirection(offset);
		_Camera.transform.LookAt(_Camera.transform.position + _BuildSpot.transform.TransformDirection(at), _BuildSpot.transform.TransformDirection(up));
		
		// The dictionary is reused for the build table's collection.
		tableLib.Clear();
		Debug.Log("+++++++++++++++++++++++++++++++++++++++ Parsing Build Table!!");
		UtDataIO.TableCollectionResAssign(main._BuildTable.bytes,tableLib);
		
		table = tableLib["tnBuildSpots"];
		int nameIdx = table.GetFieldIndex("tfBuildObject");
		int catIdx = table.GetFieldIndex("tfCategory");
		int spotsIdx = table.GetFieldIndex("tfBuildSpot");
		
		i = 0;
		string myMode;
		for (; i < table.GetRecordCount(); i++) {
			myMode = table.GetValue<string>(nameIdx,i);
			if (myMode == _BuildSpot.name) { 
				break;
			}//end if found
		}//end for i
		
		if (i == table.GetRecordCount()) {
			Debug.LogError(">>>>>>>>>> object not found in Build Spots: " + _BuildSpot.name);
			return;
		}
		
		int offset2 = i;
		
		// The category cell holds an array of button names laid out 140 pixels apart, so buttons
		// 0, 1 and 2 sit at x = 28, 168 and 308, y = 6.
		mButtons = table.GetArray<string>(catIdx,offset2);
		for (i = 0; i < mButtons.Length; i++) {
			UiItem bi = FindItem(mButtons[i]);
			bi.SetVisibility(true);
			bi.SetPosition(28 + 140 * i,6);
		}
		
		int remaining = 0;
		mSpotNames = table.GetArray<string>(spotsIdx,offset2);
		mSpots = new Dictionary<string, GameObject>();
		// Each spot is found by name and its clickable is detached from global activation, no
		// longer walks the avatar over, and gets this object as its message target, whose OnClick
		// receives the clicked spot.
		for (i = 0; i < mSpotNames.Length; i++) {
			GameObject go = GameObject.Find(mSpotNames[i]);
			mSpots[go.name] = go;
			ObClickable click = (ObClickable)go.GetComponent("ObClickable");
			click._UseGlobalActive = false;
			click._AvatarWalkTo = false;
			click._MessageObject = gameObject;
			click._Active = false;
			
			ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
			if(!data.pIsReady) remaining++;
			
			// Only the first spot's distance from the camera is measured, and it serves every
			// later drag.
			if(i == 0) {
				offset = go.transform.position - _Camera.transform.position;
				mDragDistance = offset.magnitude;
			}
		}//end for i
		
		// The first category button becomes the opening page.
		SetPage(FindItem(mButtons[0]));
		
		// If any spot is still loading, input waits for Update's polling; otherwise empty spots
		// are made unclickable at once.
		if(remaining > 0) {
			SetInteractive(false);
		} else {
			SetSpotsActive(false);
		}
		
		mHelpIndex = 0;
		
		if(_SndBuildOpen) {
			SnChannel.Play(_SndBuildOpen, "SFX_Pool", 0, true);
		}
		
		MarkInputProcessed();
		Input.ResetInputAxes();
		pBuildModeActive = true;
	}//end Enable
	
	
	/// <summary>
	/// Reverses Enable; mCurrentItem, mButtons and mSpotNames must already be set by a completed
	/// Enable.
	/// </summary>
	void Disable() {
		mDecorManager = null;
	
		mCurrentItem.Enable();
		mCurrentItem = null;
		mBuildModeMenu.ClearItems();
		
		int i;
		for (i = 0; i < mButtons.Length; i++) {
			UiItem bi = FindItem(mButtons[i]);
			bi.SetVisibility(false);
		}
		
		for(i = 0; i < mSpotNames.Length; i++) {
			GameObject go = mSpots[mSpotNames[i]];
			ObClickable click = (ObClickable)go.GetComponent("ObClickable");
			click._UseGlobalActive = true;
			click._Active = true;
			click._AvatarWalkTo = true;
			click._MessageObject = null;
		}//end for i
		
		enabled = false;
		
		UiInterface tb = (UiInterface)gameObject.GetComponent("UiToolbar");
		tb.enabled = true;
	
		AvAvatar.SetActive(true);
		AvAvatar.pState = AvAvatarState.IDLE;
		_Camera.active = false;
		
		PsPet.HideCurrentPet(false);
		TutorialManager.StopTutorials();
		
		// Scene and inventory are saved, and tasks are checked with a reward, only when something
		// was placed or picked up this session.
		if(mSomethingChanged) {
			SceneData.Save();
			InventoryData.Save();
			CheckForTaskCompletion(true);
			mSomethingChanged = false;
		}
		
		pBuildModeActive = false;
	}//end Disable
	
	/// <summary>
	/// Re-enables the previous page button and clears the menu, then disables the new button so it
	/// can't be pressed again; decor lists inventory categories 1 and 6, music lists category 2,
	/// and other buttons add nothing.
	/// </summary>
	public void SetPage(UiItem inButton) {
		if (mCurrentItem != null) {
			mCurrentItem.Enable();
			mBuildModeMenu.ClearItems();
		}
		mCurrentItem = inButton;
		mCurrentItem.Disable();
		mHelpIndex = 0;
	
		switch (inButton.GetName()) {
		case "BtnBmDecor":
			AddItems(1);
			AddItems(6);
			break;
		case "BtnBmMusic":
			AddItems(2);
			break;
		}//end switch BmCurrentButton
		
		// Asks the menu to recompute its visible range on its next GUI pass, since its contents
		// changed.
		mBuildModeMenu.mNeedPageCheck = true;
		
		mBuildModeMenu.SetVisibility(true);
	
		StartTutorial(mCurrentItem.GetName());
	}//end SetPage
	
	void AddItems(int category) {
		Debug.Log("UiBuildMode -- Adding items from category: " + category);
		// A null result adds nothing; each item is appended to the end of the menu (index -1).
		InventoryDataItem[] items = InventoryData.GetItems(category);
		if(items != null) {
			foreach(InventoryDataItem data in items) {
				AddDecorItem(new InventoryItemData(data.Name, data.Quantity, true),-1);
			}
		}
	}//end AddItems
	
	/// <summary>
	/// Message sent by a spot's clickable: with an item held it is placed on the spot, and with
	/// empty hands the spot's contents are picked up.
	/// </summary>
	void OnClick(GameObject go) {
		
		if(mDragObject != null) {
			UseDragObject(go);
		} else {
			GetDragObject(go);
		}
	}//end OnClick
	
	public void Selected(UiItem item, int index) {
		if(mDragObject != null) {
			// Clicking the menu while holding something returns it to inventory at the clicked
			// index.
			DeleteDragObject(true, index);
		} else {
		
			InventoryItemData ud = (InventoryItemData)item.GetUserData();
			
			// Outside the seeds page, one unit is taken from inventory: RemoveItem returning 0
			// drops the menu entry, otherwise its shown count goes down by one; on the seeds page
			// inventory is untouched.
			if (mCurrentItem.GetName() != "BtnBmSeeds") {
				if(InventoryData.RemoveItem(ud._PrefabFullName) == 0) {
					mBuildModeMenu.RemoveItem(item);
				} else {
					ud._Quantity--;
					ud.SetQuantity();
				}
				mBuildModeMenu.mNeedPageCheck = true;
			}
			
			CreateDragObject(ud.pDecorItem);
			
			MarkInputProcessed();
			Input.ResetInputAxes();
			
			// While something is held, empty spots become clickable as drop targets.
			SetSpotsActive(true);
		}
	}//end Selected
	
	public void Scrolled() {
		return;
	}//end Scrolled
	
	public void CreateDragObject(DecorManager.DecorItem inItemData) {
		if(inItemData != null) {
			if (mCurrentItem.GetName() == "BtnBmMusic") {
				if(inItemData._Icon != null) {
				
					// The icon is drawn at the pointer and offset by half its size, so a 64×64
					// icon sits at (-32, -32) and is centred on the cursor; it is made
					// non-interactive.
					UiItem myDragObject = AddItem(inItemData._Icon, (int)Input.mousePosition.x, (int)Input.mousePosition.y, 50);
					myDragObject.SetName(inItemData._Name);
					myDragObject.SetInteractive(false);
					myDragObject.AttachToCursor(inItemData._Icon.width * -0.5f, inItemData._Icon.height * -0.5f);
					
					mDragObject = myDragObject;
				
				} else {		
					Debug.LogError("ERROR: CreateDragObject - No icon defined for decor item: " + inItemData._Name);
				}
			
			} else {	
				if(inItemData._Object != null) {
					mDragObject = Instantiate(inItemData._Object) as GameObject;
					GameObject obj = (GameObject)mDragObject;
					// Renaming drops the "(Clone)" suffix Instantiate adds, so inventory lookups
					// by name in DeleteDragObject and the task checks find the item.
					obj.name = inItemData._Name;
					obj.transform.rotation = _BuildSpot.transform.rotation;
				} else {
					Debug.LogError("ERROR: CreateDragObject - No prefab defined for decor item: " + inItemData._Name);
				}
			}
		} else {
			Debug.LogError("ERROR: CreateDragObject - Decor item is null!");
		}
	}//end CreateDragObject
	
	public void CreateDragObject(string inItemName) {
		if(mDecorManager != null) {
			// Resolves the name through the DecorManager found in Enable.
			DecorManager.DecorItem itemData = mDecorManager.GetItem(inItemName);
			if(itemData != null) {
				CreateDragObject(itemData);
			} else {
				Debug.LogError("ERROR: CreateDragObject - Failed to find decor item: " + inItemName);
			}
		} else {
			Debug.LogError("ERROR: CreateDragObject - No decor manager defined!!");
		}
	}//end CreateDragObject
	
	/// <summary>
	/// The index says where the returned item is reinserted in both the menu and the inventory.
	/// </summary>
	public void DeleteDragObject(bool addToInv, int index) {
		if (mDragObject == null) {
			return;
		}
		
		GameObject obj = null;
		UiItem myDragObj = null;
		string myName = "";
		
		if(mDragObject.GetType().Equals(typeof(GameObject))) {
			obj = (GameObject)mDragObject;
			myName = obj.name;
		} else {
			myDragObj = (UiItem)mDragObject;
			myName = myDragObj.GetName();
		}//end if/else
		
		if(addToInv) {
			int category = InventoryData.GetCategory(myName);
			int subcategory = InventoryData.GetSubCategory(myName);
			// Items return unless in category 8; category 8 items return only in subcategory 13
			// while the plants page is open.
			if(category != 8 || ((subcategory == 13) && mCurrentItem.GetName() == "BtnBmPlants")) {
			
				int i=InventoryData.FindItem(myName);
				//Remove first to set correct quantity
				if(i != -1) {
					mBuildModeMenu.RemoveItem(mBuildModeMenu.FindItemAt(i));
				}
				// The shown count is GetQuantity + 1, read before AddItemAt puts the item back, so
				// an item held twice shows 3.
				AddDecorItem(new InventoryItemData(myName, InventoryData.GetQuantity(myName)+1, true), index);
				InventoryData.AddItemAt(myName, index);
				mBuildModeMenu.mNeedPageCheck = true;
			}
		}//end if add
		
		// With nothing held, empty spots go back to unclickable.
		SetSpotsActive(false);
		if(obj != null) {
			Destroy(obj);
		} else if (myDragObj != null) {		// music icon being deleted
			RemoveItem(myDragObj);
		}
		mDragObject = null;
		
		if(_SndBuildReturn) {
			SnChannel.Play(_SndBuildReturn, "SFX_Pool", 0, true);
		}
	}//end DeleteDragObject
	
	public void UseDragObject(GameObject go) {
		ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
		if(mDragObject.GetType().Equals(typeof(GameObject))) {
			GameObject obj = (GameObject) mDragObject;
			GameObject oldobj = (GameObject) data.pObject;
	
			mSomethingChanged = true;
			
			// The object takes the spot's pose, and its scale is multiplied by the spot's: (1,1,1)
			// on a (2,2,2) spot becomes (2,2,2); GetDragObject divides this back out.
			obj.transform.position = go.transform.position;
			obj.transform.rotation = go.transform.rotation;
			obj.transform.localScale = Vector3.Scale(obj.transform.localScale,go.transform.localScale);
			SceneData.AddBuildSpot(go.name, obj.name);
			
			data.pObject = obj;
			mDragObject = null;
	
			// A GameObject already on the spot is swapped into the hand and immediately returned
			// to inventory.
			if(oldobj != null) {
				mDragObject = oldobj;
				DeleteDragObject(true, 0);
			}
		} else if(mDragObject.GetType().Equals(typeof(UiItem))) {
			UiItem uiobj = (UiItem) mDragObject;
			if (mCurrentItem.GetName() == "BtnBmMusic") {		// Place Jukebox
				// A spot may hold an item name or a placed GameObject; a GameObject is returned to
				// inventory once the music is placed.
				string oldMusic = data.pObject as string;
				GameObject oldObj = data.pObject as GameObject;
			
				// The spot stores the music item's name as a string in pObject, not an object.
				SceneData.AddBuildSpot(go.name, uiobj.GetName());
				data.pObject = uiobj.GetName();
				RemoveItem(uiobj);
				if(oldObj != null) {
					mDragObject = oldObj;
					DeleteDragObject(true, 0);
				}
				if(oldMusic != null) {
					int i=InventoryData.FindItem(oldMusic);
					//Remove first to set correct quantity
					if(i != -1) {
						mBuildModeMenu.RemoveItem(mBuildModeMenu.FindItemAt(i));
					}
					AddDecorItem(new InventoryItemData(oldMusic, InventoryData.GetQuantity(oldMusic)+1, true), 0);
					InventoryData.AddItemAt(oldMusic, 0);
					mBuildModeMenu.mNeedPageCheck = true;
				}
			}
			mDragObject = null;
			mSomethingChanged = true;
		}//end if GameObject/UiItem
		
		if(_SndBuildPlaceObject) {
			SnChannel.Play(_SndBuildPlaceObject, "SFX_Pool", 0, false);
		}
	}//end UseDragObject
	
	public void GetDragObject(GameObject go) {
		ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
		// Empty spots ignore the click.
		if(data.pObject != null) {
			mSomethingChanged = true;
		
			if(data.pObject.GetType().Equals(typeof(GameObject))) {
				GameObject obj = (GameObject) data.pObject;
				Vector3 rescale = Vector3.one;
				// Undoes the scale applied in UseDragObject: a (2,2,2) object on a (2,2,2) spot
				// goes back to (1,1,1).
				rescale.x = rescale.x / go.transform.localScale.x;
				rescale.y = rescale.y / go.transform.localScale.y;
				rescale.z = rescale.z / go.transform.localScale.z;
				obj.transform.localScale = Vector3.Scale(obj.transform.localScale, rescale);
				mDragObject = obj;
				
				int category = InventoryData.GetCategory(obj.name);
				int subcategory;
				// Picking up a category 8 item switches pages: subcategory 2 opens the seeds page,
				// any other opens the plants page.
				if(category == 8) {
					subcategory = InventoryData.GetSubCategory(obj.name);
					if(subcategory == 2) {
						if (mCurrentItem.GetName() != "BtnBmSeeds") {
							SetPage(FindItem("BtnBmSeeds"));
						}
					} else {
						if (mCurrentItem.GetName() != "BtnBmPlants") {
							SetPage(FindItem("BtnBmPlants"));
						}
					}//end if/else subcategory==2
				}//end if category==8
			} else if(data.pObject.GetType().Equals(typeof(string))) {
				// A stored music name is rebuilt into a cursor icon through the decor manager.
				CreateDragObject((string)data.pObject);
			}
		
			data.pObject = null;
			// Clears both the spot's runtime content and its saved scene entry.
			SceneData.RemoveBuildSpot(go.name);
			
			MarkInputProcessed();
			Input.ResetInputAxes();
			SetSpotsActive(true);
		}//end if data.object != null
	}//end GetDragObject
	
	void SetSpotsActive(bool inActive) {
		for(int i = 0; i < mSpotNames.Length; i++) {
			GameObject go = mSpots[mSpotNames[i]];
			ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
			ObClickable click = (ObClickable)go.GetComponent("ObClickable");
			// Occupied spots always stay clickable so they can be picked up; empty ones follow
			// inActive, which is true only while something is held.
			if(data.pObject == null) {
				click._Active = inActive;
			} else {
				click._Active = true;
			}
		}//end for i
	}//end SetSpotsActive
	
	void CheckForTaskCompletion(bool giveTaskReward)
	{
		for(int i = 0; i < mSpotNames.Length; i++)
		{
			GameObject go = mSpots[mSpotNames[i]];
			ObBuildSpot data = (ObBuildSpot)go.GetComponent("ObBuildSpot");
			if(data.pObject != null)
			{
				// Each occupied spot reports a Build task for its exact item, plus GenericPlant
				// for category 8 subcategory 13, or GenericDecor otherwise.
				TaskManager.CheckForTaskCompletion("Build", data.pObjectName, go.name, 1u);
				
				if ((InventoryData.GetCategory(data.pObjectName) == 8) && (InventoryData.GetSubCategory(data.pObjectName) == 13))
				{
					TaskManager.CheckForTaskCompletion("Build", "GenericPlant", go.name, 1u);
				}
				else
				{
					TaskManager.CheckForTaskCompletion("Build", "GenericDecor", go.name, 1u);
				}
			}
		}
		
		if (giveTaskReward == true)
			TaskManager.GiveTaskReward();
	}
	
	void PlayHelp() {
		AudioClip snd = null;
		switch (mCurrentItem.GetName()) {
		case "BtnBmDecor":
			// Each press plays the next clip and wraps to the first; the index is shared by both
			// pages and reset whenever a page is set.
			snd = _SndHelpDecor[mHelpIndex];
			// With three clips, presses play indexes 0, 1, 2, 0 and so on.
			mHelpIndex = (mHelpIndex + 1)%_SndHelpDecor.Length;
			break;
		case "BtnBmMusic":
			snd = _SndHelpMusic[mHelpIndex];
			mHelpIndex = (mHelpIndex + 1)%_SndHelpMusic.Length;
			break;
		default:
			break;
		}//end switch CurrentItemName
		
		SnChannel.Play(snd, "VO_Pool", 0, true);
	}//end PlayHelp
	
	/// <summary>
	/// Returns the tutorial manager's result for decor or music, and false for any other page.
	/// </summary>
	bool StartTutorial(string inItemName) {
		switch(inItemName) {
		case "BtnBmDecor":
			return TutorialManager.StartTutorial(_TbTutBuild, "tnDecorBox", true, 12u, null);
		case "BtnBmMusic":
			return TutorialManager.StartTutorial(_TbTutBuild, "tnJukeBoxIntro", true, 12u, null);
		default:
			break;
		}//end switch itemName
		return false;
	}//end StartTutorial
	
	public void AddDecorItem(InventoryItemData ud, int inIndex) {
		UiItem myItem;
		
		// Each menu entry is a 64×64 non-interactive item carrying ud as user data.
		Rect userTemplateRect = new Rect(0.0f, 0.0f, 64.0f, 64.0f);	
		myItem = new UiItem(userTemplateRect, 1);
		myItem.SetCenterReg(true);
		myItem.SetVisibility(true);
		myItem.SetPosition(0,0);
		myItem.SetUserData(ud);
		myItem.SetInteractive(false);
		
		// The quantity label is copied from the QuantityTemplate item and kept on ud so its count
		// can be updated later.
		ud._TextItem = (UiText)DuplicateItem("QuantityTemplate");
		ud._TextItem.SetVisibility(true);
		
		GUISkin mySkin = ud._TextItem.GetSkin();
		GUIStyle myStyle = mySkin.GetStyle("Button");
		// Changes the Button style inside the label's skin, so this right alignment reaches
		// whatever else draws with that style.
		myStyle.alignment = TextAnchor.UpperRight;
		
		// -1 appends to the end, and any other value inserts at that menu position.
		if(inIndex == -1) {
			mBuildModeMenu.AddItem(myItem);
		} else {
			mBuildModeMenu.InsertItemAt(myItem, inIndex);
		}
		
		// Runs after the entry is in the menu, filling ud from the DecorManager set in Enable.
		ud.ReadDataFromManager(mDecorManager);
	}//end AddDecorItem
}//end UiBuildMode
