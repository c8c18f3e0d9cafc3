/*
 * Runs a grid minigame in which the player collects items placed on a board's correct tiles. It
 * also includes a separate random maze carver. GridGameNPCMaze hooks the base pattern's lifecycle:
 * NotifyStartRoom places and voices the NPC, SetupGameBoard seeds items, and StartGame hides the
 * end tiles and arms a countdown showing the collect count. NotifyEndMove, Tick and RestartGame
 * spend moves and reset the round. _mazeGameType picks between mode 0, which restarts when moves
 * run out, and mode 1, which restarts when the timer expires. Look and PlaceDistractors share
 * _hitcount marks on grid nodes: 0 means unreached, 1 means reached, and 2 means on the found
 * route.
 */
using System;
using UnityEngine;

public class GridGameNPCMaze :  GridGamePattern
{
	public int _powerUp = 10;
	public int _mazeGameType = 0;
	public float _fogMin = 30;
	public float _fogMax = 200;
	/// <summary>
	/// Target cell of Look's search, set by FindSolutionRoute.
	/// </summary>
	public int 	_finalx;
	public int 	_finaly;	
	public bool _found;
	public int _correctFreq;
	public int _correctPathCnt;
	
	static int _counter;
	/// <summary>
	/// Cast to uint and passed to ResetTimer in StartGame as the countdown's starting value.
	/// </summary>
	public int _msPerGrid= 900;

	/// <summary>
	/// _doIntro starts at 1 so that the first NotifyStartRoom plays the intro and moves it to 2.
	/// </summary>
	public GridGameNPCMaze() : base()
	{
		_voIntro = null;
		_voRetry = null;
		_voFinish = null;
		_voHelp = null;
		_numRetryVo = 1;
		_fogMin = 30;
		_fogMax = 200;
		_doIntro = 1;
		_msPerGrid = 900;
	}
	
