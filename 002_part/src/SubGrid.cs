/*
 * Builds and runs one section of a grid walking game: a rectangular room of GridNode cells is laid
 * out and filled with floor prefabs, extra terrain pieces and decorations, and the avatar's moves
 * across it are then animated and judged. CreateType drives the build through CreateRectRoom,
 * DoRectRoom, DoWall and PlaceWalls and then FillOutSecondaryFloor. It needs mGridManager,
 * _gridSize and _startNode set first, because placed objects are positioned from _startNode's
 * floor object. At run time Tick calls MoveToSlice each frame, which finishes a move in
 * NotifyEndMove and may hand over to the next section through the manager. Cell highlighting and
 * flashing keep two counters, _nbHilited and _nbFlashing, which decide whether Tick checks
 * highlight timers; clips named by _voIntro, _voHelp and the finish fields come from the manager's
 * asset bundle.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public partial class SubGrid {
	
	/// <summary>
	/// _doIntro moves through stages: DoNPCIntro sets it to 3 when no intro needs playing, and
	/// SndCallback only finishes an intro while it is 2, then sets it to 3 so the finish runs once.
	/// </summary>
	public int _doIntro = 1;
	/// <summary>
	/// When true, NotifyStartRoom, NotifyEndMove and SndCallback walk the avatar on through cells
	/// outside the game area; when false, MoveToSlice handles the idle animation after each move
	/// instead.
	/// </summary>
	public bool _autoWalkBetween = true;
	
	public GridManager mGridManager;
	
	/// <summary>
	/// Links the section to its manager; input, camera, audio, prefabs and tables are all reached
	/// through mGridManager.
	/// </summary>
	public SubGrid(GridManager gm) {
		Debug.Log("SubGrid Constructor");
		mGridManager = gm;
		_autoWalkBetween = true;
	}
	
	/// <summary>
	/// Leaves mGridManager null, so it has to be set before any method that goes through the
	/// manager is called.
	/// </summary>
	public SubGrid() {
	}
	
	/// <summary>
	/// Shows or hides every SkinnedMeshRenderer under go, children included, and leaves other
	/// renderer types as they are.
	/// </summary>
	public void SetAnimVisibility(ref GameObject go, bool onoff) {
		Component[] renderers = go.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (onoff)
            {
                renderer.renderer.enabled = true;
            }
            else
            {
                renderer.renderer.enabled = false;
            }
        }
	}
	
	public GridPlayer _gridAvatar;
	public GridPlayer _gridNPC;
	public SubGrid _next;
	
	/// <summary>
	/// Indexed [x,y]; a higher x places objects toward negative world x and a higher y toward
	/// positive world z, relative to the start cell. Row _gridHeight-1 is the start row and the
	/// room is built downward to row 0.
	/// </summary>
	public GridNode[,] _gridArray;
	
	/// <summary>
	/// After CreateRectRoom, _endNode and _exitNode are the same cell: the centre of the final wall
	/// row. _startNode is read for its floor position by PlaceWalls, SecondaryPlace and
	/// PreSecondaryPlaceHack.
	/// </summary>
	public GridNode _startNode;
	public GridNode _endNode;
	public GridNode _exitNode;
	/// <summary>
	/// _startGridX/_startGridY are set by CreateGridPtrArray to the centre column and top row;
	/// _endGridX/_endGridY follow the last centre cell placed by DoRectRoom or DoWall.
	/// </summary>
	public int _startGridX;
	public int _startGridY;
	public int _endGridX;
	public int _endGridY;
	/// <summary>
	/// Finish cell of the game area as passed to SubSetupGameBoard.
	/// </summary>
	public int _gameEndGridX;
	public int _gameEndGridY;
	
	public int _roomType;
	public int _length;
	public int _floorWidth;
	public float _incline;
	public uint _gameFloor;
	
	/// <summary>
	/// Game-area bounds from SubSetupGameBoard; _gameTop is the larger y, since the tests are y
	/// &lt;= top and y &gt;= bottom.
	/// </summary>
	public int _gameLeft;
	public int _gameTop;
	public int _gameRight;
	public int _gameBottom;
	public int _gridWidth;
	public int _gridHeight;
	
	public float _gridSize;

	public GRIDGAMETYPE _gameType;

	/// <summary>
	/// -1 means no transition target; MoveToSlice only looks for the end cell when this holds
	/// another value.
	/// </summary>
	public int _transitionToTargetID;

	string _decorationTableID;
	/// <summary>
	/// Set by StartGame and cleared by EndGame; CheckMoveTo and NotifyEndMove behave differently
	/// while it is true.
	/// </summary>
	public bool _playing = false;
	
	public float _endNodeDirection;
	
	/// <summary>
	/// 0 means idle; DoNPCIntro sets it to 1 and Tick counts it up once per call until it passes
	/// 20.
	/// </summary>
	public int _doNPCIntroNext = 0;
	
	public string _voIntro;
	public string _voFinish;
	public string _voFinalFinish;
	public string _voRetry;
	public string _voHelp;
	public string _voPositive;

	public int _voFinishCnt;
	public uint _numRetryVo;

	public int _stepcounter;
	
	/// <summary>
	/// NotifyEndMove calls this the first time the avatar stands on the eStart cell while not
	/// playing; it resets the step count that NotifyEndMove raises after every move.
	/// </summary>
	public virtual void StartGame() {
		_playing = true;
		_numSteps = 0;
		if (mGridManager.mIdleMgr) {
			mGridManager.mIdleMgr.StartIdles();
		}
	}
	
	public uint _numSteps;
	
	/// <summary>
	/// Counts of cells with a steady highlight and of cells flashing; Tick calls CheckHiLiteTimer
	/// only while either is above zero, so every increment needs a matching decrement.
	/// </summary>
	public uint _nbHilited=0;
	public uint _nbFlashing=0;

	/// <summary>
	/// MoveToSlice only teleports and moves to the next section when this is 1.
	/// </summary>
	public uint _transitionToTargetType;
	
	public bool _showingFloor;
	
	/// <summary>
	/// Per-frame step. Only the NORMAL state moves anything; FALLING and REWARD hand the frame to
	/// the manager's sequences, and DONE returns before the highlight and intro counters run, so
	/// those stop while the avatar is done.
	/// </summary>
	public virtual void Tick() {
		if (_gridAvatar._state == AVATARSTATES.NORMAL) {
			MoveToSlice(ref _gridAvatar,true);
		}
		else if (_gridAvatar._state == AVATARSTATES.FALLING) {
			mGridManager.GridFailFallSequence();
		}
		else if (_gridAvatar._state == AVATARSTATES.REWARD) {
			mGridManager.GridRewardSequence();
		}
		else if (_gridAvatar._state == AVATARSTATES.DONE) {
			return;
		}
		
		if (_nbHilited > 0 || _nbFlashing > 0) {
			CheckHiLiteTimer();
		}
		
		// Delays the NPC talk animation by about 20 calls after DoNPCIntro: starting from 1, the
		// counter reaches 21 on the twentieth call, is reset to 0 and the crossfade runs once.
		if (_doNPCIntroNext != 0) {
			_doNPCIntroNext += 1;
			if (_doNPCIntroNext > 20) {
				_doNPCIntroNext = 0;
				_gridNPC._avatar.animation.CrossFade("EngageTalkNorm",.5f);			
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Only type 0 builds anything: a rectangular room with 6 gap columns and 1 wall column per
	/// side, 4-row porches at both ends, then the extra terrain fill.
	/// </summary>
	public void CreateType(ref GridNode startgrid, int type) {
		if (type == 0) {
			CreateRectRoom(ref startgrid,  _length, _floorWidth,6,1,0,4,4,_incline);
			FillOutSecondaryFloor();
		}
	}
	
	
	/// <summary>
	/// Places type 0 pieces along one fixed row first, then random pieces of types 4, 3, 2 and 1 in
	/// that order with target counts 10, 4, 8 and 8, then fills every cell still empty with type 0,
	/// and finally adds 15 decorations. Decorations come last because they need cells already
	/// marked by the terrain passes.
	/// </summary>
	private void FillOutSecondaryFloor() {
	
		Dictionary<string,UtTable> tableDict = new Dictionary<string,UtTable>();
		UtDataIO.TableCollectionResAssign( mGridManager.mTableTerrain.bytes, tableDict );
		// The Dictionary indexer throws if the parsed collection has no table under this key.
		UtTable terraintable = tableDict["tnCatacombTerrain"];

		PreSecondaryPlaceHack(ref terraintable,0);
		SecondaryPlace(ref terraintable,4,10);
		SecondaryPlace(ref terraintable,3,4);
		SecondaryPlace(ref terraintable,2,8);
		SecondaryPlace(ref terraintable,1,8);
		SecondaryPlace(ref terraintable,0,-1);
		
		SecondaryPlaceDecorations(ref mGridManager.mDecorTable, 0,15);
	}
	
	
	/// <summary>
	/// Uses the first table row whose tfType equals type for the prefab name and footprint size.
	/// With count -1 it covers every remaining empty cell; otherwise it drops pieces on random
	/// cells until count of them fit, giving up after 100 failed tries in a row.
	/// </summary>
	private void SecondaryPlace(ref UtTable table, int type, int count) {
		int cnt = 0;
		int runcnt = 0;
		string objectstr = null;
		int sizex=0;
		int sizey=0;
		int i,n;
		int stype=0;
                                              
		n = table.GetRecordCount( );
		for( i=0; i<n; i++ )
        {
			int index = table.GetFieldIndex( "tfType" );
			stype = table.GetValue<int>( index, i );
			
			if (stype == type) {
				index = table.GetFieldIndex( "tfObject" );
				objectstr = table.GetValue<string>( index, i );
			
				index = table.GetFieldIndex( "tfSizeX" );
				sizex = table.GetValue<int>( index, i );
			
				index = table.GetFieldIndex( "tfSizeY" );
				sizey = table.GetValue<int>( index, i );
			
				break;
			}
		}
		// Fill mode: rows below 5 stay unturned, the top row gets a zero turn, and other cells are
		// turned -90 degrees on the lower-x side of the start column or +90 on its higher-x side.
		if (count == -1) {
			for (int y=0; y < _gridHeight; y++) {
				for (int x=0; x < _gridWidth; x++) {
					if (_gridArray[x,y] == null || _gridArray[x,y]._filled == 0) {
						// One _gridSize step per column and row away from the start cell, with x
						// mirrored; e.g. _gridSize 2, _startGridX 10, _startGridY 18 and cell
						// (7,4) give an offset of (6, 0, -28) from _startNode's floor.
						Vector3 pos = new Vector3(_gridSize*(_startGridX-x),0f,_gridSize*(y-_startGridY));
						pos += _startNode._floorObj.transform.position;
						_gridArray[x,y].Create(objectstr,pos,Quaternion.identity);
					
						// A _filled value of 2+type marks a terrain piece; DoRectRoom, DoWall and
						// PlaceWalls use 1, and SecondaryPlaceDecorations tests against this
						// value.
						_gridArray[x,y]._filled = 2+stype;
						int wallside = -1;
						if (y < 5) { 
							wallside=0;
						}
						if (y >= _startGridY) {
							wallside=3;
						}
						if (wallside == -1 && x < _startGridX) {
							wallside=1;
							int tmp = sizex;
							sizex = sizey;
							sizey = tmp;
						}
						else if (wallside == -1 && x > _startGridX) {
							wallside=2;
							int tmp = sizex;
							sizex = sizey;
							sizey = tmp;
						}
						if (wallside == 1) {
						_gridArray[x,y]._floorObj.transform.Rotate(0f,-90f,0f,Space.World);
						}
						else if (wallside == 2) {
							_gridArray[x,y]._floorObj.transform.Rotate(0f,90f,0f,Space.World);
						}
						else if (wallside == 3) {
							_gridArray[x,y]._floorObj.transform.Rotate(0f,0f,0f,Space.World);
						}
					}
				}
			}
		}
		else {
			int basex = sizex;
			int basey = sizey;
			while (cnt<count) {
				sizex = basex;
				sizey = basey;
				if (runcnt >= 100) {
					break;
				}
				runcnt++;
			
				// Random.Range with int arguments excludes 100, so values 0 to 99 wrap onto the
				// grid; with 21 columns, columns 0 to 15 come up five times each and 16 to 20 four
				// times.
				int x = Random.Range(0,100)%_gridWidth;
				int y = Random.Range(0,100)%_gridHeight;
				int wallside = -1;
				// Cells on either side of the start column swap the footprint because the piece
				// gets a quarter turn below; the start column itself keeps the table size and no
				// turn.
				if (wallside == -1 && x < _startGridX) {
					wallside=1;
					// Each try starts from the table sizes, so only this try's side decides the
					// footprint.
					int tmp = sizex;
					sizex = sizey;
					sizey = tmp;
				}
				else if (wallside == -1 && x > _startGridX) {
					wallside=2;
					int tmp = sizex;
					sizex = sizey;
					sizey = tmp;
				}
			
				// The anchor cell must be empty, and so must every footprint cell from (x,y)
				// toward higher x and y; cells past the grid edge are skipped, so a piece may hang
				// over the edge. spacefull stays true only when nothing in the footprint is
				// filled.
				if (_gridArray[x,y] == null || _gridArray[x,y]._filled == 0) {
					bool spacefull = true;
					for (int yy=y; yy < y+sizey; yy++) {
						for (int xx=x; xx < x+sizex; xx++) {
							if (xx < _gridWidth && yy < _gridHeight) {
								if (_gridArray[xx,yy] != null && _gridArray[xx,yy]._filled != 0) {
									spacefull = false;
								}
							}
						}
					}
					if (spacefull) {
					
						Vector3 pos = new Vector3(_gridSize*(_startGridX-x),0f,_gridSize*(y-_startGridY));
						pos += _startNode._floorObj.transform.position;
						_gridArray[x,y].Create(objectstr,pos,Quaternion.identity);
					
						// Centres the piece over its footprint: e.g. sizex 3 and sizey 2 shift it
						// by -_gridSize in x and +_gridSize/2 in z, matching the mirrored x and
						// positive z of higher grid indices.
						Vector3 newpos = new Vector3(-(sizex-1)*_gridSize/2,0f,(sizey-1)*_gridSize/2);
						_gridArray[x,y]._floorObj.transform.position = _gridArray[x,y]._floorObj.transform.position + newpos;
						if (wallside == 1) {
							_gridArray[x,y]._floorObj.transform.Rotate(0f,-90f,0f,Space.World);
						}
						else if (wallside == 2) {
							_gridArray[x,y]._floorObj.transform.Rotate(0f,90f,0f,Space.World);
						}
						else if (wallside == 3) {
							_gridArray[x,y]._floorObj.transform.Rotate(0f,0f,0f,Space.World);
						}
						
						_gridArray[x,y]._filled = 2+stype;

						// A success resets runcnt, so the 100-try limit counts misses in a row,
						// not the total.
						cnt++;
						runcnt=0;
					
						// Marks the whole footprint that lies inside the grid, so later tries and
						// later passes treat it as occupied.
						for (int yy=y; yy < y+sizey; yy++) {
							for (int xx=x; xx < x+sizex; xx++) {
								if (xx < _gridWidth && yy < _gridHeight) {
									_gridArray[xx,yy]._filled = 2+stype;
								}
							}
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Places pieces of the given type along the row four above _endGridY, from
	/// _endGridX-_floorWidth to _endGridX+_floorWidth, skipping the three centre columns; e.g.
	/// _endGridX 10 and _floorWidth 3 cover columns 7, 8, 12 and 13. These cells are filled before
	/// the random passes, so those passes avoid them.
	/// </summary>
	private void PreSecondaryPlaceHack(ref UtTable table, int type) {
		string objectstr = null;
		int i,n;
		int stype=0;
                                              
		n = table.GetRecordCount( );
		for( i=0; i<n; i++ ) {
			int index = table.GetFieldIndex( "tfType" );
			stype = table.GetValue<int>( index, i );
			
			if (stype == type) {
				index = table.GetFieldIndex( "tfObject" );
				objectstr = table.GetValue<string>( index, i );
				break;
			}
		}
		
		Vector3 pos;
		int y = _endGridY+4;
		int x = _endGridX-_floorWidth;
		for (x=_endGridX-_floorWidth; x <= _endGridX+_floorWidth; x++) {
			if (x >= _endGridX-1 && x <= _endGridX+1) {
				continue;
			}
			
			pos = new Vector3(_gridSize*(_startGridX-x),0f,_gridSize*(y-_startGridY));
			pos += _startNode._floorObj.transform.position;
			_gridArray[x,y].Create(objectstr,pos,Quaternion.identity);
			
			_gridArray[x,y]._filled = 2+stype;
		}
	}
	

	
	/// <summary>
	/// Walks the decoration table from a random row, one row per decoration, and for each looks for
	/// a random cell in rows 2 to 1+(_gridHeight-_gridHeight/2) that has a floor object, no
	/// decoration yet, and _filled of at least the row's tfType plus 2. With _gridHeight 19 that is
	/// rows 2 to 11.
	/// </summary>
	private void SecondaryPlaceDecorations(ref UtTable table, int type, int count) {
		int cnt = 0;
		int runcnt = 0;

		int tblrows = table.GetRecordCount( );
		
		int tableentry = Random.Range(0,100)%tblrows;
		
		string objectstr = null;
		int sizeStored = 0;

		int halfHeight = (_gridHeight/2);

		while (cnt<count) {
			
			// Advances before reading, so the first decoration uses the row after the random pick.
			tableentry++;
			tableentry %= tblrows;
			int x = Random.Range(0,100)%_gridWidth;
			int y = 2+Random.Range(0,100)%(_gridHeight-halfHeight);
			// Each decoration gets up to 100 cell picks; if all of them miss, cnt is not raised
			// and the outer loop tries again with the next table row.
			runcnt=0;
			
			bool loop = false;
			int index = table.GetFieldIndex( "tfObject" );
			objectstr = table.GetValue<string>( index, tableentry );
			index = table.GetFieldIndex( "tfType" );
			// tfType here works as a threshold on _filled: only cells marked by a terrain pass of
			// that type or higher qualify, and plain floor cells, marked 1, never do for tfType 0
			// or above.
			sizeStored = table.GetValue<int>( index, tableentry );
			
			while (!loop && runcnt<100) {
				if (_gridArray[x,y]._filled >= sizeStored+2 && _gridArray[x,y]._floorObj != null && _gridArray[x,y]._decorObj == null) {
					loop = true;
					_gridArray[x,y].AddDecor(objectstr,ref _gridArray[x,y]._floorObj);
					cnt++;
					runcnt=0;
				}
				else {
					x = Random.Range(0,100)%_gridWidth;
					y = 2+Random.Range(0,100)%(_gridHeight-halfHeight);
					runcnt++;

				}
			}
		}
	}


	
	/// <summary>
	/// Marks every existing cell inside the bounds as eClear first and then overwrites the four
	/// special cells, so start, finish and their neighbours win even inside the rectangle.
	/// eStartNext is one row lower than the start and eFinishNext one row higher than the finish,
	/// so starty must be at least 1 and endy below _gridHeight-1.
	/// </summary>
	public void SubSetupGameBoard(int startx, int starty, int endx, int endy, int _left, int _top, int _right, int _bottom) {
		
		_gameLeft = _left;
		_gameTop = _top;
		_gameRight = _right;
		_gameBottom = _bottom;
		_gameEndGridX = endx;
		_gameEndGridY = endy;
		
		for ( int y=0; y < _gridHeight; y++) {
			for (int x = 0; x < _gridWidth; x++ ) {
				if (_gridArray[x,y]!=null) {
					if (x >= _left && y <= _top && x <= _right && y >= _bottom) {
						_gridArray[x,y]._gameState = GGNODESTATE.eClear;
					}
				}
			}
		}
		_gridArray[startx,starty]._gameState = GGNODESTATE.eStart;
		_gridArray[endx,endy]._gameState = GGNODESTATE.eFinish;
		_gridArray[startx,starty-1]._gameState = GGNODESTATE.eStartNext;
		_gridArray[endx,endy+1]._gameState = GGNODESTATE.eFinishNext;
		
		return;
	}
	
	/// <summary>
	/// Re-textures with the manager's mGameFloor only those cells whose floor came from PfGameFloor
	/// and whose state is eOff or eClear.
	/// </summary>
	public virtual void ApplyColors() {
		for ( int y=0; y < _gridHeight; y++) {
			for (int x = 0; x < _gridWidth; x++ ) {
				if (_gridArray[x,y]._floorObj != null) {
					if (_gridArray[x,y]._gameState == GGNODESTATE.eOff ||  _gridArray[x,y]._gameState == GGNODESTATE.eClear) {
						if (_gridArray[x,y]._floorID == "PfGameFloor")
							UtUtilities.SetObjectTexture(_gridArray[x,y]._floorObj,0,mGridManager.mGameFloor);
					}
				}
			}
		}
		return;
	}
	
	public virtual void NotifyEndRoom() {}
	/// <summary>
	/// Each new section shows the same instruction text; with no intro clip to wait for, auto-walk
	/// starts the avatar at once, otherwise SndCallback starts it after the intro.
	/// </summary>
	public virtual void NotifyStartRoom() {
		
		mGridManager.mUiGridScript.SetInstruction("Keep Going");
		if (_voIntro == null && _autoWalkBetween) {
			
			mGridManager.MoveAvatar(ref _gridAvatar,0);
		}
	}
	
	
	/// <summary>
	/// Every cell gets a fresh GridNode except the start cell, which stays null so CreateRectRoom
	/// can store the caller's existing start node there. The start is the centre column of the top
	/// row: width 21 and height 19 give (10, 18).
	/// </summary>
	private void CreateGridPtrArray(int width, int height) {
		
		_gridWidth = width;
		_gridHeight = height;
		
		_gridArray = new GridNode[_gridWidth,_gridHeight];
		
		_startGridX = (_gridWidth-1)/2;
		_startGridY = _gridHeight-1;
		
		for (int y=0; y<height; y++) {
			for (int x=0; x<width; x++) {
				if (!(x == _startGridX && y == _startGridY)) {
					_gridArray[x,y] = new GridNode();
					_gridArray[x,y].Init();
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Reads every cell without a null check, which holds once CreateRectRoom has stored the start
	/// node.
	/// </summary>
	public void ClearFloorHitCounts() {
		for (int y=0; y<_gridHeight; y++) {
			for (int x=0; x<_gridWidth; x++) {
				_gridArray[x,y]._hitcount = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns a random height for a gap cell: depthincrement*(depthvalue+1) is capped at 100 as
	/// tmp, and the result is 2*(r % tmp)/100 plus 0 or 1. With increment 16, depth 0 gives 0 to
	/// 0.30 and depth 5 (tmp 96) gives 0 to 1.90, each plus 0 or 1, so gaps farther from the floor
	/// can sit higher.
	/// </summary>
	private float SetNodeElevation(int depthvalue, int depthincrement) {
		
		float height = 2.0f;
		
		int tmp = (depthincrement*(depthvalue+1));
		if (tmp > 100) {
			tmp = 100;
		}

		float tmp2 = 1 - (((Random.Range(0,100))%tmp))/100f;
		return (height - height*tmp2 + Random.Range(0,100)%2);	// sub random value to give chance of being lower than previous grid
	}
	
	/// <summary>
	/// Copies each cell's stored _elevation into its floor object's world y; cells without a floor
	/// object are left alone.
	/// </summary>
	public void ApplyElevationChanges() {
		for (int y=0; y<_gridHeight; y++) {
			for (int x=0; x<_gridWidth; x++) {
				if (_gridArray[x,y]!=null && _gridArray[x,y]._floorObj != null) {
					Vector3 pos = _gridArray[x,y]._floorObj.transform.position;
					pos.y = _gridArray[x,y]._elevation;
					_gridArray[x,y]._floorObj.transform.position = pos;
				}
			}
		}
	}
		
	/// <summary>
	/// Width is two floor strips, the centre column, two gap strips and two walls: floorwidth 3
	/// gives 6+1+12+2 = 21. Length is the room plus both porches plus one wall row: 10+4+4+1 = 19.
	/// Each DoRectRoom and DoWall call uses rows downward from the start row, so with this sizing
	/// the wall row lands on row 0. The _length parameter hides the field of the same name.
	/// </summary>
	private void CreateRectRoom(ref GridNode startgrid, int _length, int floorwidth, int interwidth, int wallwidth, int doorloc, int southporchdepth, int northporchdepth, float incline) {
		
		_incline = incline;
		
		int thewidth = ((floorwidth*2) + 1 + interwidth*2 + wallwidth*2);	// includes wall
		int thelength = _length + southporchdepth + northporchdepth 
			
			+ 1	// End room wall
			;
		
		CreateGridPtrArray(thewidth,thelength);
		
		int _startx = _startGridX;
		int _starty = _startGridY;
		
		// set up grid zero item
		_gridArray[_startGridX,_startGridY] = startgrid;

		// Porches use one floor cell per side and widen the gap by floorwidth-1, so a porch row
		// spans the same width as a room row.
		if (southporchdepth != 0 ) {
			DoRectRoom(ref startgrid,ref _startx,ref _starty,southporchdepth,1,(floorwidth+interwidth-1),wallwidth);
		}

		DoRectRoom(ref startgrid,ref _startx,ref _starty,_length,floorwidth,interwidth,wallwidth);

		if (northporchdepth != 0 ) {
			DoRectRoom(ref startgrid,ref _startx,ref _starty,northporchdepth,1,(floorwidth+interwidth-1),wallwidth);
		}
		
		// The wall row covers everything on one side of the centre column; door 2 becomes one door
		// cell per side inside DoWall.
		DoWall(ref startgrid,ref _startx,ref _starty,(floorwidth+interwidth+wallwidth),2,0);
		
		// DoWall passes the last centre cell back through startgrid, so _endNode is the centre of
		// the final row.
		_endNode = startgrid;
		PlaceWalls();
		
	}
	
	
	/// <summary>
	/// Lays length rows. In each row the left pass steps +x and the right pass -x from the centre
	/// column: floorwidth walkable floor cells, then interwidth gap cells with random elevation,
	/// then wallwidth side-wall cells. After the row it moves one row down and creates the centre
	/// floor cell there; a row's own centre comes from the row before or from the start node.
	/// </summary>
	private void DoRectRoom(ref GridNode startgrid, //gridNode to start from
							 ref int startx, 		// gridx to start from & returns furthest right grid
							 ref int starty,		// gridy to start from & returns furthest left grid
							 int length, 			// rows to remain
							 int floorwidth,		// grids in each path
							 int interwidth,		// grids between each path
							 int wallwidth			// grids wide in each side wall
							 ) {
		
		Vector3 pos;
		
		int subGridFrontX = startx;	//save off the first pat
		int subgridx = subGridFrontX;  // current working gridx
		int subgridy = starty;		// current working gridy
		int startgridx = startx;	// start of this callback gridx
		int startgridy = starty;	// start of this callback gridy
		
		// _gridArray[startGridX,_startGridY] holds the original startgrid 
		// it has already been placed by gameobject manager, inherit from the last grid
		
		for ( int trackLengthRemain=length;trackLengthRemain>0;trackLengthRemain--) {
			int elevationDepthValue = 0;
			int positiveDir = 1;
			for ( int pass=0;pass<2;pass++ ) {									// left then right
																						
				for (int trackpass=0;trackpass<floorwidth;trackpass++) {		// place floor board

					subgridx += positiveDir;
																	
					// Offsets are from the node this call started from, not from the global start,
					// which is why startgrid is handed from call to call.
					pos = new Vector3(_gridSize*(startgridx-subgridx),0f,_gridSize*(subgridy-startgridy));
					pos += startgrid._floorObj.transform.position;
					_gridArray[subgridx,subgridy].Create(ref mGridManager.mPfGameFloor,pos,Quaternion.identity);
					_gridArray[subgridx,subgridy]._walkable = 1;
					_gridArray[subgridx,subgridy]._filled = 1;

				}
				
				for (int spacepass=0;spacepass<interwidth;spacepass++) {		// place space between boards
					subgridx += positiveDir;
					_gridArray[subgridx,subgridy].Init();
					
					// fake cave bottom for ramps
					_gridArray[subgridx,subgridy]._elevation = SetNodeElevation(elevationDepthValue,(100/interwidth));
					
					elevationDepthValue++;
				}
				
				for (int wallpass=0;wallpass<wallwidth;wallpass++) {			// wall boards side walls
					subgridx += positiveDir;
					_gridArray[subgridx,subgridy].Init();
				}

				// Back to the centre column with gap depth restarted, so the right pass mirrors
				// the left.
				subgridx = subGridFrontX;
				elevationDepthValue = 0;
				positiveDir = -1;
			}				
			subgridx = subGridFrontX;
			subgridy -= 1;
			startx = subgridx;
			starty = subgridy;
			
			// No centre cell is placed once the step passes row 0, so _exitNode and _endGridY keep
			// the last real row.
			if (subgridy >= 0) {
				pos = new Vector3(_gridSize*(startgridx-subgridx),0f,_gridSize*(subgridy-startgridy));
				pos += startgrid._floorObj.transform.position;
				_gridArray[subgridx,subgridy].Create(ref mGridManager.mPfGameFloor,pos,Quaternion.identity);
				_gridArray[subgridx,subgridy]._walkable = 1;
				_gridArray[subgridx,subgridy]._filled = 1;
				
				_endGridX = subgridx;
				_endGridY = subgridy;
				_exitNode = _gridArray[subgridx,subgridy];
			}
		}
		
		// Hands the last centre cell back so the next call builds on from it.
		startgrid = _exitNode;
	}
	
	
	/// <summary>
	/// Builds one full-width row of walkable floor on both sides of the centre column, then a
	/// centre cell one row lower when that row exists. The door decor is found by name among the
	/// scene's objects and added once, on the first cell placed.
	/// </summary>
	private void DoWall(ref GridNode startgrid, //gridNode to start from
						ref int startx, 		// gridx to start from & returns furthest right grid
						ref int starty,		// gridy to start from & returns furthest left grid
						int width,				// grids in each path
						int door,				// doorway width in grids
						int whichwall			// left or right wall 0 = left True = right,
						) {
		
		Vector3 pos;
		
		int subGridFrontX = startx;	//save off the first pat
		int subgridx = subGridFrontX;  // current working gridx
		int subgridy = starty;		// current working gridy
		int startgridx = startx;	// start of this callback gridx
		int startgridy = starty;	// start of this callback gridy
		
		// _gridArray[startGridX,_startGridY] holds the original startgrid 
		// it has already been placed by gameobject manager, inherit from the last grid
		
		if (door != 0) {
			door--;
		}
		
				int positiveDir = 1;
				int doorplaced = 0;
				for ( int wallpass=0;wallpass<2;wallpass++ ) {						// left then right wall
						
					
					for (int doorPass = 0; doorPass < door; doorPass++) {			// place partial floor
						
						subgridx += positiveDir;
																		
						pos = new Vector3(_gridSize*(startgridx-subgridx),0f,_gridSize*(subgridy-startgridy));
						pos += startgrid._floorObj.transform.position;
						_gridArray[subgridx,subgridy].Create(ref mGridManager.mPfGameFloor,pos,Quaternion.identity);
						_gridArray[subgridx,subgridy]._walkable = 1;
						_gridArray[subgridx,subgridy]._filled = 1;
						
						// hard wiring in a door decor set
						if (doorplaced == 0) {
							GameObject obj = GameObject.Find("PfWallDoorR60x4");
							_gridArray[subgridx,subgridy].AddDecor(ref obj);
							doorplaced++;
							// The door decor on the first door cell is shifted one grid along x
							// and three along z from where AddDecor put it.
							_gridArray[subgridx,subgridy]._decorObj.transform.position = _gridArray[subgridx,subgridy]._decorObj.transform.position + new Vector3(_gridSize*1,0f,_gridSize*(3));
						}
					}
				
					for (int trackpass=0;trackpass<width-door;trackpass++) {		// place floor board
	
						subgridx += positiveDir;
																		
						pos = new Vector3(_gridSize*(startgridx-subgridx),0f,_gridSize*(subgridy-startgridy));
						pos += startgrid._floorObj.transform.position;
						_gridArray[subgridx,subgridy].Create(ref mGridManager.mPfGameFloor,pos,Quaternion.identity);
						_gridArray[subgridx,subgridy]._walkable = 1;
						_gridArray[subgridx,subgridy]._filled = 1;
						
						// hard wiring in a door decor set
						if (doorplaced == 0) {
							GameObject obj = GameObject.Find("PfWallDoorR60x4");
							_gridArray[subgridx,subgridy].AddDecor(ref obj);
							doorplaced++;
							_gridArray[subgridx,subgridy]._decorObj.transform.position = _gridArray[subgridx,subgridy]._decorObj.transform.position + new Vector3(_gridSize*1,0f,0);
						}
	
	
				}

				subgridx = subGridFrontX;
				positiveDir = -1;
			}				
			subgridx = subGridFrontX;
			subgridy -= 1;
			startx = subgridx;
			starty = subgridy;
			
			// With CreateRectRoom's sizing this row is below 0, so no centre cell is added and the
			// wall row's centre stays the exit.
			if (subgridy >= 0) {
				pos = new Vector3(_gridSize*(startgridx-subgridx),0f,_gridSize*(subgridy-startgridy));
				pos += startgrid._floorObj.transform.position;
				_gridArray[subgridx,subgridy].Create(ref mGridManager.mPfGameFloor,pos,Quaternion.identity);
				_gridArray[subgridx,subgridy]._walkable = 1;
				_gridArray[subgridx,subgridy]._filled = 1;
				
				_endGridX = subgridx;
				_endGridY = subgridy;
				_exitNode = _gridArray[subgridx,subgridy];
			}
		
		startgrid = _exitNode;
	}

	
	/// <summary>
	/// Puts one wall prefab at the middle row of each outer column, turned -90 degrees on column 0
	/// and +90 on the last column, and marks both cells filled so later passes skip them.
	/// </summary>
	private void PlaceWalls() {
		
		Vector3 pos;
		
		int x = 0;
		int y = _gridHeight/2;
		pos = new Vector3(_gridSize*(_startGridX-x),0f,_gridSize*(y-_startGridY));
		pos += _startNode._floorObj.transform.position;
		_gridArray[x,y].Create(ref mGridManager.mPfWalls,pos,Quaternion.identity);
		_gridArray[x,y]._filled = 1;
		_gridArray[x,y]._floorObj.transform.Rotate(0f,-90f,0f,Space.World);
		
		x = _gridWidth-1;
		pos = new Vector3(_gridSize*(_startGridX-x),0f,_gridSize*(y-_startGridY));
		pos += _startNode._floorObj.transform.position;
		_gridArray[x,y].Create(ref mGridManager.mPfWalls,pos,Quaternion.identity);
		_gridArray[x,y]._filled = 1;
		_gridArray[x,y]._floorObj.transform.Rotate(0f,90f,0f,Space.World);
	}
	
	/// <summary>
	/// No range check; any int is cast to GRIDGAMETYPE.
	/// </summary>
	public void SetGameType(int gtype) {
		_gameType = (GRIDGAMETYPE)gtype;
	}
	
	/// <summary>
	/// Counts walkable cells going +x from the centre column four rows below the start, which is
	/// the first main-room row when the south porch is 4 deep, stopping at the first null or
	/// non-walkable cell. The centre counts too, so one is taken off.
	/// </summary>
	public int GetFloorWidth() {
		int width = 0;
		
		int x=_startGridX;
		int y=_startGridY-4;
		
		while (_gridArray[x,y] != null && _gridArray[x,y]._walkable == 1) {
			width++;
			x++;
		}
		return width-1;
	}
	
	/// <summary>
	/// Adds the end-cap decor on _endNode and moves it two grids toward +z, back toward the start
	/// side; valid only after CreateRectRoom has set _endNode.
	/// </summary>
	public void SetEndCap() {
		Vector3 pos;
		_endNode.AddDecor(ref mGridManager.mPfWallEndCap);
		pos = _endNode._decorObj.transform.position;
		pos = pos + new Vector3(0f,0f,_gridSize*2);
		_endNode._decorObj.transform.position = pos;
		_endNode._decorObj.transform.Rotate(0f,0f,0f,Space.World);
}
	
	/// <summary>
	/// Limited to the game area recorded by SubSetupGameBoard; before that call the bounds are all
	/// 0.
	/// </summary>
	public void ClearTextures() {
		for (int y=0; y < _gridHeight; y++) {
			for (int x = 0; x < _gridWidth; x++ ) {
				if (_gridArray[x,y]!=null) {
					if (x >= _gameLeft && y <= _gameTop && x <= _gameRight && y >= _gameBottom) {
						_gridArray[x,y].ClearTextures();
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Runs when a move ends. The avatar starts the game on the eStart cell. With auto-walk, cells
	/// outside the game (eOff or eClear) and the end cell trigger the next step at once; otherwise,
	/// while playing, idles restart and, if the avatar is not already idling, the idle loop is
	/// broadcast and a steady highlight on the current cell is cleared. _numSteps counts every
	/// call, auto-walk steps included.
	/// </summary>
	public virtual void NotifyEndMove(ref GameObject obj) {
		
		GridNode gm = _gridArray[_gridAvatar._curLocX,_gridAvatar._curLocY];
		
		// Highlights are reset only when the moved object is the avatar, not the NPC.
		if (obj == _gridAvatar._avatar) {
			ResetHiLitedGrids();
		}
		
		if (gm._gameState == GGNODESTATE.eStart) {
			if (!_playing) {
				StartGame();
			}
		}

		bool movedOn = false;
		if (_autoWalkBetween) {
			if (gm._gameState == GGNODESTATE.eOff || gm._gameState == GGNODESTATE.eClear 
				
				|| (_gridAvatar._curLocX == _endGridX && _gridAvatar._curLocY == _endGridY)
				) {
				gm = _gridArray[_gridAvatar._curLocX,_gridAvatar._curLocY+1];
				mGridManager.MoveAvatar(ref _gridAvatar,0);
				movedOn = true;
			}
		}
	
		if (!movedOn && _playing) {
			
			if (mGridManager.mIdleMgr) {
				mGridManager.mIdleMgr.StartIdles();
			}
					
			if (obj == _gridAvatar._avatar) {
				
				if (!AvAvatar.pAnimation.IsPlaying("Idle")) {
					AvAvatarAnimation avatarAnim = new AvAvatarAnimation("Idle");
                	avatarAnim.mWrapMode = WrapMode.Loop;
                	AvAvatar.pObject.BroadcastMessage("Animate", avatarAnim, SendMessageOptions.DontRequireReceiver);

				
					if (gm._hiLiteSet) {
						SetHiLiteEnable(ref gm,false,0);
					}
				}
			}
		}
		_numSteps++;
	}
	
	/// <summary>
	/// Turns the NPC toward the avatar unless this is a follow-pattern game and another player is
	/// moving. A move runs when _moveState is 1 and its start time has passed, in milliseconds:
	/// position = start + (target-start)*elapsed/_movePeriod, e.g. 250 ms into a 500 ms move is
	/// half way.
	/// </summary>
	public void MoveToSlice(ref GridPlayer gridplayer, bool orienttoplayer ) {

		if (_gridNPC != null && _gridNPC._avatar != null) {
			if (orienttoplayer) {
				if (_gameType != GRIDGAMETYPE.eFollowPattern || _gridNPC == gridplayer) {
					Vector3 dir = _gridAvatar._avatar.transform.position - _gridNPC._avatar.transform.position;
					dir.Normalize();
					_gridNPC._avatar.transform.forward = dir;	
				}
			}
		}
		
		if (gridplayer._moveState == 1 && Time.time*1000 > gridplayer._moveStartTime) {
		
			Vector3 objline = (gridplayer._moveToTarget - gridplayer._moveToStart);
			float curtime = Time.time*1000 - gridplayer._moveStartTime;
			float curpct = curtime/gridplayer._movePeriod;
			
			// we are at the end
			if (curpct > 1) {
				// Snaps to the target so the last frame's overshoot does not remain.
				gridplayer._moveObject.transform.position = gridplayer._moveToTarget;
				gridplayer._moveState = 0;
				
				// game has ended: exit
				bool _gameend = (_exitNode == (_gridArray[gridplayer._curLocX,gridplayer._curLocY]));
				
				// going to the next level: show transition animation
				bool transitionneeded = false;
				// With a transition set, reaching the cell just above _endNode (one row higher,
				// since rows run downward) also ends the game and asks for the transition.
				if (_transitionToTargetID != -1) {
					if (gridplayer._curLocY-1 >= 0) {
						if ( _gridArray[gridplayer._curLocX , gridplayer._curLocY-1 ] == _endNode) {
							_gameend = true;
							transitionneeded = true;
						}
					}
				}
				if (_gameend) {
					// _lastKey -1 is what the idle checks below look for, so with auto-walk off an
					// ending always leaves the avatar idle.
					mGridManager._lastKey = -1;
				}
				
				// With auto-walk off, the avatar drops to idle when _lastKey is -1, the game ended
				// or input is off, but only on an ending or on a cell whose _walkType is 0.
				if (!_autoWalkBetween) {
					if (mGridManager._lastKey == -1 || _gameend || !mGridManager._allowInput) {
					// if placing some animations stand still
						if (_gameend || _gridArray[gridplayer._curLocX,gridplayer._curLocY]._walkType == 0) {
							if (!_gridAvatar._avatar.animation.IsPlaying("Idle")) {
								_gridAvatar._avatar.animation.CrossFade("Idle",.5f);
							}
						}
					}
				}
				
				// Game type 1 routes to the GridGameFollowPattern version of NotifyEndMove through
				// a cast of this object.
				if (mGridManager.mCurrentGameType == 1) {
					GridGameFollowPattern gfp = (GridGameFollowPattern)this;
					gfp.NotifyEndMove(ref gridplayer._moveObject);
				}
				else {
					NotifyEndMove(ref gridplayer._moveObject);
				}
				
				// The transition waits while a reward item is pending; an empty pRewardItem means
				// none.
				if (transitionneeded && GridManager.pRewardItem == "") {
					if (_transitionToTargetType == 1) {
						if (mGridManager._currentGrid._next == null) {
							mGridManager.TeleportToWithEffect(ref _gridAvatar, _endNode._floorObj.transform.position);
						}
						else {
							mGridManager.TeleportToWithEffect(ref _gridAvatar, _endNode._floorObj.transform.position);
						}

						// Input comes back only when the manager reports that it moved to the next
						// section.
						if (mGridManager.GotoNextSub()) {
							mGridManager._allowInput = true;
						}
					}
				}
				
				// clean up last move animation
				if (mGridManager._lastKey == -1 && !_autoWalkBetween) {
					if (!_gridAvatar._avatar.animation.IsPlaying("Idle")) {
						_gridAvatar._avatar.animation.CrossFade("Idle",.5f);
					}
				}
			}
			// move in the middle
			else {
				gridplayer._moveObject.transform.position = gridplayer._moveToStart + (objline*curpct);
			}
		}
	}
	

	/// <summary>
	/// Once playing, or while standing on eStart, any cell except eOff is allowed. Before that only
	/// eOff, eStart and eFinish cells are allowed, so eClear and other board cells are refused
	/// until the game starts.
	/// </summary>
	public virtual bool CheckMoveTo(int destx, int desty) {
		
		if (_playing || _gridArray[_gridAvatar._curLocX,_gridAvatar._curLocY]._gameState==GGNODESTATE.eStart) {
			if (_gridArray[destx,desty]._gameState == GGNODESTATE.eOff) {
				return false;
			}
		}
		else if (_gridArray[destx,desty]._gameState != GGNODESTATE.eOff && _gridArray[destx,desty]._gameState != GGNODESTATE.eStart && _gridArray[destx,desty]._gameState != GGNODESTATE.eFinish) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Ignored while input is already off, so a second failure during a fall does nothing. Type 0
	/// starts the fall: input stops, the state becomes FALLING and the fall timer is set 1000 ms
	/// ahead; Tick then runs the manager's fall sequence each frame.
	/// </summary>
	public void FailGame(int type) {
		
		if (!mGridManager._allowInput) {
			return;
		}
		ResetHiLitedGrids();
		if (type == 0) {
			mGridManager._allowInput = false;
			_gridAvatar._state = AVATARSTATES.FALLING;
			_gridAvatar._fallTimer = Time.time*1000 + 1000;
		}
	}

    public void DoNPCIntro() {
        // Skips the intro when there is no clip or it is the one the manager last played, going
        // straight to the room camera with input on. Otherwise input is blocked while the clip
        // plays, the NPC talk animation starts, and _doNPCIntroNext lets Tick start it again about
        // 20 calls later; SndCallback reopens input when the clip ends.
        if(mGridManager._lastIntro == _voIntro || _voIntro == null) {				
        	mGridManager.ResetCameraToRoom(false);
			mGridManager._allowInput = true;
			_doIntro = 3;
        }
        else {
			mGridManager._allowInput = false;
			AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( _voIntro );
			SnChannel.Play(clip,"",0,false,mGridManager.gameObject);		
						
			_gridNPC._avatar.animation.CrossFade("EngageTalkNorm",.5f);			

			mGridManager._lastIntro=_voIntro;
			_doNPCIntroNext = 1;
		}         
	}
	
	/// <summary>
	/// Static, so it is shared by all instances and the alternation carries on across sections.
	/// </summary>
	static int _controlHelp = 0;
	/// <summary>
	/// In game type 1 it alternates between two fixed clips, flipping _controlHelp between 0 and 1
	/// with XOR; other types play _voHelp, falling back to _voIntro, and play nothing when both are
	/// null.
	/// </summary>
	public void DoHelp() {
		
		if (mGridManager.mCurrentGameType == 1) {
			string[] controlTutorialArray = { "DlgPierCatIdleNextColor","DlgPierCatIdleNextColor2" };
			AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( controlTutorialArray[_controlHelp] );
			SnChannel.Play(clip,"VO_Pool",0,false,mGridManager.gameObject);		

			_controlHelp ^= 1;
			Debug.Log("_controlHelp = " + _controlHelp);
		}
		else {
			if (_voHelp != null) {
				AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( _voHelp );
				SnChannel.Play(clip,"VO_Pool",0,false,mGridManager.gameObject);		
			} 
			else if ( _voIntro != null) {
				AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( _voIntro );
				SnChannel.Play(clip,"VO_Pool",0,false,mGridManager.gameObject);	
			}
		}
	}
	
	/// <summary>
	/// The last section (_next null) plays _voFinalFinish, plus the NPC reaction animation in game
	/// type 1; earlier sections play _voFinish when it is set.
	/// </summary>
	public virtual void EndGame(bool win){
		
		_playing = false;
		mGridManager.mUiGridScript.ShowMoves(false);
		if (_next == null) {
			AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( _voFinalFinish );
			SnChannel.Play(clip,"VO_Pool",0,true,mGridManager.gameObject);		
			
			if(mGridManager.mCurrentGameType == 1)
			{
				_gridNPC._avatar.animation.Play("ReactPosSup");
			}
		}
		else if (_voFinish != null) {
			AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load( _voFinish );
			Debug.Log("AudioClip clip = " + clip);
			SnChannel.Play(clip,"VO_Pool",0,true,mGridManager.gameObject);	
		}
		return;
	}
	
	
	/// <summary>
	/// Acts only on states 3 and 4 for the intro clip while _doIntro is 2: it restores the room
	/// camera and input, sets _doIntro to 3 so this runs once, returns the NPC to its idle
	/// animation and, with auto-walk, starts the avatar moving. One named intro also retargets the
	/// camera to the avatar first.
	/// </summary>
	public virtual void SndCallback(uint state, string soundID) {
		if (state == 4 || state == 3) { 

			if (soundID == _voIntro && _doIntro == 2) {
				if (soundID == "DlgCJCatIntro") {
					Vector3 toposition = new Vector3(0f, 3.5f, 3.1f);
					mGridManager.mCamScript.SetTarget(AvAvatar.pObject.transform);
		            mGridManager.mCamScript.SetMoveToPosition(toposition, 5f);
				}
               	mGridManager.ResetCameraToRoom(false);
				mGridManager._allowInput = true;
				_doIntro = 3;
				_gridNPC._avatar.animation.CrossFade("EngageIdleNorm",.5f);			
				
				if (_autoWalkBetween) {
				mGridManager.MoveAvatar(ref _gridAvatar,0);
				}
			}
		}
	}

	
	public void IncAdditionHiLite() {
		_nbHilited++;
	}
	/// <summary>
	/// Decrements stop at zero, so an extra call cannot wrap the unsigned counters.
	/// </summary>
	public void DecAdditionHiLite() {
		if (_nbHilited>0) {
			_nbHilited--;
		}
	}
	public void IncFlashingCount() {
		_nbFlashing++;
	}
	public void DecFlashingCount() {
		if (_nbFlashing>0) {
			_nbFlashing--;
		}
	}

	
	/// <summary>
	/// Does nothing on a cell with a steady highlight. The phase count is 2*looptimes+1 and each
	/// phase lasts interval/count/2 ms: interval 1000 and looptimes 2 give count 5 and 100 ms
	/// phases. The cell starts lit and the flashing counter stays raised until flashUpdate
	/// finishes.
	/// </summary>
	public void StartFlashing(ref GridNode gm, float interval, int looptimes) {
	
		if (gm._hiLiteSet) {
			return;
		}
		
		gm._flashLoopTimes = looptimes*2+1;
		gm._flashLoopInterval = (interval/(float)gm._flashLoopTimes) * .5f;
		gm._flashLoopTimer = gm._flashLoopInterval;
		
		gm._flashStateHL = true;
		gm._flashHiLiteSet = true;
		SetHiLiteOn(ref gm);

		
		IncFlashingCount();
	}

	/// <summary>
	/// Counts the phase timer down by frame time in ms. Each expiry toggles the light and uses one
	/// count; when the count is already 0 it turns the light off, clears _flashStateHL and lowers
	/// the counter. From count 5 that is six expiries, off, on, off, on, off and a final off,
	/// giving three lit phases. A negative count skips the zero test and toggles without end.
	/// </summary>
	public void flashUpdate(ref GridNode gm) {

			gm._flashLoopTimer -= Time.deltaTime*1000;
			
			if (gm._flashLoopTimer <= 0) {
				if (gm._flashLoopTimes >= 0) {
					if (gm._flashLoopTimes == 0) {
						gm._flashLoopTimer = 0;
						gm._flashStateHL = false;
						SetHiLiteOff(ref gm);
						DecFlashingCount();
						return;
					}
					gm._flashLoopTimes -= 1;
				}
				
				gm._flashLoopTimer = gm._flashLoopInterval;
				gm._flashHiLiteSet = !gm._flashHiLiteSet;
				if (gm._flashHiLiteSet) {
					SetHiLiteOn(ref gm);
				}
				else {
					SetHiLiteOff(ref gm);
				}
				
			}
	}

	/// <summary>
	/// Ignored while the cell is flashing. Turning on is skipped when already lit and turning off
	/// when not lit, so each counter change matches a real change of state. A positive timer is
	/// stored as an absolute time in ms (now + timer); zero or less is stored as it is.
	/// </summary>
	public void SetHiLiteEnable(ref GridNode gm, bool onoff, float timer) {
		
		if (gm._flashStateHL) {
			return;
		}
		
		if (onoff) {
			if (!gm._hiLiteSet) {
				SetHiLiteOn(ref gm);
				gm._hiLiteSet = true;
				if (timer > 0) {
					gm._hiLiteTimer = (Time.time*1000) + timer;
				}
				else {
					gm._hiLiteTimer = timer;
				}
				IncAdditionHiLite();
			}
		}
		else {
			if (gm._hiLiteSet) {
				SetHiLiteOff(ref gm);
				gm._hiLiteSet = false;
				gm._hiLiteTimer = 0;
				DecAdditionHiLite();
			}
		}
	}
	
	/// <summary>
	/// Saves each material's shader by renderer and material index, then swaps in the
	/// VertexLitHighlight shader. The saved array is sized from the renderer count on first use, so
	/// SetHiLiteOff restores correctly only while the floor object keeps the same renderers in the
	/// same order.
	/// </summary>
	public void SetHiLiteOn(ref GridNode gm) {
		Component[] renderers = gm._floorObj.GetComponentsInChildren(typeof(Renderer));
		if (gm._shaders == null) {
			gm._shaders = new Shader[renderers.Length][];
		}
		for (int i = 0; i < renderers.Length; i++) {
			Renderer ren = (Renderer)renderers[i];
			if (gm._shaders[i] == null) {
				gm._shaders[i] = new Shader[ren.materials.Length];
			}
			for (int j=0; j<ren.materials.Length; j++) {
				gm._shaders[i][j] = ren.materials[j].shader;
				ren.materials[j].shader = Shader.Find("VertexLitHighlight");
			}
		}

	}
	
	/// <summary>
	/// Restores the saved shaders by the same renderer and material indices; renderers with no
	/// saved entry are left unchanged.
	/// </summary>
	public void SetHiLiteOff(ref GridNode gm) {
		
		Component[] renderers = gm._floorObj.GetComponentsInChildren(typeof(Renderer));
		for (int i = 0; i < renderers.Length; i++) {
			Renderer ren = (Renderer)renderers[i];
			for (int j=0; j<ren.materials.Length; j++) {
				if (gm._shaders != null && gm._shaders[i] != null) {
					ren.materials[j].shader = gm._shaders[i][j];
				}
			}
		}
	}
	
}
