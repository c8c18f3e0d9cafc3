/*
 * Runs the pet house scene, where the player browses a paged rack of pets, moves one onto a bench
 * and picks its name. Initialize builds one clickable slot per attach bone and the name tables,
 * and Update then starts data loading once. The loaded-data callbacks queue accessory bundles and
 * load the pet kit table. When AllBundlesLoaded runs, it reconciles saved records, shows the first
 * page and benches the owned pet. Picks, renames and the exit all work on shared _PetDataList
 * entries through mCurSelectedIdx, and leaving saves changed entries before loading Petland.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UiPetHouseMain : UiInterface
{
	private bool mDataInitialzed = false;
	public TextAsset _TutorialTextAsset;
	/// <summary>
	/// Caps how many entries are shown and clickable. Initialize overwrites it with the product's
	/// unlocked count when product data is ready.
	/// </summary>
	public int _NumPetUnlocked = 8;
	private PetDataPet mCurrentPetdata;
	private PetData mAdoptedPets;
	
	/// <summary>
	/// Rack slot i on page p shows entry p * mNumPerPage + i.
	/// </summary>
	public PSPetData[] _PetDataList;
	
	public PhSoundFXList _UISoundFXs;
	
	/// <summary>
	/// One rack slot per bone name, so the array length sets the page size.
	/// </summary>
	public string[] _AttachBoneNames;
	public string _BenchBoneName;
	
	public void PlayVO(AudioClip clip)
	{
		SnChannel.Play(clip, "VO_Pool", true, this.gameObject);
		this.PauseToolTipTimer(true);
	}
	
	public void PlayFX(AudioClip clip)
	{
		SnChannel.Play(clip, "SFX_Pool", false, null);
	}
	
	/// <summary>
	/// Treats null and empty as equal, so a missing accessory matches an empty one: (null, "")
	/// gives false, while ("", "x") gives true.
	/// </summary>
	public bool CheckStringNotEqual(string s1, string s2)
	{
		if (s1 == s2)
			return false;
		
		if (s1 != null && s1.Length == 0 &&
			s2 == null)
			return false;
		
		if (s2 != null && s2.Length == 0 &&
			s1 == null)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// If the owned pet matches a list entry, any differing hat is copied into that entry and
	/// saved. When that entry is on the shown page, its rack instance moves to the bench and gets
	/// the new hat if one changed. Otherwise a fresh instance is built for the bench. The load
	/// screen, visibility, tutorial and music steps run even when no pet matches.
	/// </summary>
	public void ProcessCurPet(PetDataPet pd)
	{
		if (pd.Geometry.Length > 0)
		{
			// Both indices start equal so FinishExitScene can tell whether the player switched
			// pets.
			int selIdx = this.FindPetMatch(pd);
			this.mCurSelectedIdx = selIdx;
			this.mCurSelectedIdxOld = selIdx;
			if (this.mCurSelectedIdx >= 0)
			{
				bool dirty = false;
			
				if (this.CheckStringNotEqual(pd.AccessoryGeometry, this._PetDataList[this.mCurSelectedIdx]._HatPfResName) ||
					this.CheckStringNotEqual(pd.AccessoryTexture, this._PetDataList[this.mCurSelectedIdx]._HatTexResName))
				{
					this._PetDataList[this.mCurSelectedIdx].SetAdoptedData("", 
						pd.AccessoryGeometry, pd.AccessoryTexture);
						
					this._PetDataList[this.mCurSelectedIdx].LoadHatResource();
					this._PetDataList[this.mCurSelectedIdx].Save(this.mAdoptedPets);
					
					dirty = true;
				}
	
				// Integer division gives the entry's page: with 4 slots, entry 6 is on page 1, in
				// slot 6 % 4 = 2.
				if (this.mCurSelectedIdx / this.mNumPerPage == this.mCurPage)
				{
					int i = this.mCurSelectedIdx % this.mNumPerPage;
					if (dirty)
					{
						if (this._PetDataList[this.mCurSelectedIdx]._HatPrefab != null)
						{
							Transform hat = (Transform)Transform.Instantiate(
								this._PetDataList[this.mCurSelectedIdx]._HatPrefab, 
								Vector3.zero, Quaternion.identity);
								
							if (this._PetDataList[this.mCurSelectedIdx]._HatTexture != null)
							{
								UtUtilities.SetObjectTexture(hat.gameObject, 0, 
								this._PetDataList[this.mCurSelectedIdx]._HatTexture);
							}
							this.mPsPets[i].SetHat(hat, 
								this._PetDataList[this.mCurSelectedIdx]._HatPfResName, 
								this._PetDataList[this.mCurSelectedIdx]._HatTexResName);
						}
						else
						{
							if (this.mPsPets[i] == null)
								Debug.LogError("!!!!!!!!!!!!");
							else
								this.mPsPets[i].SetHat(null, "", "");
							
							Debug.Log("Hat removed");
						}
					}
	
					// The slot is cleared so later ShowPage calls and hovers treat it as empty
					// while its pet sits on the bench.
					this.PutOnBench(this.mPets[i]);
					this.mPets[i] = null;
				}
				else
				{
					// The owned pet's page is not shown, so the bench gets its own instance;
					// PutBack destroys it if that page is still off screen.
					this.mCurSelectedPet = (Transform)Transform.Instantiate(
						this._PetDataList[this.mCurSelectedIdx]._PetPrefab, 
						Vector3.zero, 
						Quaternion.identity);
						
					PsPet p = (PsPet)this.mCurSelectedPet.gameObject.GetComponent("PsPet");
				
					p._SkinTexture = (Texture2D) this._PetDataList[this.mCurSelectedIdx]._Texture;
					p._IdleAnimName = "PetTentIdleTable";
					p._FollowAvatar = false;

					p._Name = pd.Name;
					this.PutOnBench(this.mCurSelectedPet);
					
					if (this._PetDataList[this.mCurSelectedIdx]._HatPrefab)
					{
						Transform hat = (Transform)Transform.Instantiate(
							this._PetDataList[this.mCurSelectedIdx]._HatPrefab, 
							Vector3.zero, Quaternion.identity);
						
						if (this._PetDataList[this.mCurSelectedIdx]._HatTexture != null)
						{
							UtUtilities.SetObjectTexture(hat.gameObject, 0, 
							this._PetDataList[this.mCurSelectedIdx]._HatTexture);
						}
						
						p.SetHat(hat, 
							this._PetDataList[this.mCurSelectedIdx]._HatPfResName,
							this._PetDataList[this.mCurSelectedIdx]._HatTexResName);
					}
				}
				
				this.mOldName = this._PetDataList[this.mCurSelectedIdx]._Name;

				this.mName.SetVisibility(true);
				this.ShowName(this.FindNameIndex(this.mOldName), false);
				this.mNameLeft.Enable();
				this.mNameRight.Enable();
			}
			else
				Debug.LogError("Saved pet [" + pd.Geometry + ", " + 
								pd.Texture + "] doesn't exist in the pet list.");
		}
		
		RsResourceManager.DestroyLoadScreen();
		
		SetVisibility(true);
		SetInteractive(true);
		
		if (!TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetHouseIntro", true, 12, null))
		{
			TutorialManager.StartTutorial(_TutorialTextAsset, "tnPetHouseReturn", false, 12, null);
		}
		
		SnChannel.Play(this._BkgMusic, "Music_Pool", false, null);
	}
	
	/// <summary>
	/// When no adopted records exist yet, it creates one per available pet, naming each from
	/// _NameList at a shuffled index. It then loads every entry's pet and hat resources, reconciles
	/// saved records, shows page 0 and benches the owned pet.
	/// </summary>
	public void AllBundlesLoaded()
	{
		int i = 0;

		if (this.mAdoptedPets.Pet == null)
		{
			this.mAdoptedPets.Pet = new PetDataPet[this.mNumPetAvaiable];
			
			int[] shuffle = UtUtilities.GenerateShuffleList(this.mNumPetAvaiable, 
			this._NameList.Length, this.mNumPetAvaiable);
			
			for (i = 0; i < this.mNumPetAvaiable; i++)
			{
				this._PetDataList[i]._Name = this._NameList[shuffle[i]];				
				
				this.mAdoptedPets.Pet[i] = new PetDataPet();
				this._PetDataList[i].SaveAll(this.mAdoptedPets.Pet[i]);
			}
		}
		
		for (i = 0; i < this.mNumPetAvaiable; i++)
		{
			this._PetDataList[i].LoadHatResource();
			this._PetDataList[i].LoadPetResource();
		}
		
		this.ProcessAdpotedData();

		this.ShowPage(0);
		
		this.ProcessCurPet(this.mCurrentPetdata);
	}
	
	/// <summary>
	/// Both prefab and texture names must match; returns the first match, or -1.
	/// </summary>
	public int FindPetMatch(PetDataPet pd)
	{
		for (int i = 0; i < this.mNumPetAvaiable; i++)
		{
			if (pd.Geometry == this._PetDataList[i]._PfResName &&
				pd.Texture == this._PetDataList[i]._TexResName)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// If any entry has no saved record, it gets a shuffled name, and the whole record array is
	/// rebuilt from all entries so it again holds one record per entry.
	/// </summary>
	public void ProcessAdpotedData()
	{
		if (this.mAdoptedPets.Pet == null)
		{
			return;
		}
		
		int[] shuffle = UtUtilities.GenerateShuffleList(this.mNumPetAvaiable, 
			this._NameList.Length, this.mNumPetAvaiable);
	
		bool resetPetNames = false;
		
		int i = 0;
		for (i = 0; i < this.mNumPetAvaiable; i++)
		{
			if (!this._PetDataList[i].Load(this.mAdoptedPets))
			{
				this._PetDataList[i]._Name = this._NameList[shuffle[i]];

				Debug.LogError("Pet data record missing on server, index = " + i);
				
				resetPetNames = true;
			}
		}
		
		if (resetPetNames)
		{
			this.mAdoptedPets.Pet = new PetDataPet[this.mNumPetAvaiable];
			for (i = 0; i < this.mNumPetAvaiable; i++)
			{
				this.mAdoptedPets.Pet[i] = new PetDataPet();
				this._PetDataList[i].SaveAll(this.mAdoptedPets.Pet[i]);
			}
		}
	}
	
	/// <summary>
	/// Accessory paths are split on '/' and used only with exactly three parts. For the owned pet,
	/// the middle part is loaded under RS_DATA, so "X/B/C" queues "RS_DATA/B". Adopted pets keep
	/// their own first part and queue "X/B". The kit table load comes after all bundles are queued.
	/// </summary>
	public void OnPetDataLoaded(PetData pd)
	{
		this.mAdoptedPets = pd;
		
		// Starts from an empty list so only these accessory bundles are queued.
		this.mBundleLoader._BundleNames.Clear();
		
		string[] s = null;
		
		if (this.mCurrentPetdata.Geometry.Length > 0)
		{

			if (this.mCurrentPetdata.AccessoryGeometry.Length > 0)
			{
				s = this.mCurrentPetdata.AccessoryGeometry.Split('/');
				if (s.Length == 3)
				{
					this.mBundleLoader.ProcessBundle("RS_DATA/" + s[1]);
				}
			}
			
			if (this.mCurrentPetdata.AccessoryTexture.Length > 0)
			{
				s = this.mCurrentPetdata.AccessoryTexture.Split('/');
				if (s.Length == 3)
				{
					this.mBundleLoader.ProcessBundle("RS_DATA/" + s[1]);
				}
			}
		}
		
		if (this.mAdoptedPets.Pet != null)
		{
			foreach (PetDataPet pet in this.mAdoptedPets.Pet)
			{
				if (pet.AccessoryGeometry.Length > 1)
				{
					s = pet.AccessoryGeometry.Split('/');
					if (s.Length == 3)
					{
						this.mBundleLoader.ProcessBundle(s[0] + "/" + s[1]);
					}
				}
				
				if (pet.AccessoryTexture.Length > 1)
				{
					s = pet.AccessoryTexture.Split('/');
					if (s.Length == 3)
					{
						this.mBundleLoader.ProcessBundle(s[0] + "/" + s[1]);
					}
				}
			}
		}
		
		this.mBundleLoader.LoadMainTable("RS_DATA/TbPetKits.xml", "tnPetUnlocks");
	}
	
	/// <summary>
	/// OnPetDataLoaded reads mCurrentPetdata, so it must be stored before the adopted-pet request.
	/// </summary>
	public void OnCurPetDataLoaded(PetDataPet pd)
	{
		this.mCurrentPetdata = pd;
				
		PetData.InitPets(this.gameObject);
	}
	
    /// <summary>
    /// Sizes _PetDataList from the record counts of all level tables. It fills entries in table
    /// order with one running index, so the second table's first record follows the first table's
    /// last. Column 0 holds the type, and columns 1 and 2 hold the prefab and texture names, each
    /// prefixed with RS_DATA and the house bundle column: bundle B with prefab P gives
    /// "RS_DATA/B/P".
    /// </summary>
    public void CreatePetDataList()
    {
		this.mNumPetAvaiable = 0;
		
		foreach (UtTable tbl in this.mBundleLoader._LevelTables)
		{
			this.mNumPetAvaiable += tbl.GetRecordCount();
		}
		
		// A value of 0 means no cap, so every listed pet is unlocked.
		if (this._NumPetUnlocked == 0)
		{
			this._NumPetUnlocked = this.mNumPetAvaiable;
		}
		
		this._PetDataList = new PSPetData[this.mNumPetAvaiable];
		
		int bIdx = PsPet.GetBundleFieldIndex(Pet_Bundle_Type.House);

		int j = 0;
		foreach (UtTable tbl in this.mBundleLoader._LevelTables)
		{
			int total = tbl.GetRecordCount();
			
			for (int i = 0; i < total; i++, j++)
			{
				this._PetDataList[j] = new PSPetData();
				this._PetDataList[j]._Type = tbl.GetValue<string>(0, i);
				this._PetDataList[j]._PfResName = "RS_DATA/" + 
					tbl.GetValue<string>(bIdx, i) + "/" + 
					tbl.GetValue<string>(1, i);
				this._PetDataList[j]._TexResName = "RS_DATA/" + 
					tbl.GetValue<string>(bIdx, i) + "/" + 
					tbl.GetValue<string>(2, i);
			}
		}
		
		Debug.Log("Total number of pets avaiable is " + this.mNumPetAvaiable.ToString());
	}
	
	#region NAME_LIST
	
	public string[] _NameList;
	public AudioClip[] _NameSoundMap;
	
	public AudioClip[] _NameSoundList;
	
	#endregion
	
	public AudioClip _BkgMusic;
	
	public Transform _BoneColliderPrefab;
	
	private int mNumPerPage;
	private Transform[] mParents;
	private Transform[] mPets;
	private PsPet[] mPsPets;
	
	/// <summary>
	/// The UI stays hidden and non-interactive until ProcessCurPet shows it after loading.
	/// </summary>
	public override void Initialize()
	{
		ProductData.Init();
		if(ProductData.pIsReady)
        {
			_NumPetUnlocked = ProductData.pInstance.UnlockedPets;
		}
		else
        {
			Debug.LogError("ERROR: Product data is not ready, pet count can not be determined!!");
		}
		base.Initialize();
		
		this.SetCamera(Camera.main);
		
		this.mIdleMgr = (CoIdleManager)this.gameObject.GetComponent("CoIdleManager");
		this.mIdleMgr.StartIdles();
		
		this.mLeftScroll = FindItem("Left");
		this.mRightScroll = FindItem("Right");
		
		this.mNameLeft = FindItem("NameLeft");
		this.mNameRight = FindItem("NameRight");
		
		this.mName = (UiText)FindItem("Name");

		this.mNumPerPage = this._AttachBoneNames.Length;
		
		this.mParents = new Transform[this.mNumPerPage];
		this.mPets = new Transform[this.mNumPerPage];
		this.mPsPets = new PsPet[this.mNumPerPage];
		
		
		this.mClickItems = new UiItem3D[this.mNumPerPage];
		
		
		
		int i = 0;
		for (i = 0; i < this.mNumPerPage; i++)
		{
			Transform t = this.transform.Find(this._AttachBoneNames[i]);
			
			// A missing bone is only logged, and the slot is then parented to the scene root.
			if (t == null)
			{
				Debug.Log(" attach bone " + this._AttachBoneNames[i] + " not found");
			}
			
			this.mParents[i] = (Transform)Transform.Instantiate(this._BoneColliderPrefab, 
				Vector3.zero, Quaternion.identity);
			this.mParents[i].gameObject.name = "PhSelObj" + (i).ToString();
			
			this.mParents[i].parent = t;
			this.mParents[i].localScale = Vector3.one;
			this.mParents[i].localPosition = Vector3.zero;
			this.mParents[i].localRotation = Quaternion.identity;
			
			this.mClickItems[i] = this.AddItem3D(this.mParents[i], 6);
		}
		Dictionary<string, UtTable> dict = new Dictionary<string, UtTable>();
		UtDataIO.TableCollectionResAssign(this._NameListAsset.bytes, dict);
		
		UtTable tbl;
		
		tbl = dict["tnPetNames"];
		
		int totaln = tbl.GetRecordCount();
		
		this._NameList = new string[totaln];
		this._NameSoundMap = new AudioClip[totaln];
		
		for (i = 0; i < totaln; i++)
		{
			// generate pet name list (including each pet VO clip)
			
			this._NameList[i] = tbl.GetValue<string>(0, i);
			
			// Column 1 names the voice clip, matched against _NameSoundList by clip name; a name
			// with no matching clip keeps a null sound.
			string s = tbl.GetValue<string>(1, i);
			
			for (int j = 0; j < this._NameSoundList.Length; j++)
			{
				if (s == this._NameSoundList[j].name)
				{
					this._NameSoundMap[i] = this._NameSoundList[j];
				}
			}
		}

		this.mCurSelectedIdx = -1;
		this.mCurSelectedIdxOld = -1;
		
		this.mNameLeft.Disable();
		this.mNameRight.Disable();
		this.mName.SetVisibility(false);
		
		// The timer stays paused inside the house, and the Back button unpauses it.
		PsPet._DirtyTimerPaused = true;
		
		SetInteractive(false);
		SetVisibility(false);

		mBundleLoader = new PetBundleLoader();
	
		mBundleLoader.SetLocked(true);
		mBundleLoader._MainUI = this;

		mDataInitialzed = false;
	}
	
	/// <summary>
	/// Detaches the pet from its slot and puts it at the fixed world bench position. From here,
	/// mCurSelectedPet tracks it.
	/// </summary>
	public void PutOnBench(Transform pet)
	{
		mCurSelectedPet = pet;
		
		mCurSelectedPet.parent = null;
		
		mCurSelectedPet.position = new Vector3(0f, 1.25f, 7.0f);
		
	}
	
	/// <summary>
	/// Returns the benched pet to its slot if that page is shown; otherwise it destroys the pet,
	/// because no visible slot can hold it.
	/// </summary>
	public void PutBack()
	{
		if (this.mCurSelectedIdx / this.mNumPerPage == this.mCurPage)
		{
			int i = this.mCurSelectedIdx % this.mNumPerPage;
			
			this.PlaceOnRack(this.mCurSelectedPet, this.mCurSelectedIdx % this.mNumPerPage);
			this.mPsPets[i].PlayAnim("PetTentNotPicked");
			
		}
		else
		{
			Destroy(this.mCurSelectedPet.gameObject);
		}
		
		this.mCurSelectedPet = null;
		
		this.mCurSelectedIdx = -1;
	}
	
	/// <summary>
	/// Zero local position and rotation with unit scale seat the pet exactly on the slot's collider
	/// object.
	/// </summary>
	public void PlaceOnRack(Transform pet, int i)
	{
		this.mPets[i] = pet;
		
		this.mPsPets[i] = (PsPet)this.mPets[i].gameObject.GetComponent("PsPet");
		
		pet.parent = this.mParents[i];
		pet.localScale = Vector3.one;
		pet.localPosition = Vector3.zero;
		pet.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Pages below zero, or starting at or past _NumPetUnlocked, are ignored. The selected pet's
	/// slot stays empty because that pet is on the bench. With 4 slots and 10 unlocked pets, the
	/// last page is (10 - 1) / 4 = 2, so left is off on page 0 and right is off on page 2.
	/// </summary>
	public void ShowPage(int pno)
	{
		Debug.Log("Show page " + pno.ToString());
	
		if (pno < 0)
			return;
		
		if (pno * this.mNumPerPage >= this._NumPetUnlocked)
		{
			return;
		}
		
		this.mCurPage = pno;

		for (int i = 0; i < this.mNumPerPage; i++)
		{
			if (this.mPets[i] != null)
			{
				this.mPets[i].parent = null;
				Destroy(this.mPets[i].gameObject);
			}
			
			if (this.mCurSelectedIdx == i + this.mNumPerPage * this.mCurPage)
				continue;
			
			int index = i + this.mCurPage * this.mNumPerPage;
			if (index < this._NumPetUnlocked)
			{
				this.mPets[i] = (Transform)Transform.Instantiate(
					this._PetDataList[index]._PetPrefab, 
					Vector3.zero, 
					Quaternion.identity);
					
				this.PlaceOnRack(this.mPets[i], i);
				
				this.mPsPets[i] = (PsPet)this.mPets[i].gameObject.GetComponent("PsPet");
				this.mPsPets[i]._SkinTexture = (Texture2D)_PetDataList[index]._Texture;
				this.mPsPets[i]._IdleAnimName = "PetTentIdleTable";
				this.mPsPets[i]._FollowAvatar = false;
				this.mPsPets[i]._PfName = this._PetDataList[index]._PfResName;
				this.mPsPets[i]._TexName = this._PetDataList[index]._TexResName;
				this.mPsPets[i]._Name = this._PetDataList[index]._Name;
				
				if (this._PetDataList[index]._HatPrefab)
				{
					Transform hat = (Transform)Transform.Instantiate(
						this._PetDataList[index]._HatPrefab, 
						Vector3.zero, Quaternion.identity);
						
					if (this._PetDataList[index]._HatTexture != null)
					{
						UtUtilities.SetObjectTexture(hat.gameObject, 0, 
						this._PetDataList[index]._HatTexture);
					}
					
					this.mPsPets[i].SetHat(hat, 
						this._PetDataList[index]._HatPfResName, 
						this._PetDataList[index]._HatTexResName);
				}
			}
		}
		
		if (pno == 0)
		{
			this.mLeftScroll.Disable();
		}
		else
		{
			this.mLeftScroll.Enable();
		}
		
		
		if (pno == (this._NumPetUnlocked - 1) / this.mNumPerPage)
		{
			this.mRightScroll.Disable();
		}
		else
		{
			this.mRightScroll.Enable();
		}
	}
	
	/// <summary>
	/// Wraps idx into the name list: with 10 names, -1 gives 9 and 10 gives 0, and a -1 from
	/// FindNameIndex therefore shows the last name. A different name goes into the selected entry,
	/// which is marked _Changed for saving on exit. It is also copied to the benched pet and the
	/// shared PsPet data. A pet must be selected, since the code indexes with mCurSelectedIdx.
	/// </summary>
	public void ShowName(int idx, bool sayname)
	{
		this.mNameIdx = idx;
		if (idx >= this._NameList.Length)
		{
			this.mNameIdx = 0;
		}
		if (idx < 0)
		{
			this.mNameIdx = this._NameList.Length - 1;
		}
		
		if (this._PetDataList[this.mCurSelectedIdx]._Name != this._NameList[this.mNameIdx])
		{
		this._PetDataList[this.mCurSelectedIdx]._Name = this._NameList[this.mNameIdx];
		this._PetDataList[this.mCurSelectedIdx]._Changed = true;
		PsPet p = (PsPet)this.mCurSelectedPet.gameObject.GetComponent("PsPet");
		
		p._Name = this._NameList[this.mNameIdx];
		
		if (PsPet.mData != null)
		{
			PsPet.mData.Name = p._Name;
		}
		}
		
		this.mName.SetText(this._NameList[this.mNameIdx]);
		
		if (sayname)
		{
			this.PlayVO(this.GetNameSound(this._NameList[this.mNameIdx]));
		}
	}
	
	/// <summary>
	/// Plays the highlight only for slots that currently hold a pet.
	/// </summary>
	public override void ProcessHoverEnter(UiItem item)
	{
		for (int i = 0; i < this.mNumPerPage; i++)
		{
			if (item == this.mClickItems[i])
			{
				if (this.mPets[i] != null)
				{
					this.mPsPets[i].PlayAnim("PetTentHighlight");
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null for an unknown name or a name without a matched clip.
	/// </summary>
	public AudioClip GetNameSound(string n)
	{
		int idx = this.FindNameIndex(n);
		if (idx != -1)
		{
			return this._NameSoundMap[idx];
		}
		return null;
	}
	
	public int FindNameIndex(string n)
	{
		for (int i = 0; i < this._NameList.Length; i++)
		{
			if (this._NameList[i] == n)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Index of the pet owned on entry, compared with mCurSelectedIdx on exit.
	/// </summary>
	private int mCurSelectedIdxOld = -1;
	private int mCurSelectedIdx = -1; // index of default DataList
	private string mOldName = "";
	
	public void OnPetDataSaved()
	{
		this.FinishExitScene();
	}
	
	/// <summary>
	/// The pet-visit task is checked only while a pet is selected. Clearing the selection marks no
	/// current pet. Choosing another pet saves it as current at full cleanliness and records the
	/// first-adoption tutorial if it is not already done. Every path ends by loading Petland.
	/// </summary>
	private void FinishExitScene()
	{
		if (this.mCurSelectedIdx != -1)
		{
			if(TaskManager.CheckForTaskCompletion("PetVisit", "") != null)
			{
				TaskManager.pInstance.SaveQuestData();
			}
		}
		AvAvatar.pStartLocation = "PfMarker_PetTentGroomFeedExit";
		
		if (this.mCurSelectedIdx != this.mCurSelectedIdxOld)
		{
			if (this.mCurSelectedIdx == -1)
			{
				PsPet.SetNoCurrentPet();
				RsResourceManager.LoadLevel("Petland");
			}
			else
			{
				PsPet p = (PsPet)this.mCurSelectedPet.gameObject.GetComponent("PsPet");
				p.SetCleaness(1.0f, false);
				
				p.SaveAsCurrent();
				
				if(ProductData.TutorialComplete("FirstPetAdopted"))
                {
					RsResourceManager.LoadLevel("Petland");
				}
				else
				{
					ProductData.AddTutorial("FirstPetAdopted");
					AvAvatar.pStartLocation = "PfMarker_PetTentGroomFeedExit";
					RsResourceManager.LoadLevel("Petland");
				}
			}
		}
		else
		{
			RsResourceManager.LoadLevel("Petland");
		}
	}
	
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);

		this.mIdleMgr.ResetIdles();
		
		if (item == this.mLeftScroll)
		{
			this.ShowPage(this.mCurPage - 1);
		}
		else if (item == this.mRightScroll)
		{
			this.ShowPage(this.mCurPage + 1);
		}
		else if (item == this.mNameLeft)
		{
			this.ShowName(this.mNameIdx - 1, true);
		}
		else if (item == this.mNameRight)
		{
			this.ShowName(this.mNameIdx + 1, true);
		}
		else if (item.GetName() == "BackBtn")
		{
			AvAvatar.pStartLocation = "PfMarker_PetTentGroomFeedExit";
			TutorialManager.StopTutorials();
			this.SetVisibility(false);
			PsPet._DirtyTimerPaused = false;
			bool s =  false;
			for(int i = 0; i < this._PetDataList.Length; ++i)
			{
				if(this._PetDataList[i]._Changed)
				{
					s = true;
					this._PetDataList[i].Save(this.mAdoptedPets);
				}
			}
			
			if(s)
			{
				PetData.SavePets(this.gameObject);
				this.SetInteractive(false);
			}
			else
			{
				this.FinishExitScene();
			}
		}
		else if (item.GetName() == "HelpBtn")
		{
			this.mIdleMgr.OnIdlePlay();
		}
		else
		{
			// Slots past the unlocked count are ignored. Any benched pet goes back before the
			// clicked one is picked, so clicking an empty slot only deselects.
			for (int i = 0; i < this.mNumPerPage; i++)
			{
				int idx = i + this.mNumPerPage * this.mCurPage;
				if (item == this.mClickItems[i])
				{
					if (idx >= this._NumPetUnlocked)
						continue;
					
					bool hasPet = (this.mPets[i] != null);
					
					if (this.mCurSelectedIdx != -1)
					{
						this.PutBack();
						
						this.mName.SetVisibility(false);
						this.mNameLeft.Disable();
						this.mNameRight.Disable();
					}
					
					if (hasPet)
					{ 
						this.mCurSelectedIdx = i + this.mNumPerPage * this.mCurPage;
					
						this.PutOnBench(this.mPets[i]);
						this.mPsPets[i].PlayAnim("PetTentPicked");
						this.mPets[i] = null;
						this.mPsPets[i] = null;
						
						this.mOldName = this._PetDataList[this.mCurSelectedIdx]._Name;
						
						this.ShowName(this.FindNameIndex(this.mOldName), true);
						this.mName.SetVisibility(true);
						this.mNameLeft.Enable();
						this.mNameRight.Enable();
					}
					
					break;
				}
			}
		}
	}
	
	public TextAsset _NameListAsset;
	private UiItem3D[] mClickItems;
	
	private int mCurPage = 0;
	
	private Transform mCurSelectedPet = null;
	
	private int mNumPetAvaiable= 0;
	
	private UiItem mLeftScroll;
	private UiItem mRightScroll;
	
	private UiItem mNameLeft;
	private UiItem mNameRight;
	
	private UiText mName;
	private int mNameIdx;
	
	private CoIdleManager mIdleMgr;
	
	public PetBundleLoader mBundleLoader;
	
	/// <summary>
	/// Waits until a scene object with this object's name can be found, then runs the data start
	/// only once: dirty textures are loaded and PetData is asked for the current pet.
	/// </summary>
	public override void Update()
	{
		if (!this.mDataInitialzed)
		{
			if (GameObject.Find(this.gameObject.name) != null)
			{
				Debug.LogError("Calling data init");
				mDataInitialzed = true;
				PsPet.LoadDirtyTextures();
				PetData.InitCurrent(this.gameObject);
			}
			else
				Debug.LogError("not ready yet");
		}
		base.Update();
	}
}