	private string CreateInstruction()
	{
		return "Collect all the items before time runs out.";
	}
	/// <summary>
	/// In mode 1 the end tile refuses entry once any move has been counted. Before that, or in mode
	/// 0, the base rule decides.
	/// </summary>
	public override bool CheckMoveTo(int destx, int desty) {
		//maze = no final tile until game starts
		if (_mazeGameType == 1 && destx == _gameEndGridX && desty == _gameEndGridY && mGridManager.mUiGridScript._numMoves > 0) {
			return false;
		}
		else {
			return base.CheckMoveTo(destx, desty);
		}
	}
	public override void NotifyStartRoom() {
		mGridManager.mUiGridScript.ShowInstruction(false);
		
		// The NPC stands one column right of the end tile. That tile's floor is made visible first
		// so its position can anchor the avatar before the teleport effect.
		_gridNPC = new GridPlayer();
		_gridNPC._avatar = GameObject.Find("PfCJKMF");
		SetAnimVisibility(ref _gridNPC._avatar, true);
		
		_gridNPC._curLocX = _gameEndGridX+1;
		_gridNPC._curLocY = _gameEndGridY;
		_gridArray[_gridNPC._curLocX, _gridNPC._curLocY].SetVisibility(ref _gridArray[_gridNPC._curLocX, _gridNPC._curLocY]._floorObj, true);
		_gridNPC._avatar.transform.position =_gridArray[_gridNPC._curLocX, _gridNPC._curLocY]._floorObj.transform.position;

		mGridManager.TeleportToWithEffect(ref _gridNPC, _gridNPC._avatar.transform.position);
		
		_gridNPC._avatar.animation.CrossFade("EngageTalkNorm", 0.5f);
		_gridNPC._avatar.animation.wrapMode = WrapMode.Loop;		
		
		// The intro branch runs once because _doIntro becomes 2, so later room starts reach the
		// chest-count branch instead.
		if (_doIntro==1){
			
			_doIntro = 2;
			
			_voIntro = "DlgCJCatIntro";
			_voFinish = "DlgCJCatPos";
			_voRetry = "DlgCJCatWrong";
			_voHelp = "DlgCJCatHelp";
			_voFinalFinish = "DlgCJCatEnd";
			
			_numRetryVo = 1;
			
			DoNPCIntro();
		}
		else if (_powerUpCnt > 1 && _powerUpCnt < 5) {
		
			AudioClip sound = null;
			// _powerUpCnt picks which clip to load from the asset bundle, and the clip plays on
			// the VO pool only if the load returned non-null.
			switch (_powerUpCnt)
			{
			case 1: sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCat2Chests"); break;
			case 2: sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCat3Chests"); break;
			case 3: sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCat4Chests"); break;
			case 4: sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCat5Chests"); break;
			}
			if (sound != null){
				SnChannel.Play(sound, "VO_Pool", false);
			}
		}
			
		// The base start runs last, after the NPC is placed and voiced.
		base.NotifyStartRoom();
	}	
	
	
	public override void StartGame( ) {	
		base.StartGame();
		_numRetryVo = 1;
	
		// The end tile and the tile to its left both lose their floor once play starts.
		_gridArray[_gameEndGridX, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX, _gameEndGridY]._floorObj, false);
		_gridArray[_gameEndGridX - 1, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX - 1, _gameEndGridY]._floorObj, false);
		
		mGridManager.mUiGridScript.ShowTimer(true);
		mGridManager.mUiGridScript.ShowMoves(true);
		mGridManager.mUiGridScript.ShowExitHelp(true);

		// With forward timing off, the timer counts down from _msPerGrid.
		mGridManager.mUiGridScript._timingForward = false;
		mGridManager.mUiGridScript.ResetTimer((uint)_msPerGrid);
		Debug.Log("_fallEnd  = "+_fallEnd);

		// _powerUpCnt is clamped to _absPowerUpCnt when it grew past it or the last round ended in
		// a fall. The fall flag is then cleared so it affects one start only, and the result
		// becomes the displayed move count.
		if (_powerUpCnt > _absPowerUpCnt || _fallEnd) {
			_powerUpCnt = _absPowerUpCnt;
		}		
		_fallEnd = false;

		Debug.Log("GridGamePattern  StartGame");
		Debug.Log("\t_powerUpCnt = "+_powerUpCnt);
		
		mGridManager.mUiGridScript.SetMoves(_powerUpCnt);
	}
	
	
	public override void RestartGame() {
		
		if (_mazeGameType == 1){
			mGridManager.mUiGridScript._timing = false;
		}
		
		// The avatar is set idle before the base restart and moved idle again after the power-up
		// count is reset.
		_gridAvatar._moveState = GridPlayer.MOVESTATE.eIdle;
		base.RestartGame();
		ResetPowerUpCnt();

		mGridManager.MoveAvatar(ref _gridAvatar, GridPlayer.MOVESTATE.eIdle);		
	}
	
	//===========================================================================
	//maze = counts directions with no walls with at least 2 exits
	int CountEmptyAdjacents(int x, int y)
	{
		// Counts neighbours that have a floor object and a false GetVisibility result, but returns
		// the sum only when one axis has both sides open. Left, right and up open gives 3, while
		// left and up alone give 0. It reads x±1 and y±1 without bounds checks, so x and y must
		// stay off the array edge.
		int horizempty = 0;
		int vertempty = 0;
		
		//horiz
		if ( _gridArray[x + 1, y]._floorObj != null && _gridArray[x + 1, y].GetVisibility(ref _gridArray[x, y -1 ]._floorObj)==false)
		{
			horizempty++;
		}
		if ( _gridArray[x - 1, y]._floorObj != null && _gridArray[x - 1, y].GetVisibility(ref _gridArray[x, y -1 ]._floorObj)==false)
		{
			horizempty++;
		}
		
		// vert
		if ( _gridArray[x, y + 1]._floorObj != null && _gridArray[x, y + 1].GetVisibility(ref _gridArray[x, y -1 ]._floorObj)==false)
		{
			vertempty++;
		}
		if ( _gridArray[x, y - 1]._floorObj != null && _gridArray[x, y - 1].GetVisibility(ref _gridArray[x, y -1 ]._floorObj)==false)
		{
			vertempty++;
		}
		
		// map exits
		if (horizempty>1 || vertempty>1) {
			return horizempty + vertempty;
		}
		return 0;
	}
	
	//maze = find out how many correct squares are in a path
	void FindSolutionRoute()
	{
		// The target is the middle column of the bottom row, and the search starts in that column
		// on the top row; with _gameLeft 2 and _gameRight 10, _finalx is 6. _found and _powerUpCnt
		// are reset so Look can count the items it places.
		_finalx = _gameLeft + ((_gameRight - _gameLeft)/2);			
		_finaly = _gameBottom;     //end at bottom
		
		_found = false;
		_powerUpCnt = 0;
		
		Look(_finalx, _gameTop);
	}

	//cave = once the board's path is laid, the items to collect go on it
	public override void SetupGameBoard(int startx, int starty, int endx, int endy, int left, int top, int right, int bottom)
	{
		// PlaceCorrect runs after the base setup because it needs tiles already marked eCorrect.
		base.SetupGameBoard(startx, starty, endx, endy, left, top, right, bottom);
		PlaceCorrect();
	}

	//cave = add radom correct items to any correct square that doesn't already have one
	void PlaceCorrect()
	{
		int 	rndx, rndy;
		int 	i;		
		
		i = 0;
		// The loop advances only on an eCorrect tile without an item, so the range must hold at
		// least _powerUpCnt such tiles for it to finish. Columns span _gameLeft to _gameRight-1
		// and rows span _gameBottom to _gameTop-1, since the modulo never reaches the width or
		// height; equal edges divide by zero.
		while (i < _powerUpCnt) {
			rndx = (UnityEngine.Random.Range(0, 255) % (_gameRight - _gameLeft)) + _gameLeft;
			rndy = (UnityEngine.Random.Range(0, 255) % (_gameTop - _gameBottom)) + _gameBottom;

			if (_gridArray[rndx, rndy]._gameState != GGNODESTATE.eCorrect  ||  _gridArray[rndx, rndy]._itemObj != null ) {
				continue;
			}
			i++;
			_gridArray[rndx, rndy].AddItem("PfCaveCollectGood", null, false, true);
		}	
	}
	
	//maze = solve!
	bool Look(int locx, int locy) {
	
		// This shared field is reset on each entry. Once the target is reached no further calls
		// start, so on unwind it counts route cells back from the target without another reset. In
		// mode 0 the target's starting value is random, so the target itself may get no item.
		_correctPathCnt = 0;
		if (_mazeGameType == 0) {
			_correctPathCnt = UnityEngine.Random.Range(0, 64) % _powerUp;
		}
		// Cells outside the board, already reached, or neither eCorrect nor eFinishNext end this
		// branch.
		if (locx < _gameLeft || locx > _gameRight || locy < _gameBottom || locy > _gameTop || _gridArray[locx,locy]._hitcount!=0 ||
			(_gridArray[locx, locy]._gameState != GGNODESTATE.eCorrect && _gridArray[locx, locy]._gameState != GGNODESTATE.eFinishNext)) {
			_gridArray[locx, locy]._hitcount = 1;
			return false;
		}
		
		_gridArray[locx, locy]._hitcount = 1;
		if (locx == _finalx && locy == _finaly) {
			_found = true;
		}	
		// Neighbours are tried left, right, down, up, each only while the target is unfound, so
		// the first route reached is the one kept.
		if (!_found) {
			Look(locx - 1, locy);
		}
		if (!_found) {
			Look(locx + 1, locy);
		}
		if (!_found) {
			Look(locx, locy - 1);
		}
		if (!_found) {
			Look(locx, locy +1);
		}
		
		// On unwind each route cell gets _hitcount 2. An item is placed when the running count is
		// a multiple of the current _powerUp, which is then re-rolled to 4..18. In mode 1 the
		// target starts at 0 and gets an item; if _powerUp rolls 7 the next item lands at count 7,
		// and if that rolls 5 the next lands at count 10.
		if (_found) {
			_gridArray[locx, locy]._hitcount = 2;
			
			if (_correctPathCnt % _powerUp == 0) {
				_powerUp = 4 + UnityEngine.Random.Range(0, 64) % 15;
				_powerUpCnt++;
				_gridArray[locx, locy].AddItem("PfCaveCollectGood", null, false, true);
			}
			_correctPathCnt++;
			return true;
		}
		
		// Dead ends stay at 1, so PlaceDistractors, which looks for 0, skips every cell Look
		// reached.
		_gridArray[locx, locy]._hitcount = 1;
		return false;			
	}	

	//maze = add random items to non-correct squares
	void PlaceDistractors() {	
		// The first pass only checks whether any visible, unreached cell exists. The second pass
		// puts an item on every freq-th such cell, scanning rows bottom to top and columns left to
		// right; with _powerUp 10, freq is 17, so the 17th, 34th and so on get one.
		int numGoodOpen = 0;
		for (int locy = _gameBottom; locy <= _gameTop; locy++) {
			for (int locx = _gameLeft; locx <= _gameRight; locx++) {
				if (_gridArray[locx,locy]!=null && _gridArray[locx,locy]._hitcount==0 && _gridArray[locx,locy].GetVisibility(ref _gridArray[locx, locy]._floorObj)){
					numGoodOpen++;
				}
			}
		}
		if (numGoodOpen == 0){
			return;
		}

		int freq = _powerUp + 7;

		numGoodOpen = 0;
		for (int locy = _gameBottom; locy <= _gameTop; locy++) {
			for (int locx = _gameLeft; locx <= _gameRight; locx++) {
				if (_gridArray[locx,locy]!=null && _gridArray[locx,locy]._hitcount==0 && _gridArray[locx,locy].GetVisibility(ref _gridArray[locx, locy]._floorObj)){
					numGoodOpen++;
					if (numGoodOpen % freq == 0) {
						_gridArray[locx, locy].AddItem("PfCaveCollectGood", null, true, true);
					}			
				}
			}
		}
	}	
	
	
	
	public override void Tick(){
		
		// In mode 1 an expired timer restarts the round unless the avatar stands on the start
		// tile. base.Tick runs in every case.
		if (_mazeGameType == 1){
			if (_playing){
				if (mGridManager.mUiGridScript._expired){
					
					if (_gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._gameState != GGNODESTATE.eStart) {
						RestartGame();
					}
				}
			}
		}	
		
		base.Tick();
	}
	
	

	public override void EndGame(bool win)
	{
		// The end clip plays only when the tile the avatar ends on holds a decor object.
		mGridManager.mUiGridScript.ShowTimer(false);
		mGridManager.mUiGridScript.ShowMoves(false); 

		base.EndGame(win);
		
		GridNode endNode = _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY];
			
		if (endNode._decorObj!=null) {	
			AudioClip sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatEnd");
			SnChannel.Play(sound, "Music_Pool", false);
		}		
	}
	
	public override void NotifyEndRoom()
	{
		base.NotifyEndRoom();
	}
	
	public override void SndCallback(uint state, string soundID){
		base.SndCallback(state, soundID);
	}
	
	

	
	public override void NotifyEndMove(ref GameObject obj) {
		
		if(obj == _gridAvatar._avatar ) {
			
			bool bIncCount = false;
			
			if (_playing) {
	
				GGNODESTATE state = _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._gameState;
				
				// A move is spent on every tile except the start tile.
				if (state != GGNODESTATE.eStart) {
					mGridManager.mUiGridScript.DecMoves();
				}	
				Debug.Log("mGridManager.mUiGridScript.DecMoves(0);");
				
				bIncCount = true;
				
				// SFX Y chest				
				if (state == GGNODESTATE.eCorrect && _numSteps == _gameTop - _gameBottom) {
					// Plays once, since _voPositive is nulled afterwards, and only on an eCorrect
					// tile when _numSteps equals _gameTop - _gameBottom.
					if (_voPositive != null){
						AudioClip sound = (AudioClip)mGridManager.mCurrentAssetBundle.Load(_voPositive);
						SnChannel.Play(sound, "VO_Pool", false);
						_voPositive = null;
					}			
				}
			}
			
			// _numMoves is raised before base.NotifyEndMove and DecMoves is called again after it,
			// so the base handler runs with this move already counted.
			if (bIncCount){
				mGridManager.mUiGridScript._numMoves++;
			}

			base.NotifyEndMove(ref obj);
			
			if (bIncCount){
				mGridManager.mUiGridScript.DecMoves();
				Debug.Log("mGridManager.mUiGridScript.DecMoves(1);");
			}
			
			// noncorrect end sqaure ends time game
			if (_mazeGameType == 0 && _playing && mGridManager.mUiGridScript._numMoves < 0 && _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._gameState != GGNODESTATE.eFinish && mGridManager._allowInput) {
				RestartGame();
			}					
		}
		
	}
}

