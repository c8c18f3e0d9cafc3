using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public partial class AvPart
{
	// CONSTANTS:
	public const string SHADER_PROP_EYES = "_MainTex2";        // EYE TEXTURE UNIFORM
	public const string SHADER_PROP_MOUTH = "_MainTex3";       // MOUTH TEXTURE UNIFORM
	public const string SHADER_PROP_SKIN = "_MultiLayerGlobal"; // SKIN TEXTURE UNIFORM
	public const string SHADER_PROP_PART = "_MainTex";         // PART TEXTURE UNIFORM
	public const string DATA_LOCATION = "RS_SHARED/";          // LOCATION OF RESOURCE BUNDLES

	// STATIC VARIABLES:
	public static string[] mTypeNames = { "Legs", "Top", "Head", "Hair", "Hat", "Feet" };
	public static string[] mSharedStyleNames = { "Eyes", "Mouth", "Skin" };

	// PUBLIC VARIABLES:
	public string           _Name           = "";    // PART NAME
	public string           _PickAnimation  = "";    // PICK ANIMATION NAME
	public bool             _MashSwapEnabled;        // MESH SWAPPING ALLOWED?
	public AudioClip        _PickSound;              // PICK SOUND
	public Variation[]      _Variations;             // ARRAY OF VARIATIONS FOR THIS PART
	public EventHandlerList mEventDelegate  = new EventHandlerList(); // VARIATION EVENT DELEGATE

	// PRIVATE VARIABLES:
	private UtTable.Record  mPartRecord;             // PART TABLE RECORD
	
	// API:
	public delegate void EventHandler( EventType inType, string inName, object inData );

	// API:
	public enum EventType
	{
		STYLE_ADDED,     // STYLE ADDED EVENT
		VARIATION_ADDED, // VARIATION ADDED EVENT
	}

	// STATE FOR ASYNC LOADING PURPOSES
	public enum State
	{
		NOT_LOADED,   // NOT LOADED
		LOADING_PREP, // LOADING, PREPARING FOR EVENT CALLBACK
		LOADING,      // LOADING, CALLBACK READY
		READY,        // LOADED, ARRAY OBJECTS SETUP
	}

	// GET PROPERTIES:
	public UtTable.Record pPartRecord
	{
		get { return mPartRecord; }
		set { mPartRecord = new UtTable.Record( value ); }
	}

	// API:
	public string			GetParentBone		( int inIndex )
	{
		string parentBone = "";

		// IF PART TABLE RECORD EXISTS...
		if ( mPartRecord != null )
		{
			int fieldIndex = mPartRecord.pTable.GetFieldIndex( "tfParent" );

			if ( fieldIndex != -1 )
			{
				int arraySize = mPartRecord.GetArraySize( fieldIndex );

				if ( inIndex < arraySize )
				{
					parentBone = mPartRecord.GetArrayElementValue< string >( fieldIndex, inIndex );

					if ( parentBone == null )
					{
						parentBone = "";
					}
				}
			}
		}
		// OTHERWISE USE THE DEFAULT BONE FOR THIS PART...
		else if ( _Name == "Legs" )
		{
			parentBone = "";
		}
		else if ( _Name == "Top" )
		{
			parentBone = "Legs/Root_J";
		}
		else if ( _Name == "Head" || _Name == "Hair" || _Name == "Hat" )
		{
			parentBone = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con";
		}
		else if ( _Name == "Feet" )
		{
			if ( inIndex == Geometry.FOOT_LEFT_INDEX )
			{
				parentBone = "Legs/Root_J/Hip_J/L_Thigh_J/L_Knee_J/L_Ank_Con";
			}
			else
			{
				parentBone = "Legs/Root_J/Hip_J/R_Thigh_J/R_Knee_J/R_Ank_Con";
			}
		}

		return parentBone;
	}

	// API:
	public void				SetupVariations		( UtTable inTable )
	{
		// FOR EACH RECORD IN TABLE...
		foreach( UtTable.Record record in inTable )
		{
			// ADD VARIATION TO LIST:
			AddVariation( record );
		}
	}

	// API:
	public Variation		AddVariation		( UtTable.Record inRecord )
	{
		string variationName = (string)inRecord[ "tfIcon" ];

		Variation variation = FindVariation( variationName );

		// IF THIS IS THE FIRST INSTANCE OF THIS VARIATION...
		if ( variation == null )
		{
			variation              = new Variation();
			variation._Name        = variationName;
			variation._UnlockLevel = (int)inRecord[ "tfUnlock" ];
			variation.pVariationRecord = inRecord;

			int fieldIndex = inRecord.pTable.GetFieldIndex( "tfGeo" );
			int arraySize  = inRecord.GetArraySize        ( fieldIndex );

			// IF VARIATION HAS GEOMETRY...
			if ( arraySize > 0 )
			{
				int parentIndex = -1;
				int parentCount = 0;

				if ( mPartRecord != null )
				{
					parentIndex = mPartRecord.pTable.GetFieldIndex( "tfParent" );

					if ( parentIndex != -1 )
					{
						parentCount = mPartRecord.GetArraySize( parentIndex );
					}
				}

				variation._Geometry = new Geometry[ arraySize ];

				// FOR EACH GEOMETRY ELEMENT...
				for( int i = 0; i < variation._Geometry.Length; i++ )
				{
					variation._Geometry[i]       = new Geometry();
					variation._Geometry[i]._Name = inRecord.GetArrayElementValue< string >( fieldIndex, i );

					if ( _Name == "Feet" )
					{
						if ( i == Geometry.FOOT_LEFT_INDEX )
						{
							variation._Geometry[i]._InstanceName = "FootL";
						}
						else
						{
							variation._Geometry[i]._InstanceName = "FootR";
						}
					}
					else
					{
						variation._Geometry[i]._InstanceName = _Name;
					}

					if ( parentIndex != -1 && i < parentCount )
					{
						variation._Geometry[i]._ParentBone = mPartRecord.GetArrayElementValue< string >( parentIndex, i );
					}
				}
			}

			int newArraySize = 1;

			// IF THE VARIATIONS ARRAY HAS BEEN INITIALIZED...
			if ( _Variations != null )
			{
				newArraySize = _Variations.Length + 1;
			}

			// RESIZE THE VARIATIONS ARRAY:
			Array.Resize( ref _Variations, newArraySize );

			// NOW WE CAN ADD IT TO THE VARIATIONS ARRAY:
			_Variations[ newArraySize - 1 ] = variation;

			// IF WE HAVE A DELEGATE AVAILABLE..
			if ( mEventDelegate != null )
			{
				// NOTIFY INTERESTED PARTIES THAT A VARIATION WAS ADDED:
				mEventDelegate.SendEvent( EventType.VARIATION_ADDED, _Name, variation );
			}
		}

		return variation;
	}

	// API:
	public void				LoadVariation		( string inName )
	{
		Variation variation = FindVariation( inName );

		if ( variation != null )
		{
			variation.Load();
		}
	}

	// API:
	public int				VariationCount		()
	{
		if ( _Variations != null )
		{
			return _Variations.Length;
		}

		return 0;
	}

	// API:
	public Variation		FindVariation		( string inName )
	{
		// IF WE HAVE VARIATIONS...
		if ( _Variations != null )
		{
			foreach( Variation variation in _Variations )
			{
				if ( variation != null && variation._Name == inName )
				{
					return variation;
				}
			}
		}

		// VARIATION NOT FOUND!
		return null;
	}

	// API:
	public bool				SwapMesh			( Transform inPartInstance, string inVariationName, int inGeoIndex )
	{
		if ( !_MashSwapEnabled )
		{
			return false;
		}

		Variation variation = FindVariation( inVariationName );

		if ( variation == null )
		{
			return false;
		}

		Geometry[] geometry = variation.pGeometry;

		if ( geometry == null )
		{
			return false;
		}

		if ( inGeoIndex >= geometry.Length )
		{
			return false;
		}

		return SwapMesh( inPartInstance, geometry[ inGeoIndex ] );
	}

	// API:
	public bool				SwapMesh			( Transform inPartInstance, Geometry inGeometry )
	{
		if ( !_MashSwapEnabled )
		{
			return false;
		}

		if ( inGeometry == null || inPartInstance == null )
		{
			return false;
		}

		SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)inPartInstance.GetComponentInChildren( typeof( SkinnedMeshRenderer ) );

		renderer.sharedMesh = inGeometry.pMesh;
		renderer.materials  = inGeometry.pMaterials;

		return true;
	}

	// API TYPE:
	public class EventHandlerList : List<EventHandler>
	{
		public void				AddEvent			( EventHandler inHandler )
		{
			foreach( EventHandler eventHandler in this )
			{
				if ( inHandler.Equals( eventHandler ) )
					return;
			}
			
			Add( inHandler );
		}
		
		public void				SendEvent			( EventType inType,
													  string inName,
													  object inData )
		{
			foreach ( EventHandler eventHandler in this )
			{
				if ( eventHandler != null )
				{
					eventHandler( inType, inName, inData );
				}
				else
				{
					Debug.Log( "NOTE: EVENT HANDLER IS NULL!" );
				}
			}
		}
	}

	// GEOMETRY TYPE:
	[Serializable]
	public partial class Geometry
	{
		// CONSTANTS:
		public const int FOOT_LEFT_INDEX = 0; // LEFT FOOT GEOMETRY INDEX
		public const int FOOT_RIGHT_INDEX = 1;// RIGHT FOOT GEOMETRY INDEX
		
		// PUBLIC VARIABLES:
		public string		  _Name		    = "";	// GEOMETRY NAME
		public string		  _InstanceName = "";	// INSTANCE NAME
		public string		  _ParentBone	= "";	// PARENT BONE
		public Transform      _Prefab		= null; // GEOMETRY TEMPLATE
		
		// PROTECTED VARIABLES:
		protected Mesh	   mMesh	   = null;	// SHARED MESH DATA
		protected Material[] mMaterials	   = null;	// SHARED MATERIAL DATA

		// GET PROPERTIES:
		public Mesh pMesh
		{
			get
			{
				if ( _Prefab != null )
				{
					if ( mMesh == null )
					{
						SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)FindRenderer( _Prefab );
						
						if ( renderer != null && renderer.sharedMesh != null )
						{
							mMesh = renderer.sharedMesh;
						}
					}
					
					return mMesh;
				}
				
				return null;
			}
		}
		
		public Material[] pMaterials
		{
			get
			{
				if ( _Prefab != null )
				{
					if ( mMaterials == null )
					{
						SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)FindRenderer( _Prefab );
						
						if ( renderer != null && renderer.materials != null )
						{
							mMaterials = new Material[ renderer.materials.Length ];
							
							for( int i = 0; i < mMaterials.Length; i++ )
							{
								mMaterials[i] = new Material( renderer.materials[i] );
								
								UnityEngine.Object.DontDestroyOnLoad( mMaterials[i] );
								UnityEngine.Object.DontDestroyOnLoad( renderer.materials[i] );
							}
						}
					}
					
					return mMaterials;
				}

				return null;
			}
		}

		// API:
		public Transform	Instantiate	()
		{
			// IF WE HAVE A VALID TEMPLATE...
			if( _Prefab )
			{
				//  INSTANTIATE TEMPLATE:
				Transform geo = (Transform) UnityEngine.Object.Instantiate( _Prefab );

				// ADD AN ANIMATION CONTROLLER TO THE GEOMETRY:
				if ( geo != null )
				{
					if ( _InstanceName == "Head" )
					{
						geo.gameObject.AddComponent( "AvAvatarBlink" );
					}
					else
					{
						geo.gameObject.AddComponent( "AvAvatarAnim" );
					}
				}
				else
				{
					Debug.LogError( "INSTANTIATE PREFAB FAILED!!" );
				}
				
				// RETURN GEOMETRY:
				return geo;
			}
			
			// NO GEOMETRY...
			return null;
		}
	}
	
	// STYLE TYPE:
	[Serializable]
	public class Style
	{
		// CONSTANTS:
		public const int OPEN_INDEX               = 0; // INDICES FOR ACCESSING THE _Textures ARRAY
		public const int CLOSED_INDEX             = 1;
		public const int PRIMARY_INDEX            = 0; // INDICES FOR ACCESSING THE _Offsets ARRAY
		public const int EYES_OFFSET_INDEX        = 0;
		public const int MOUTH_OFFSET_INDEX       = 1;
		public const int PRESET_EYES_OPEN_INDEX   = 0; // INDICIES FOR ACCESSING THE _Presets ARRAY
		public const int PRESET_EYES_CLOSED_INDEX = 1;
		public const int PRESET_MOUTH_OPEN_INDEX  = 2;
		public const int PRESET_MOUTH_CLOSED_INDEX= 3;
		public const int PRESET_SKIN_INDEX        = 4;
		
		// PUBLIC VARIABLES:
		public string     _Name		         = "";	  // STYLE NAME
		public int        _UnlockLevel       = 1;     // MINIMUM PLAYER UNLOCK LEVEL TO USE THIS CHOICE
		public Texture    _Icon;                      // STYLE ICON
		public Texture[]  _Textures;                  // TEXTURES THAT REPRESENT THIS STYLE
		public Texture[]  _Presets;                   // SHARED ASSET PRESETS
		public Vector3[]  _Offsets;                   // OFFSET OF SHARED DECALS FOR THIS TEXTURE

		// PROTECTED VARIABLES:
		protected List<string> mPendingAssets = new List<string>(); // ASYNC LOAD ASSETS
		private bool           mTexturesLoaded;                     // TEXTURES BEEN LOADED?
		private bool           mPresetsLoaded;                      // PRESETS BEEN LOADED?
		private bool           mOffsetsLoaded;                      // OFFSETS BEEN LOADED?
		private UtTable.Record mStyleRecord;							// PART TABLE RECORD
		public State           _State;                              // ASSET LOADING STATE

		// GET PROPERTIES:
		public Texture pIcon
		{
			get
			{
				// ONLY RETURN ICON WHEN STYLE DATA HAS LOADED...
				if ( pState == State.READY )
				{
					// IF STYLE DATA MANAGER ICON IS NOT SET...
					if ( _Icon == null && mStyleRecord != null )
					{
						_Icon = AvPart.AssetLoader.Load< Texture >( mStyleRecord, "tfIcon" );
					}
					
					// RETURN STYLE ICON:
					return _Icon;
				}
				
				return null;
			}
		}

		public Vector3[] pOffsets
		{
			get
			{
				if ( pState == State.READY )
				{
					if ( !mOffsetsLoaded )
					{
						mOffsetsLoaded = true;

						if ( mStyleRecord != null )
						{
							int fieldIndex = mStyleRecord.pTable.GetFieldIndex( "tfOffset" );
							
							if ( fieldIndex != -1 )
							{
								_Offsets = mStyleRecord.GetArray< Vector3 >( fieldIndex );
							}
						}
					}
					
					return _Offsets;
				}
				
				return null;
			}
		}

		public Texture[] pTextures
		{
			get
			{
				if ( pState == State.READY )
				{
					if ( !mTexturesLoaded )
					{
						mTexturesLoaded = true;
						
						if ( mStyleRecord != null )
						{
							_Textures = AvPart.AssetLoader.LoadArray< Texture >( mStyleRecord, "tfTexture" );
						}
					}

					return _Textures;
				}
				return null;
			}
		}
		
		public Texture[] pPresets
		{
			get
			{
				if ( pState == State.READY )
				{
					if ( !mPresetsLoaded )
					{
						mPresetsLoaded = true;
						
						if ( mStyleRecord != null )
						{
							_Presets = AvPart.AssetLoader.LoadArray< Texture >( mStyleRecord, "tfPreset" );
						}
					}
					
					return _Presets;
				}
				return null;
			}
		}
		
		public UtTable.Record pStyleRecord
		{
			get { return mStyleRecord; }
			set { mStyleRecord = new UtTable.Record( value ); }
		}
		
		public State pState
		{
			get { return _State; }
			set { _State = value; }
		}

		public bool pLocked
		{
			get { return _UnlockLevel < AvPartAssets.GetUnlockLevel(); }
		}
		
		// API:
		public void     Load                    () // ASYNCHRONOUSLY LOAD ASSETS FOR THIS PART
		{
			// IF STYLE DOES NOT EXIST ALREADY...
			if ( pState == State.NOT_LOADED )
			{
				// SET STATE TO LOADING PENDING...
				pState = State.LOADING_PREP;
				
				// ADD STYLE ICON ASSET TO LOAD LIST:
				{
					// GET ICON ASSET NAME:
					string assetName  = (string)mStyleRecord[ "tfIcon" ];
					string[] splitName = assetName.Split( "/"[0] );

					// ADD ASSET TO PENDING LIST:
					mPendingAssets.Add( assetName );
					
					// CREATE RESOURCE URL FOR LOADER:
					string url = DATA_LOCATION + splitName[0];
					RsResourceManager.Load( url, new RsResourceEventHandler( this, "ResourceEventHandler" ) );
				}

				// ADD STYLE TEXTURES ASSETS TO LOAD LIST:
				{
					int fieldIndex = mStyleRecord.pTable.GetFieldIndex( "tfTexture" );
					int arraySize  = mStyleRecord.GetArraySize( fieldIndex );
					
					// FOR EACH TEXTURE ELEMENT...
					for( int i = 0; i < arraySize; i++ )
					{
						// GET ASSET NAME:
						string assetName = mStyleRecord.GetArrayElementValue< string >( fieldIndex, i );
						
						// NOTE: NOT ALL STYLES HAVE TEXTURE DATA!!

						// IF FIELD ELEMENT EXISTS...
						if ( !assetName.Equals( "NULL", StringComparison.CurrentCultureIgnoreCase ) && assetName != "" )
						{	
							string[] splitName = assetName.Split( "/"[0] );
						
							// ADD TEXTURE TO PENDING LIST:
							mPendingAssets.Add( assetName );

							// CREATE RESOURCE URL FOR LOADER:
							string url = DATA_LOCATION + splitName[0];
							RsResourceManager.Load( url, new RsResourceEventHandler( this, "ResourceEventHandler" ) );
						}
					}
				}

				// ADD SHARED STYLE DATA ASSETS TO LOAD LIST:
				{
					int fieldIndex = mStyleRecord.pTable.GetFieldIndex( "tfPreset" );
					
					if ( fieldIndex != -1 )
					{
						int arraySize  = mStyleRecord.GetArraySize( fieldIndex );
						
						// FOR EACH PRESET ELEMENT...
						for( int i = 0; i < arraySize; i++ )
						{
							// GET ASSET NAME:
							string assetName = mStyleRecord.GetArrayElementValue< string >( fieldIndex, i );
							
							// NOTE: NOT ALL STYLES HAVE PRESET DATA!!
							
							// IF FIELD ELEMENT EXISTS...
							if ( !assetName.Equals( "NULL", StringComparison.CurrentCultureIgnoreCase ) && assetName != "" )
							{	
								string[] splitName = assetName.Split( "/"[0] );
								
								// ADD PRESET TO PENDING LIST:
								mPendingAssets.Add( assetName );

								// CREATE RESOURCE URL FOR LOADER:
								string url = DATA_LOCATION + splitName[0];
								RsResourceManager.Load( url, new RsResourceEventHandler( this, "ResourceEventHandler" ) );
							}
						}
					}
				}
				
				if ( mPendingAssets.Count == 0 )
				{
					pState = State.READY;
				}
				else
				{
					// WE ARE READY TO PROCESS ASYNC LOAD PENDING LIST...
					pState = State.LOADING;
				}
			}
		}
		
		public void     ResourceEventHandler    ( string               inURL,
			                                      RsResourceLoadEvent  inEvent,
		                                          float                inProgress,
		                                          object               inObject )
		{
			if ( inEvent == RsResourceLoadEvent.COMPLETE )
			{
				for( int i = 0; i < mPendingAssets.Count; )
				{
					string[] assetName = mPendingAssets[i].Split( "/"[0] );

					if ( inURL.Contains( assetName[0] ) )
					{
						mPendingAssets.RemoveAt( i );
					}
					else
					{
						++i;
					}
				}
				
				// IF STATE IS READY...
				if ( mPendingAssets.Count == 0 && pState != State.LOADING_PREP )
				{
					// SET STATE TO READY
					pState = State.READY;
				}
			}
		}
	}

	// STYLE CONTAINER TYPE:
	// THIS IS A CONTAINER OBJECT FOR A LIST OF STYLE OBJECTS:
	[Serializable]
	public class StyleContainer
	{
		// PUBLIC VARIABLES:
		public Style[]			_Styles;		// ARRAY OF STYLES FOR THIS PART

		private UtTable.Record mStyleListRec;	// STYLE TABLE RECORD
		
		// PROTECTED VARIABLES:
		protected List<string> mPendingStyleTables = new List<string>(); // ASYNC LIST OF PENDING STYLES
		
		// PUBLIC VARIABLES:
		public EventHandlerList mEventDelegate = new EventHandlerList(); // STYLE EVENT DELEGATE

		// GET PROPERTIES:
		public bool pHasPendingStyles
		{
			get { return mPendingStyleTables.Count > 0; }
		}

		public virtual string pName
		{
			get { return ""; }
		}

		public virtual UtTable.Record pStyleListRec
		{
			get { return mStyleListRec; }
			set { mStyleListRec = value; }
		}

		public virtual void	SetupStyles         ()
		{
			// IF STYLE LIST TABLE RECORD EXISTS...
			if ( mStyleListRec != null && mStyleListRec.Exists() )
			{
				SetupStylesFromListTable( mStyleListRec );
			}
		}
		
		// API:
		public bool 	SetupNextListEntry	()
		{
			if ( mStyleListRec != null )
			{
				string tableName = "";

				while( mStyleListRec.Exists() )
				{
					int unlockLevel = (int)mStyleListRec[ "tfUnlock" ];
					
					if ( unlockLevel >= AvPartAssets.GetUnlockLevel() )
					{
						tableName = (string)mStyleListRec[ "tfTable" ];
						mStyleListRec++;
						break;
					}
					
					mStyleListRec++;
				}
				
				if ( tableName != "" )
				{				
					mPendingStyleTables.Add ( tableName );

					// IF THIS IS THE ONLY PENDING STYLE...
					if ( mPendingStyleTables.Count == 1 )
					{
						LoadPendingStyles();
					}
					else
					{
						UnityEngine.Debug.Log( "TABLE ADDED NOT LOADED: " + tableName );
					}

					// BRANCH:
					return true;
				}
			}
			
			// BRANCH:
			return false;
		}

		// API:
		public void 	SetupStyles		( UtTable inTable )
		{
			// FOR EACH RECORD IN TABLE...
			foreach( UtTable.Record record in inTable )
			{
				// ADD STYLE TO LIST:
				AddStyle( record );
			}
		}

		// API:
		public void 	AddStyle( UtTable.Record inRecord )
		{
			int fieldIndex = inRecord.pTable.GetFieldIndex( "tfTexture" );
			int arraySize  = inRecord.GetArraySize        ( fieldIndex );
			
			string styleName = (string)inRecord[ "tfIcon" ];
			
			Style style = FindStyle( styleName );
			
			// IF THIS IS THE FIRST INSTANCE OF THIS STYLE...
			if ( style == null )
			{
				style        = new Style();
				style._Name  = styleName;

				UnityEngine.Debug.Log( "NEW STYLE ADDED: " + styleName + ", TO CONTAINER: " + pName + ", TEXTURE COUNT: " + arraySize );

				style.pStyleRecord = inRecord;
				
				int newArraySize = 1;
				
				// IF THE STYLES ARRAY HAS BEEN INITIALIZED...
				if ( _Styles != null )
				{
					newArraySize = _Styles.Length + 1;
				}
				
				// RESIZE THE STYLES ARRAY:
				Array.Resize( ref _Styles, newArraySize );
				
				// NOW WE CAN ADD IT TO THE STYLE VARIATIONS ARRAY:
				_Styles[ newArraySize - 1 ] = style;
				
				// IF WE HAVE A DELEGATE AVAILABLE..
				if ( mEventDelegate != null )
				{
					// NOTIFY INTERESTED PARTIES THAT A STYLE WAS ADDED:
					mEventDelegate.SendEvent( EventType.STYLE_ADDED, pName, style );
				}
			}
		}

		// API:
		public Style	FindStyle	( string inName )
		{
			// IF WE HAVE STYLES...
			if ( _Styles != null )
			{
				foreach( Style style in _Styles )
				{
					if ( style != null )
					{
						if ( style._Name == inName )
						{
							return style;
						}
					}
				}
			}
			
			// STYLE NOT FOUND!
			return null;
		}

		// API:
		public void		SetupStylesFromListTable	( UtTable.Record inTableRec )
		{
			// SETUP STYLES FROM LIST TABLE RECORD:
			for( ;inTableRec.Exists(); inTableRec++ )
			{
				// PRE CULL BY UNLOCK LEVEL:
				int unlockLevel = (int)inTableRec[ "tfUnlock" ];

				// IF IS UNLOCKED...
				if ( unlockLevel >= AvPartAssets.GetUnlockLevel() )
				{
					string tableName = (string)inTableRec[ "tfTable" ];
					
					// SAVE NAME OF TABLE REFERENCED BY THIS ENTRY:
					mPendingStyleTables.Add ( tableName );
				}
			}
			
			// BEGIN PROCESS OF LOADING STYLES:
			LoadPendingStyles();
		}
		
		public void		LoadPendingStyles	()
		{
			// FOR EACH PENDING STYLE...
			while( mPendingStyleTables.Count > 0 )
			{
				string[] splitTableName = mPendingStyleTables[0].Split( "/"[0] );

				// IF THIS IS MASTER TABLE VO...
				if ( splitTableName.Length == 1 )
				{
					UtDebug.Assert( splitTableName[0].StartsWith( "tn" ), "INVALID TABLE NAME" );
					UtDebug.Assert( AvPartAssets.GetInstance().mMasterTables != null, "MASTER TABLE IS NULL" );
					
					mPendingStyleTables.RemoveAt( 0 );
					
					UtTable table;
					
					if ( AvPartAssets.GetInstance().mMasterTables.TryGetValue( splitTableName[0], out table ) )
					{
						if( table != null )
						{
							UnityEngine.Debug.Log( "SETUP STYLES FROM TABLE: " + splitTableName[0] );
							UnityEngine.Debug.Log( table.ToString() );
							SetupStyles( table );
						}
						else
						{
							UnityEngine.Debug.LogError( "ERROR: STYLE TABLE " + splitTableName[0] + " IS NULL!!" );
						}
					}
					else
					{
						UnityEngine.Debug.LogError( "ERROR: STYLE TABLE " + splitTableName[0] + " NOT FOUND!!" );
					}
				}
				else
				{
					// CREATE RESOURCE URL FOR LOADER:
					string url = DATA_LOCATION + splitTableName[0];

					RsResourceManager.Load( url, new RsResourceEventHandler( this, "StyleListTableEventHandler" ) );
					break;
				}
			}
		}
		
		public void     StyleListTableEventHandler    ( string               inURL,
											          	RsResourceLoadEvent  inEvent,
											          	float                inProgress,
											          	object               inObject )
		{
			if ( inEvent == RsResourceLoadEvent.COMPLETE || inEvent == RsResourceLoadEvent.ERROR )
			{
				string assetName = mPendingStyleTables[0];
				
				mPendingStyleTables.RemoveAt( 0 );
				
				string[] splitName = assetName.Split( "/"[0] );

				if ( !inURL.Contains( splitName[0] ) )
				{
					UnityEngine.Debug.LogError( "ERROR: INCORRECT URL AT TOP OF PENDING ASSET LIST: " + assetName + " vs " + inURL );
				}
				else
				{
					switch( inEvent )
					{
						case RsResourceLoadEvent.COMPLETE:
						{
							// WE WISH TO LOAD THE TABLE OUT OF THE ASSET BUNDLE:
							RsBundle bundle = (RsBundle)inObject;

							UnityEngine.Debug.Log( "STYLE TABLE EVENT URL: " + inURL + ", IS " + ( bundle == null ? "INVALID" : "VALID" ) );
							UnityEngine.Debug.Log( "ATTEMPT TO LOAD TABLE: " + assetName + ", TABLE XML: " + splitName[1] );

							TextAsset tableXML = (TextAsset)bundle.Load( splitName[1], typeof(TextAsset) );

							Dictionary< string, UtTable > tableCollection = new Dictionary< string, UtTable >();

							UtDataIO.TableCollectionResAssign( tableXML.bytes, tableCollection );

							UtTable table;

							if ( tableCollection.TryGetValue( splitName[2], out table ) )
							{
								if( table != null )
								{
									UnityEngine.Debug.Log( "SETUP STYLES FROM TABLE: " + splitName[2] );
									UnityEngine.Debug.Log( table.ToString() );
									SetupStyles( table );
								}
								else
								{
									UnityEngine.Debug.LogError( "ERROR: STYLE TABLE " + splitName[2] + " IS NULL!!" );
								}
							}
							else
							{
								UnityEngine.Debug.LogError( "ERROR: STYLE TABLE " + splitName[2] + " NOT FOUND!!" );
							}
						}
						break;
						
						case RsResourceLoadEvent.ERROR:
						{
							UnityEngine.Debug.LogError( "ERROR: UNABLE TO DOWNLOAD STYLE BUNDLE: " + inURL );
						}
						break;
					}
				}

				// LOAD THE NEXT PENDING STYLE IF WE CAN:
				LoadPendingStyles();
			}
		}
	}

	// SHARED STYLE TYPE:
	// THIS IS A CONTAINER OBJECT FOR SHARED STYLE DATA:
	[Serializable]
	public class SharedStyle : StyleContainer
	{
		// PROTECTED VARIABLES:
		protected bool mPendingSetup;  // SETUP WAITING FOR STYLE LIST RECORD?

		// PUBLIC VARIABLES:
		public string _Name = "";     // STYLE NAME
		
		public override string pName
		{
			get { return _Name; }
		}

		public override UtTable.Record pStyleListRec
		{
			get
			{
				return base.pStyleListRec;
			}

			set
			{
				// LOCAL COPY FROM PARENT VALUE:
				base.pStyleListRec = value;

				// IF THIS STYLE CONTAINER ALREADY HAS PENDING SETUP...
				if ( mPendingSetup )
				{
					// PERFORM THE PENDING SETUP OPERATION NOW..
					base.SetupStyles();
				}

				mPendingSetup = false;
			}
		}
		
		public override void	SetupStyles         ()
		{
			// IF STYLE LIST RECORD EXISTS...
			if ( pStyleListRec != null )
			{
				base.SetupStyles();
			}
			else
			{
				// SETUP OPERATION IS PENDING...
				mPendingSetup = true;
			}
		}
	}

	// VARIATION TYPE:
	// THIS IS A CONTAINER OBJECT FOR GEOMETRY/STYLE VARIATION DATA.  THIS INCLUDES:
	// * POINTER TO GEOMETRY DATA:
	// * POINTER TO TEXTURE DATA:
	//
	// THIS IS A DATA STRUCTURE TO LET US ITERATE INSTANCES AND THEIR CORRESPONDING TEXTURES:
	[Serializable]
	public class Variation : AvPart.StyleContainer
	{
		// PUBLIC VARIABLES:
		public string		 _Name = "";				// VARIATION NAME
		public int           _UnlockLevel;              // USER LEVEL AT WHICH ASSET IS UNLOCKED
		public Texture		 _Icon;						// VARIATION ICON
		public Geometry[]	 _Geometry;         		// ARRAY MAPPNG MESH NAMES & TRANSFORM BONES TO STRUCTURED DATA, VARIATIONS
		
		// PROTECTED VARIABLES:
		protected List<string> mPendingAssets = new List<string>(); // ASYNC LOAD ASSETS
		private bool		   mPendingDefaultStyle;		// WAITING FOR STYLE TO LOAD?
		private UtTable.Record mVariationRecord;          // PART TABLE RECORD
		public State           _State;                      // ASSET LOADING STATE

		// GET PROPERTIES:
		public override string pName
		{
			get { return _Name; }
		}

		public Texture pIcon
		{
			get
			{
				// ONLY RETURN ICON WHEN VARIATION DATA IS LOADED...
				if ( pState == State.READY )
				{
					// IF VARIATION DATA MANAGER ICON IS NOT SET...
					if ( _Icon == null )
					{
						_Icon = AvPart.AssetLoader.Load< Texture >( mVariationRecord, "tfIcon" );
					}
					
					// RETURN VARIATION ICON:
					return _Icon;
				}
				
				return null;
			}
		}
		
		public Geometry[] pGeometry
		{
			get
			{
				// ONLY RETURN GEOMETRY WHEN VARIATION DATA IS LOADED...
				if ( pState == State.READY )
				{
					// IF THERE IS VARIATION DATA...
					if ( _Geometry != null )
					{
						// FOR EACH GEOMETRY DATA ARRAY...
						foreach( Geometry geometry in _Geometry )
						{
							// NOTE: NOT ALL VARIATIONS HAVE GEOMETRY DATA!!

							// SKIP GEOMETRY ELEMENTS WITHOUT DATA:
							if ( geometry._Name.Equals( "NULL", StringComparison.CurrentCultureIgnoreCase ) || geometry._Name == "" )
							{
								continue;
							}

							// IF WE NEED TO LOAD THE PREFAB...
							if ( geometry._Prefab == null )
							{
								string[] splitName = geometry._Name.Split( "/"[0] );
								
								RsBundle bundle = (RsBundle)RsResourceManager.Load( DATA_LOCATION + splitName[0], null );
								
								if ( bundle != null )
								{
									geometry._Prefab = (Transform)bundle.Load( splitName[1], typeof(Transform) );
									
									if ( geometry._Prefab != null )
									{
										UnityEngine.Debug.Log( "LOADED GEO: " + splitName[1] );
									}
									else
									{
										UnityEngine.Debug.LogError( "ERROR: GEO NOT LOADED: " + splitName[1] );
										return null;
									}
								}
								else
								{
									UnityEngine.Debug.LogError( "ERROR: ASSET BUNDLE NOT LOADED: " + splitName[0] );	
								}
							}
						}
					}
					
					// RETURN GEOMETRY INFO:
					return _Geometry;
				}

				// GEOMETRY NOT AVAILABLE YET
				return null;
			}
		}
		
		public UtTable.Record pVariationRecord
		{
			get { return mVariationRecord; }
			set { mVariationRecord = new UtTable.Record( value ); }
		}

		public State pState
		{
			get { return _State; }
			set { _State = value; }
		}
		
		public bool pLocked
		{
			get { return _UnlockLevel < AvPartAssets.GetUnlockLevel(); }
		}

		// API:
		public void     Load                    () // ASYNCHRONOUSLY LOAD ASSETS FOR THIS PART
		{
			// IF VARIATION DOES NOT EXIST ALREADY...
			if ( pState == State.NOT_LOADED )
			{
				// SET STATE TO LOADING PENDING...
				pState = State.LOADING_PREP;

				// ADD VARIATION ICON ASSET TO LOAD LIST:
				{
					// GET ICON ASSET NAME:
					string assetName  = (string)mVariationRecord[ "tfIcon" ];
					string[] splitName = assetName.Split( "/"[0] );
					
					// ADD ASSET TO PENDING LIST:
					mPendingAssets.Add( assetName );
					
					// CREATE RESOURCE URL FOR LOADER:
					string url = DATA_LOCATION + splitName[0];
					RsResourceManager.Load( url, new RsResourceEventHandler( this, "ResourceEventHandler" ) );
				}

				// ADD VARIATION GEOMETRY ASSETS TO LOAD LIST:
				{
					int fieldIndex = mVariationRecord.pTable.GetFieldIndex( "tfGeo" );
					int arraySize  = mVariationRecord.GetArraySize        ( fieldIndex );
				
					// FOR EACH GEOMETRY ELEMENT...
					for( int i = 0; i < arraySize; i++ )
					{
						// GET ASSET NAME:
						string assetName = mVariationRecord.GetArrayElementValue< string >( fieldIndex, i );
						
						// NOTE: NOT ALL VARIATIONS HAVE GEOMETRY DATA!!

						// IF FIELD ELEMENT EXISTS...
						if ( !assetName.Equals( "NULL", StringComparison.CurrentCultureIgnoreCase ) && assetName != "" )
						{	
							string[] splitName = assetName.Split( "/"[0] );
							
							// ADD GEOMETRY TO PENDING LIST:
							mPendingAssets.Add( assetName );
							
							// CREATE RESOURCE URL FOR LOADER:
							string url = DATA_LOCATION + splitName[0];
							UnityEngine.Debug.Log( "-------------------------------- ADDING RESOURCE EVENT DELEGATE FOR URL: " + url );
							RsResourceManager.Load( url, new RsResourceEventHandler( this, "ResourceEventHandler" ) );
						}
					}
				}
				
				// ADD STYLE DATA ASSETS TO LOAD LIST:
				{
					bool setupDefaultStyle = false;
					
					// IF THIS PART DOES NOT HAVE A LIST OF STYLES...
					if ( _Styles == null )
					{
						setupDefaultStyle = true;
					}
					// IF THIS PART HAS A _Styles ARRAY, BUT NO ELEMENTS...
					else if ( _Styles.Length < 1 )
					{
						setupDefaultStyle = true;
					}
					// IF THE FIRST STYLE EXISTS...
					else if ( _Styles[0] != null )
					{
						_Styles[0].Load();
					}

					// IF WE NEED TO SETUP THE DEFAULT STYLE...
					if ( setupDefaultStyle )
					{
						if ( pStyleListRec != null && pStyleListRec.Exists() )
						{
							mPendingDefaultStyle = true;
							UnityEngine.Debug.Log( "-------------------------------- ADDING STYLE EVENT DELEGATE" );
							mEventDelegate.AddEvent( new AvPart.EventHandler( StyleUpdateEventHandler ) );
						}
					}
				}
				
				pState = State.LOADING;

				// IF WE HAVE NO ASSETS PENDING IN THE LOAD ARRAY...
				if( mPendingAssets.Count == 0 )
				{
					if ( mPendingDefaultStyle )
					{
						UnityEngine.Debug.Log( "-------------------------------- NO MORE PENDING ASSETS" );
						// SETUP NEXT LIST ENTRY FOR STYLE:
						bool returnValue = SetupNextListEntry();
						UnityEngine.Debug.Log( "-------------------------------- NEXT ENTRY RETURNED: " + returnValue );
					}
					else
					{
						// WE ARE DONE ASYNC LOADING POPULATE THE ARRAYS:
						pState = State.READY;
					}
				}
			}
		}
		
		public void     ResourceEventHandler    ( string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject )
		{
			UnityEngine.Debug.Log( "-------------------------------- RESOURCE EVENT: " + inEvent + ", FOR URL: " + inURL );

			if ( inEvent == RsResourceLoadEvent.COMPLETE )
			{
				for( int i = 0; i < mPendingAssets.Count; )
				{
					string[] assetName = mPendingAssets[i].Split( "/"[0] );
					
					if ( inURL.Contains( assetName[0] ) )
					{
#if UNITY_EDITOR // THIS BLOCK CONTAINS DEBUGGING CODE, CULLED FROM DISTRIBUTION BUILD
						Debug.Log( "REMOVING ASSET BUNDLE, URL: " + inURL );
#endif
						mPendingAssets.RemoveAt( i );
					}
					else
					{
						++i;
					}
				}
				
				// IF STATE IS READY...
				if ( mPendingAssets.Count == 0 && pState != State.LOADING_PREP )
				{
					// IF WE ARE WAITING ON STYLE TO LOAD...
					if ( mPendingDefaultStyle )
					{
						// SETUP NEXT LIST ENTRY FOR STYLE:
						SetupNextListEntry();
					}
					else
					{
#if UNITY_EDITOR // THIS BLOCK CONTAINS DEBUGGING CODE, CULLED FROM DISTRIBUTION BUILD
						Debug.Log( "NO MORE PENDING VARIATION ASSETS, CHANGING STATE TO READY" );
#endif
						pState = State.READY;
					}
				}
			}
		}
		
		public void		StyleUpdateEventHandler		( EventType inType, string inName, System.Object inData )
		{
			// IF EVENT TYPE IS STYLE ADDED..
			if ( inType == EventType.STYLE_ADDED )
			{
				if ( mPendingDefaultStyle )
				{
					mPendingDefaultStyle = false;

					Style styleData = (Style)inData;
					styleData.Load();

					// IF STATE IS READY...
					if ( mPendingAssets.Count == 0 && pState != State.LOADING_PREP )
					{
						// WE ARE DONE ASYNC LOADING POPULATE THE ARRAYS:
						pState = State.READY;
					}
				}
			}
		}
	}
	
	// ASSET LOADER TYPE:
	// THIS TYPE CONTAIN STATIC ASSET LOADING HELPER FUNCTIONS
	public class AssetLoader
	{
		// STATIC API:
		public static TYPE Load< TYPE >( UtTable.Record inRecord, string inField ) where TYPE : UnityEngine.Object
		{
			// GET ASSET NAME:
			string assetData = (string)inRecord[ inField ];
			
			if ( assetData == null )
			{
				UnityEngine.Debug.Log( "WARNING: UNABLE TO GET DATA FROM FIELD: " + inField );
				return null;
			}
			
			string[] splitData = assetData.Split( "/"[0] );
			
			if ( splitData == null )
			{
				UnityEngine.Debug.LogError( "ERROR: MALFORMED RESOURCE ID: " + assetData );
				return null;
			}
			
			if ( splitData.Length < 2 )
			{
				UnityEngine.Debug.LogError( "ERROR: MALFORMED RESOURCE ID: " + assetData );
				return null;
			}
			
			RsBundle bundle	 = (RsBundle)RsResourceManager.Load( DATA_LOCATION + splitData[0], null );
			
			if ( bundle == null )
			{
				UnityEngine.Debug.LogError( "ERROR: ASSET BUNDLE NOT LOADED: " + splitData[0] );
				return null;
			}
			
			TYPE asset = (TYPE)bundle.Load( splitData[1], typeof(TYPE) );
			
			if ( asset == null )
			{
				UnityEngine.Debug.LogError( "ERROR: ASSET NOT LOADED: " + splitData[1] );
				return null;
			}

#if UNITY_EDITOR // THIS BLOCK CONTAINS DEBUGGING CODE, CULLED FROM DISTRIBUTION BUILD
			Debug.Log ( "ASSET LOADED: " + splitData[1] );
#endif
			return asset;
		}
		
		public static TYPE[] LoadArray< TYPE >( UtTable.Record inRecord, string inField ) where TYPE : UnityEngine.Object
		{
			int fieldIndex = inRecord.pTable.GetFieldIndex( inField );
			
			if ( fieldIndex == -1 )
			{
				UnityEngine.Debug.Log( "WARNING: FIELD DOES NOT EXIST: " + inField );
				return null;
			}
			
			int arraySize = inRecord.GetArraySize  ( fieldIndex );
			
			if ( arraySize == 0 )
			{
				UnityEngine.Debug.Log( "WARNING: FIELD DATA ARRAY HAS NO ELEMENTS: " + inField );
				return null;
			}

			TYPE[] preloadData = new TYPE[ arraySize ];

			for( int i = 0; i < preloadData.Length; i++ )
			{			
				string assetData = inRecord.GetArrayElementValue< string >( fieldIndex, i );
				
				if ( assetData == null )
				{
					UnityEngine.Debug.LogError( "ERROR: UNABLE TO GET DATA FROM ARRAY ELEMENT: " + i + ", " + inField );
					return null;
				}
				
				// IF ARRAY ELEMENT IS VALID...
				if ( !assetData.Equals( "NULL", StringComparison.CurrentCultureIgnoreCase ) && assetData != "" )
				{
					string[] splitData = assetData.Split( "/"[0] );
					
					if ( splitData == null )
					{
						UnityEngine.Debug.LogError( "ERROR: MALFORMED RESOURCE ID: " + assetData );
						return null;
					}
					
					if ( splitData.Length < 2 )
					{
						UnityEngine.Debug.LogError( "ERROR: MALFORMED RESOURCE ID: " + assetData );
						return null;
					}
					
					RsBundle bundle	 = (RsBundle)RsResourceManager.Load( DATA_LOCATION + splitData[0], null );
					
					if ( bundle == null )
					{
						UnityEngine.Debug.LogError( "ERROR: ASSET BUNDLE NOT LOADED: " + splitData[0] );
						return null;
					}
					
					preloadData[i] = (TYPE)bundle.Load( splitData[1], typeof(TYPE) );
					
					if ( preloadData[i] == null )
					{
						UnityEngine.Debug.LogError( "ERROR: ASSET NOT LOADED: " + splitData[1] );
						return null;
					}

					UnityEngine.Debug.Log ( "ASSET LOADED: " + splitData[1] );
				}
				else // IF ARRAY ELEMENT IS NOT VALID...
				{
					UnityEngine.Debug.Log( "NOTE: NULL FIELD DATA FROM ARRAY ELEMENT: " + i + ", " + inField );
					UtDebug.Assert( preloadData[i] == null, "DEFAULT TYPE IS NOT NULL!!!" );
				}
			}

			return preloadData;
		}
	}
}
