/*
 * Builds the rolling credits from a table asset and scrolls them upward until they leave the
 * screen. Initialize links back to the parent UiCredits and loads the tables. Enabling the
 * component runs StartCredits, which lays out one centred text line per row and starts the timer.
 * LateUpdate then moves the panel each frame and calls EndScroll on the parent when the text is
 * gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiCreditsScroll : UiInterface {
	
	public float			_ScrollRate = 3.0f;
	
	public TextAsset		_CreditsDataTextAsset;
	
	public GUISkin			_PlainTextSkin;
	public GUISkin			_BoldTextSkin;
	public GUISkin			_BoldUnderlineTextSkin;
	
	private UiCredits					mMainUI = null;
	private Dictionary<string, UtTable> mMasterTables;
	private UtTable 					mCreditsTable;
	private bool						mScroll = false;
	private float						mTime = 0.0f;
	
	private int				mHeight = 600;
	
	public override void Initialize()
	{
		Transform parent = this.transform.parent;
		
		mMainUI = (UiCredits)parent.gameObject.GetComponent("UiCredits");
		mMainUI.mScroll = this;
		
		mMasterTables = new Dictionary<string, UtTable>();
		UtDataIO.TableCollectionResAssign (_CreditsDataTextAsset.bytes, mMasterTables);
	}
		
	public void OnEnable()
	{
		StartCredits();
	}
	
	public void StartCredits()
	{
		if (_CreditsDataTextAsset == null) 
			return;
		
		mCreditsTable = mMasterTables["tnCredits"];
		int rows = mCreditsTable.GetRecordCount();

		// Each row takes 50 pixels plus a 60 pixel margin, so 10 rows give a height of 560, which
		// also sets where scrolling stops.
		mHeight = 60 + (rows * 50);
		SetWidthHeight (800, mHeight, false);
		
		for (int i = 0; i < rows; i++)
		{
			string		str = mCreditsTable.GetValue <string>(mCreditsTable.GetFieldIndex("tfString"), i);

			GUISkin sk = _PlainTextSkin;
			
			if (str != "")
			{
				int bold = mCreditsTable.GetValue <int>(mCreditsTable.GetFieldIndex("tfBold"), i);
				int ul = mCreditsTable.GetValue <int>(mCreditsTable.GetFieldIndex("tfUnderLine"), i);
				
				// Bold alone selects the bold skin; underline alone falls through to plain.
				if (bold == 1 && ul == 1)
				{
					sk = _BoldUnderlineTextSkin;
				}else if( bold == 1)
				{
					sk = _BoldTextSkin;
				}else
				{
					sk = _PlainTextSkin;
				}
			}
			
			float ypos = 10 + (i * 50);
			UiText t = new UiText(sk,str, 400, ypos, new Rect(0.0f, 0.0f, 700, 35 ), 5);
			t.SetCenterReg(true);
			AddItem(  t );
		}
		
		SetPosition (_Pos.x, 650);
	
		mTime = 0;
		mScroll = true;
	}
	
	// Update is called once per frame
	public override void  Update () 
	{
			base.Update();
	}
	
	public void LateUpdate ()
	{
		if ( mScroll )
		{
			mTime += Time.deltaTime;
			// Starts at 650 and falls 10 * _ScrollRate pixels per second: at the default rate of 3
			// that is 30 per second, so a 560 high panel passes -560 after about 40 seconds.
			float y = (-10 * mTime) * _ScrollRate + 650;
			if (y < -1 * mHeight)
			{
				mScroll = false;
				mMainUI.EndScroll();
			}
			else
				SetPosition (_Pos.x, y);
			
		}
	}
}