/// <summary>
/// Wall flags for one maze cell, where 1 is a wall and 0 an opened side. Every cell starts fully
/// walled.
/// </summary>
public class Box {
    private int left, right, top, bottom;

    public Box()
    {
        left = right = top = bottom = 1;
    }

    public void settop(int value)
    {
        top = value;
    }

    public void setbottom(int value)
    {
        bottom = value;
    }

    public void setleft(int value)
    {
        left = value;
    }

    public void setright(int value)
    {
        right = value;
    }

    public int getright()
    {
        return right;
    }

    public int getleft()
    {
        return left;
    }

    public int gettop()
    {
        return top;
    }

    public int getbottom()
    {
        return bottom;
    }
}

public class Maze
{
    /// <summary>
    /// Both arrays are row-major, so cell (x, y) sits at y * width + x.
    /// </summary>
    public Box[] mazeboxes;
    public bool[] visited;

    public int width, height;
   
    public System.Random sr = new System.Random();

    public Maze(int mwidth, int mheight)
    {
        width = mwidth;
        height = mheight;

        mazeboxes = new Box[width * height];
        for (int i = 0; i < mazeboxes.Length;i++ )
        {
            mazeboxes[i] = new Box();
        }

        visited = new bool[width * height];
        for (int i = 0; i < visited.Length; i++)
        {
            visited[i] = false;
        }

        // Carving starts in the middle column of the last row; with width 5 and height 4 that is
        // (2, 3), index 17.
        visit(width / 2, height - 1);
    }

    private bool canmove(int x, int y)
    {
        return (canmoveup(x, y) || canmovedown(x, y) || canmoveleft(x, y) || canmoveright(x, y));
    }

    private bool canmoveleft(int x, int y)
    {
        // Each direction check needs an in-range neighbour that is not yet visited. Up is y-1 and
        // down is y+1.
        return ((x > 0) && !visited[y * width + (x - 1)]);
    }

    private bool canmoveright(int x, int y)
    {
        return ((x < (width - 1)) && !visited[y * width + (x + 1)]);
    }

    private bool canmoveup(int x, int y)
    {
        return ((y > 0) && !visited[(y - 1) * width + x]);
    }

    private bool canmovedown(int x, int y)
    {
        return ((y < (height - 1)) && !visited[(y + 1) * width + x]);
    }

    /// <summary>
    /// Depth-first carve: mark the cell, then draw random directions 0..3 until no unvisited
    /// neighbour remains. A valid draw clears the shared wall in both cells and recurses, so
    /// recursion depth can reach width * height.
    /// </summary>
    private void visit(int x, int y)
    {
        visited[y * width + x] = true;
        int index = y * width + x;
        int draws = 0;

        while (canmove(x, y))
        {
            int dir = UnityEngine.Random.Range(0,4);
            switch (dir) 
            {
                case 0:
                    //right
                    if (canmoveright(x, y)) 
                    {
                        mazeboxes[index].setright(0);

                        int newindex = y * width + (x + 1);
                        mazeboxes[newindex].setleft(0);

                        visit(x + 1, y);
                    }
                    break;
                case 1:
                    // left
                    if (canmoveleft(x,y)) {
                        mazeboxes[index].setleft(0);

                        int newindex = y * width + (x - 1);
                        mazeboxes[newindex].setright(0);

                        visit(x - 1, y);
                    }
                    break;
                case 2:
                    // down
                    if (canmovedown(x,y)) {
                        mazeboxes[index].setbottom(0);

                        int newindex = (y + 1) * width + x;
                        mazeboxes[newindex].settop(0);

                        visit(x, y + 1);
                    }
                    break;
                case 3:
                    // up
                    if (canmoveup(x,y)) {
                        mazeboxes[index].settop(0);

                        int newindex = (y - 1) * width + x;
                        mazeboxes[newindex].setbottom(0);

                        visit(x, y - 1);
                    }
                    break;
            }
            // Each call stops after 257 draws, counting failed ones, which can leave unvisited
            // neighbours uncarved.
            draws++;
            if (draws > 256)
            {
                //something wrong
                break;
            }
        }
    }
}
