/*
 * Builds and runs a grid puzzle in which a random path of cells, from just beside the start to a
 * cell next to the finish, is marked correct and textured with a repeating pattern, while cells
 * off the path get other textures. GridGamePattern loads the texture set and fills the pattern
 * with AddPatternEntry, then SetupGameBoard walks the board. Tick drives optional texture shifting
 * and the delayed move-on after EndGame, and NotifyEndMove judges each step: an incorrect cell
 * restarts or fails the run, and the finish wins it. In collecting mode no pattern textures are
 * placed; the moves counter counts items left, and the finish is blocked until it reaches zero.
 * GridGameFollowPattern adds a guide figure that hops along the correct cells to show the pattern
 * before the player may move.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridGamePattern : SubGrid
{
	// Hack.  This is solely to fix a problem with the d key resetting things.
	private float mLast;

	public TextureNode[] _correctPattern;			// array of textures that make up the pattern
	public int _numPatternEntries;					// number of patterns we have in the _correctPattern array
	/// <summary>
	/// Capacity of _correctPattern, set to 10 in the constructor; AddPattern drops any entry past
	/// it.
	/// </summary>
	public int _maxNumPatternEntries;
	public TextureNode[] _availableTextures;		// array of textures that make up our available ones (what we get to choose from)
	public int _numAvailableTextures;				// number of available textures
	/// <summary>
	/// Index drawn by the previous non-nodups pick in AddPatternEntry; -1 means none yet, so the
	/// first draw is never rejected. It is kept across calls.
	/// </summary>
	public int _lastNumAvailableTextures;
	public int _curPatternIndex;					// index into the _correctPattern array
	/// <summary>
	/// Collecting mode only: the percent chance that AddIncorrect leaves a cell incorrect instead
	/// of turning it correct. At 100 it never turns.
	/// </summary>
	public int _fillPercent;						// percentage to fill in the map with semi-random non-correct textures
	/// <summary>
	/// Collecting mode only: the percent chance that each correct cell after the first adds to
	/// _correctCnt.
	/// </summary>
	public int _fillPercentCorrect;
	public int _correctCnt;							// number of correct color keys

	public bool _collectingGame;					// different type of game - collecting items
	/// <summary>
	/// Start cell given to SetupGameBoard; the path begins one row lower (y - 1) and RestartGame
	/// puts the avatar one row higher (y + 1).
	/// </summary>
	public int _startX;
	public int _startY;
	public int _collCnt;							// collection count.
	public int _shiftingType;							// 0 = none, 1 = full
	/// <summary>
	/// Milliseconds between shift passes in Tick.
	/// </summary>
	public float _shiftDelay;
	/// <summary>
	/// Milliseconds a shifted cell keeps its non-zero texture before Tick resets it to texture 0.
	/// </summary>
	public int _shiftHoldTime;
	
	/// <summary>
	/// Millisecond timestamp at which Tick moves the avatar on after EndGame; 0 means nothing is
	/// pending.
	/// </summary>
	public float _moveonTime;
	
	public int _powerUpCnt;
	public int _absPowerUpCnt;
	public bool _fallEnd;

	// void Start() from SubGrid

	public GridGamePattern()
	{
		_shiftingType = 0;			// none
		_shiftDelay = 1000.0f;		// 1 second between node changes
		_curPatternIndex = 0;
		_maxNumPatternEntries = 10;
		_numPatternEntries = 0;
		_fillPercent = 100;
		_fillPercentCorrect = 100;
		_correctCnt = 0;
		_correctPattern = new TextureNode[_maxNumPatternEntries];		// set a max of 10 for now
		_collectingGame = false;
		_lastNumAvailableTextures = -1;
		_stepcounter = 1;
		_moveonTime = 0;
	
	
		// Stored in milliseconds to match Tick's clock.
		mLast = Time.time * 1000;
	}
	
	/// <summary>
	/// Builds _availableTextures from the "tnCatacombTextureSet" table, one entry per record. Each
	/// entry takes its id, description and audio from the tfObject, tfDescription and tfAudio
	/// columns, and its texture is loaded from the current asset bundle by that id.
	/// </summary>
	public void LoadTextureSet()
	{
		Dictionary<string, UtTable> tableCollection = new Dictionary<string, UtTable>();
		UtDataIO.TableCollectionResAssign(mGridManager.mTableTextures.bytes, tableCollection);
		UtTable texTable = tableCollection["tnCatacombTextureSet"];
		
		_numAvailableTextures = texTable.GetRecordCount();
		_availableTextures = new TextureNode[_numAvailableTextures];
		
		for (int i = 0; i < _numAvailableTextures; i++) 
		{
			int texIndex = texTable.GetFieldIndex( "tfObject" );
			_availableTextures[i].id = texTable.GetValue<string>( texIndex, i );
		
			texIndex = texTable.GetFieldIndex( "tfDescription" );
			_availableTextures[i].description = texTable.GetValue<string>( texIndex, i );
			
			texIndex = texTable.GetFieldIndex( "tfAudio" );
			_availableTextures[i].audio = texTable.GetValue<string>( texIndex, i );	
	
			_availableTextures[i].texture = (Texture)mGridManager.mCurrentAssetBundle.Load(_availableTextures[i].id, typeof(Texture));
		}
	}
	
	/// <summary>
	/// Appends cnt pattern entries through AddPattern. With nodups the entries are distinct indices
	/// taken from a shuffle; otherwise each draw is only kept apart from the draw just before it.
	/// </summary>
	public void AddPatternEntry(int cnt, bool nodups)
	{
		int rNum;
		int start = 0;

		// hack - bug somewhere elsewhere.
		if (_numAvailableTextures < 4)
		{
			// With fewer than 4 textures the first entry is always texture 0, and both branches
			// then start at 1, so cnt still counts that entry.
			start = 1;
			AddPattern(ref _availableTextures[0]);
		}

		if (nodups)
		{
			int[] numHolder = new int[_numAvailableTextures];
			int i;
			for (i = 0; i < _numAvailableTextures; i++)
			{
				numHolder[i] = i;
			}

			// Swaps each slot from start onward with a random slot in the same range. Slot 0 keeps
			// index 0 when start is 1, so texture 0 is not picked twice. Example: 3 textures, cnt
			// 3 gives texture 0 and then 1 and 2 in random order.
			for (i = start; i < _numAvailableTextures; i++)
			{
				// Random.Range(0, 255) with ints returns 0..254; the modulo maps it onto
				// start..count-1.
				int j = start + (Random.Range(0, 255) % (_numAvailableTextures - start));
				
				int tmp = numHolder[i];
				numHolder[i] = numHolder[j];
				numHolder[j] = tmp;
			}
			
			// Takes the shuffled indices at slots start..cnt-1, so cnt must not exceed the texture
			// count.
			for (i = start; i < cnt; i++)
			{
				AddPattern(ref _availableTextures[numHolder[i]]);
			}
		}
		else
		{
			for (int i = start; i < cnt; i++)
			{
				int j;
				// Redraws until the index differs from the previous entry's, so no two entries
				// next to each other are the same texture.
				do 
				{
					j = Random.Range(0, 255) % _numAvailableTextures;
					rNum = j;
				} while (j == _lastNumAvailableTextures);
				
				_lastNumAvailableTextures = rNum; // cache it for the next time through this func 
				AddPattern(ref _availableTextures[rNum]);
			}
		}
	}
	
	/// <summary>
	/// Copies id, texture, description and audio into the next free pattern slot; past
	/// _maxNumPatternEntries the node is ignored.
	/// </summary>
	private void AddPattern(ref TextureNode node)
	{
		if (_numPatternEntries < _maxNumPatternEntries)
		{
			_correctPattern[_numPatternEntries].id = node.id;
			_correctPattern[_numPatternEntries].texture = node.texture;
			_correctPattern[_numPatternEntries].description = node.description;
			_correctPattern[_numPatternEntries].audio = node.audio;
			_numPatternEntries++;
		}
	}
	
	/// <summary>
	/// Looks for a neighbour in the given state, checking left, right, top and bottom in that
	/// order; the first match wins. Its offset goes into x or y, so at most one of them is
	/// non-zero, and both stay 0 when nothing matches. Cells are read at cur ± 1 without bounds
	/// checks, so the cell must not lie on the array edge.
	/// </summary>
	private bool CheckForAdjacentNode(int curx, int cury, ref int x, ref int y, GGNODESTATE state)
	{
		x = 0;
		y = 0;
		// check left
		if ((_gridArray[curx - 1, cury] != null) && (_gridArray[curx - 1, cury]._gameState == state))
		{
			x = -1;
		}
		// check right
		else if ((_gridArray[curx + 1, cury] != null) && (_gridArray[curx + 1, cury]._gameState == state))
		{
			x = 1;
		}
		// check top
		else if ((_gridArray[curx, cury - 1] != null) && (_gridArray[curx, cury - 1]._gameState == state))
		{
			y = -1;
		}
		// check bottom
		else if ((_gridArray[curx, cury + 1] != null) && (_gridArray[curx, cury + 1]._gameState == state))
		{
			y = 1;
		}
		
		if ((x != 0) || (y != 0))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Lays out the board through SubSetupGameBoard, then walks a path from (startx, starty - 1).
	/// Each step marks one cell correct with the current pattern texture and advances the pattern
	/// index. The walk ends only when a neighbour is in the eFinishNext state, and a dead end
	/// starts the whole layout over.
	/// </summary>
	public virtual void SetupGameBoard(int startx, int starty, int endx, int endy, int left, int top, int right, int bottom)
	{
		SubSetupGameBoard(startx, starty, endx, endy, left, top, right, bottom);
		
		_startX = startx;
		_startY = starty;


		bool end = false;
		
		int curx = startx;
		int cury = starty - 1;
		
		_correctCnt = 0;
		_curPatternIndex = 0;
		// The first correct cell takes pattern entry 0; IncPattern then points at entry 1 for the
		// next step.
		AddCorrect(curx, cury);
		IncPattern();
		
		while (!end)
		{
			int newx = 0;
			int newy = 0;
			if (CheckForAdjacentNode(curx, cury, ref newx, ref newy, GGNODESTATE.eFinishNext))
			{
				// Reaching the finish: the eFinishNext cell becomes the last correct cell, and
				// every still-clear neighbour of both the current cell and that last cell is made
				// incorrect.
				AddCorrect(curx + newx, cury + newy);
				if ((_gridArray[curx -1, cury] != null) && (_gridArray[curx - 1, cury]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx - 1, cury, false);
				}
				if ((_gridArray[curx + 1, cury] != null) && (_gridArray[curx + 1, cury]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx + 1, cury, false);
				}
				if ((_gridArray[curx, cury - 1] != null) && (_gridArray[curx, cury - 1]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx, cury - 1, false);
				}
				if ((_gridArray[curx, cury + 1] != null) && (_gridArray[curx, cury + 1]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx, cury + 1, false);
				}
				
				curx += newx;
				cury += newy;
				IncPattern();
				if ((_gridArray[curx -1, cury] != null) && (_gridArray[curx - 1, cury]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx - 1, cury, false);
				}
				if ((_gridArray[curx + 1, cury] != null) && (_gridArray[curx + 1, cury]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx + 1, cury, false);
				}
				if ((_gridArray[curx, cury - 1] != null) && (_gridArray[curx, cury - 1]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx, cury - 1, false);
				}
				if ((_gridArray[curx, cury + 1] != null) && (_gridArray[curx, cury + 1]._gameState == GGNODESTATE.eClear))
				{
					AddIncorrect(curx, cury + 1, false);
				}
				
				
				end = true;
				break;
			}
			
			int pathCnt = 0;
			// Candidate moves are clear neighbours that CheckForAdjacentDup does not reject.
			// path[n, 0] holds the x offset and path[n, 1] the y offset; the array starts zeroed,
			// so the unused component stays 0.
			int[,] path = new int[4,2];
			
			// check for dead end ... delete it and restart on it
			if ((_gridArray[curx -1, cury] != null) && (_gridArray[curx - 1, cury]._gameState == GGNODESTATE.eClear) && (!CheckForAdjacentDup(curx - 1, cury)))
			{
				path[pathCnt, 0] = -1;
				pathCnt++;
			}
			if ((_gridArray[curx + 1, cury] != null) && (_gridArray[curx + 1, cury]._gameState == GGNODESTATE.eClear) && (!CheckForAdjacentDup(curx + 1, cury)))
			{
				path[pathCnt, 0] = 1;
				pathCnt++;
			}
			if ((_gridArray[curx, cury - 1] != null) && (_gridArray[curx, cury - 1]._gameState == GGNODESTATE.eClear) && (!CheckForAdjacentDup(curx, cury - 1)))
			{
				path[pathCnt, 1] = -1;
				pathCnt++;
			}
			if ((_gridArray[curx, cury + 1] != null) && (_gridArray[curx, cury + 1]._gameState == GGNODESTATE.eClear) && (!CheckForAdjacentDup(curx, cury + 1)))
			{
				path[pathCnt, 1] = 1;
				pathCnt++;
			}
			
			if (pathCnt == 0) // dead end
			{	// restart... bad
				// The layout is rebuilt and textures cleared so that no marks from the failed walk
				// remain.
				SubSetupGameBoard(startx, starty, endx, endy, left, top, right, bottom);
				ClearTextures();
				_correctCnt = 0;
				_curPatternIndex = 0;
				curx = startx;
				cury = starty - 1;
				AddCorrect(curx, cury);
				IncPattern();
			}
			else
			{
				// randomize path
				int dir = Random.Range(0, 255) % pathCnt;
				
				// One candidate picked at random becomes the next correct cell; every other
				// candidate becomes incorrect, so branches off the path are closed as the walk
				// goes.
				for (int i = 0; i < pathCnt; i++)
				{
					if (i == dir)
					{
						AddCorrect(curx + path[i, 0], cury + path[i, 1]);
					}
					else
					{
						AddIncorrect(curx + path[i, 0], cury + path[i, 1], false);
					}
				}
				IncPattern();
				curx += path[dir, 0];
				cury += path[dir, 1];		
			}
		}

        // After the walk, every cell that is not off is walkable except the finish. Leftover clear
        // cells get any texture (useall), since they touch no path step.
        for (int y = 0; y < _gridHeight; y++)
        {
            // Off cells stay non-walkable; every other cell becomes walkable, the finish is then
            // set back to a wall, and any cell still clear gets a texture from the whole set.
            for (int x = 0; x < _gridWidth; x++)
            {
				if (_gridArray[x, y] != null)
				{
					if (_gridArray[x, y]._gameState != GGNODESTATE.eOff)
					{
						_gridArray[x, y]._walkType = 1; // walkable
					}
					
					if (_gridArray[x, y]._gameState == GGNODESTATE.eFinish)
					{
						_gridArray[x, y]._walkType = 0; // wall
					}
					
					if (_gridArray[x, y]._gameState == GGNODESTATE.eClear)
					{
						AddIncorrect(x, y, true);			// this only adds randomly a texture that is not the correct one
					}
				}	
			}	
		}
	}
	
	/// <summary>
	/// Marks a path cell. Outside collecting mode it gets the current pattern texture and audio,
	/// plus a second, non-pattern texture when shifting is on. In collecting mode no texture is
	/// set; only _correctCnt may grow. Every call stamps the next step number.
	/// </summary>
	private void AddCorrect(int x, int y)
	{
		_gridArray[x, y]._gameState = GGNODESTATE.eCorrect;
		if (_collectingGame == false)
		{
			Texture tex = GetCorrectTexture();
			_gridArray[x, y].AddTexture(ref tex, true);
			_gridArray[x, y]._audio = _correctPattern[_curPatternIndex].audio;
			if (_shiftingType == 1) // color shifting - so put 2 random textures on there
			{
				tex = GetIncorrectTexture(false);
				_gridArray[x, y].AddTexture(ref tex, false);
			}
		}
		else
		{
			// The first correct cell always counts; later ones count when _fillPercentCorrect
			// beats a 0..99 roll.
			if (_correctCnt == 0)
			{
				_correctCnt++;
			}
			else if (_fillPercentCorrect > Random.Range(0, 255) % 100)
			{
				_correctCnt++;
			}
		}
		_gridArray[x, y]._step = _stepcounter++;
	}
	
	/// <summary>
	/// Marks a cell off the path. Outside collecting mode it gets a texture from
	/// GetIncorrectTexture, so with useall false it is never the current pattern texture. In
	/// collecting mode it gets no texture but may be turned back to correct by the fill roll.
	/// </summary>
	private void AddIncorrect(int x, int y, bool useall)
	{
		_gridArray[x, y]._gameState = GGNODESTATE.eIncorrect;
		if (_collectingGame == false)
		{
			Texture tex = GetIncorrectTexture(useall);
			_gridArray[x, y].AddTexture(ref tex, true);
			if (_shiftingType == 1) // color shifting - so put 2 random textures on there
			{
				tex = GetIncorrectTexture(false);
				_gridArray[x, y].AddTexture(ref tex, false);
			}
		}
		else
		{
			// get fill percent number
			if (_fillPercent > Random.Range(0, 255) % 100)
			{
			}
			else
			{
				// The roll failed (roll ≥ _fillPercent), so the cell joins the correct path.
				_gridArray[x, y]._gameState = GGNODESTATE.eCorrect;
			}
		}		
	}
	
	/// <summary>
	/// Rejects a candidate cell if any incorrect neighbour shows, as its current texture, the id of
	/// the pattern entry one past _curPatternIndex, wrapping. A rejected cell is made incorrect at
	/// once, so it is no longer clear and cannot be picked later. Like CheckForAdjacentNode, it
	/// reads x ± 1 and y ± 1 without bounds checks.
	/// </summary>
	private bool CheckForAdjacentDup(int x, int y)
	{
		string curID = GetNextCorrectTexture();
		bool isDup = false;
		if ((_gridArray[x -1, y] != null) && (_gridArray[x - 1, y]._gameState == GGNODESTATE.eIncorrect))
		{
			if (_gridArray[x - 1, y]._textureID[_gridArray[x - 1, y]._currentTexture] == curID)
			{
				isDup = true;
			}
		}
		
		if ((_gridArray[x + 1, y] != null) && (_gridArray[x + 1, y]._gameState == GGNODESTATE.eIncorrect))
		{
			if (_gridArray[x + 1, y]._textureID[_gridArray[x + 1, y]._currentTexture] == curID)
			{
				isDup = true;
			}
		}		
		
		if ((_gridArray[x, y - 1] != null) && (_gridArray[x, y - 1]._gameState == GGNODESTATE.eIncorrect))
		{
			if (_gridArray[x, y - 1]._textureID[_gridArray[x, y - 1]._currentTexture] == curID)
			{
				isDup = true;
			}
		}		
		
		if ((_gridArray[x, y + 1] != null) && (_gridArray[x, y + 1]._gameState == GGNODESTATE.eIncorrect))
		{
			if (_gridArray[x, y + 1]._textureID[_gridArray[x, y + 1]._currentTexture] == curID)
			{
				isDup = true;
			}
		}		

		if (isDup)
		{
			AddIncorrect(x, y, false);
		}
		
		return isDup;
	}
	
	public Texture GetCorrectTexture()
	{
		return _correctPattern[_curPatternIndex].texture;
	}
	
	private string GetNextCorrectTexture()
	{
		// Wraps around the pattern length; example: 4 entries with index 3 gives entry 0.
		return _correctPattern[(_curPatternIndex + 1) % _numPatternEntries].id;
	}
	
	/// <summary>
	/// Cycles the index through 0.._numPatternEntries-1, so the pattern repeats along the path.
	/// </summary>
	private void IncPattern()
	{
		_curPatternIndex += 1;
		_curPatternIndex %= _numPatternEntries;
	}
	
	public Texture GetIncorrectTexture(bool useall)
	{
		int texIndex = GetIncorrectTextureIdx(useall);
		return _availableTextures[texIndex].texture;
	} 
	
	/// <summary>
	/// Draws a random index into _availableTextures. Unless useall is set, it redraws while the
	/// texture is in the pattern (collecting mode) or has the current pattern entry's id
	/// (otherwise). The loop ends only once an index outside that set comes up.
	/// </summary>
	private int GetIncorrectTextureIdx(bool useall)
	{
		int rIndex = Random.Range(0, 255) % _numAvailableTextures;
		if (!useall)
		{
			if (_collectingGame)
			{
				while (IsInCorrectList(_availableTextures[rIndex]))
				{
					rIndex = Random.Range(0, 255) % _numAvailableTextures;
				}
			}
			else
			{
				while (_availableTextures[rIndex].id == _correctPattern[_curPatternIndex].id)
				{
					rIndex = Random.Range(0, 255) % _numAvailableTextures;
				}
			}
		}
		return rIndex;
	}
	
	/// <summary>
	/// A match needs both the id and the texture reference to equal a pattern entry.
	/// </summary>
	private bool IsInCorrectList(TextureNode item)
	{
		for (int i = 0; i < _numPatternEntries; i++)
		{
			if ((item.id == _correctPattern[i].id) && (item.texture == _correctPattern[i].texture))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With shifting on, each pass (once per _shiftDelay ms) advances one random cell's texture and
	/// then resets every expired hold. It also moves the avatar on once _moveonTime has passed.
	/// </summary>
	public override void Tick()
	{
		if (_shiftingType == 1)
		{
			float tim = Time.time * 1000.0f;

			if ((tim - mLast) > _shiftDelay)
			{
				// The modulo keeps the pick in _gameLeft.._gameRight-1; example: left 2, right 7
				// gives 2..6, so the right and top edges are never chosen.
				int rChangeNodeX = _gameLeft + Random.Range(0, 255) % (_gameRight - _gameLeft);
				int rChangeNodeY = _gameBottom + Random.Range(0, 255) % (_gameTop - _gameBottom);

				// The cell is skipped if it has no textures, shares the avatar's column or row, or
				// is still held from an earlier shift.
				if ((_gridArray[rChangeNodeX, rChangeNodeY]._numTextures > 0) && (rChangeNodeX != _gridAvatar._curLocX) && (rChangeNodeY != _gridAvatar._curLocY)
					&& (_gridArray[rChangeNodeX, rChangeNodeY]._resetTextureTime == 0.0f))
				{
					// Steps to the next texture, wrapping to 0; example: 2 textures at index 1
					// goes to 0.
					int curTexfinal = _gridArray[rChangeNodeX, rChangeNodeY]._currentTexture;
					curTexfinal++;
					curTexfinal %= _gridArray[rChangeNodeX, rChangeNodeY]._numTextures;
					_gridArray[rChangeNodeX, rChangeNodeY].ApplyTexture(curTexfinal);
					
					if (curTexfinal > 0) // stick on the incorrect one for a sec.
					{
						_gridArray[rChangeNodeX, rChangeNodeY]._resetTextureTime = tim + _shiftHoldTime;
					}
					else // stuck on the correct one so just push off
					{
						_gridArray[rChangeNodeX, rChangeNodeY]._resetTextureTime = 0.0f;
					}
				}		
				mLast = tim;
				// Runs only on passes that met _shiftDelay, and only on cells inside the game
				// bounds.
				for (int y = 0; y < _gridHeight; y++)
				{
					for (int x = 0; x < _gridWidth; x++)
					{
						if (_gridArray[x, y] != null)
						{
							if ((x < _gameLeft) || (y > _gameTop) || ( x > _gameRight) || (y < _gameBottom))
							{
								continue;
							}
							
							if ((_gridArray[x, y]._resetTextureTime != 0.0f) && (_gridArray[x, y]._resetTextureTime < tim))
							{
								_gridArray[x, y].ApplyTexture(0);
								_gridArray[x, y]._resetTextureTime = 0.0f;
							}
						}	
					}	
				}
			}
		}
		
		if (_moveonTime != 0.0f && _moveonTime < Time.time * 1000)
		{
			// Fires once, 3 s after EndGame set _moveonTime; clearing it stops it firing again.
			mGridManager.MoveAvatar(ref _gridAvatar, 0);
			_moveonTime = 0;
		}
		base.Tick();
	}
	
	/// <summary>
	/// Once the moves counter reaches 0, meaning every item has been collected, this shows the
	/// finish floor and any floor on its left and right and plays clip 3. It does nothing while the
	/// finish floor is already visible.
	/// </summary>
	private void HandleCollectItem(ref GridNode node)
	{
		if (mGridManager.mUiGridScript._numMoves == 0)
		{
			// finish item
            if (!_gridArray[_gameEndGridX, _gameEndGridY].GetVisibility(ref _gridArray[_gameEndGridX, _gameEndGridY]._floorObj))
            {
				SnChannel.Play(mGridManager.mAudioClips[3], "SFX_Pool", true);
                _gridArray[_gameEndGridX, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX, _gameEndGridY]._floorObj, true);
				if(_gridArray[_gameEndGridX + 1, _gameEndGridY]._floorObj)
				{
                	_gridArray[_gameEndGridX + 1, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX + 1, _gameEndGridY]._floorObj, true);
				}
				if(_gridArray[_gameEndGridX - 1, _gameEndGridY]._floorObj)
				{
	                _gridArray[_gameEndGridX - 1, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX - 1, _gameEndGridY]._floorObj, true);
				}
            }
		}
	}
	
	/// <summary>
	/// The timer is reset before base.StartGame. In collecting mode the moves display starts at
	/// _correctCnt, and each pickup in NotifyEndMove counts it down.
	/// </summary>
	public override void StartGame()
	{
		mGridManager.mUiGridScript.ResetTimer(0);
		_collCnt = 0;
		base.StartGame();
		if (_collectingGame)
		{
			mGridManager.mUiGridScript.SetMoves(_correctCnt);
			mGridManager.mUiGridScript.ShowMoves(true);
		}
	}
	
	public override void EndGame(bool win)
	{
		mGridManager.mUiGridScript.EndTimer();
		mGridManager.mUiGridScript.ShowInstruction(false);
		mGridManager.mUiGridScript.ClearInstructionObjects();
		AvAvatarAnimation anim = new AvAvatarAnimation("ParadeWave");
		anim.mWrapMode = WrapMode.Loop;
		AvAvatar.pObject.BroadcastMessage("Animate", anim, SendMessageOptions.DontRequireReceiver);
		// Sets the move-on time 3000 ms ahead, in the same millisecond clock Tick uses.
		_moveonTime = Time.time * 1000 + (3 * 1000);
		base.EndGame(win);
	}
	
	/// <summary>
	/// Puts _powerUpCnt at _absPowerUpCnt - 1 and shows it in the moves display.
	/// </summary>
	public void ResetPowerUpCnt()
	{
		if (_powerUpCnt != _absPowerUpCnt - 1)
		{
			_powerUpCnt = _absPowerUpCnt - 1;
		}
		
		Debug.Log("GridGamePattern  RestartGame");
		Debug.Log("\t_powerUpCnt = " + _powerUpCnt);
		
		mGridManager.mUiGridScript.SetMoves(_powerUpCnt);		
	}
	
	public override void NotifyStartRoom()
	{
		base.NotifyStartRoom();
	}
	
	/// <summary>
	/// Handles the cell the avatar has just reached: item pickup first, then the cell's state
	/// decides a win, a restart or fail, or a counted step. The base handler always runs last.
	/// </summary>
	public override void NotifyEndMove(ref GameObject obj)
	{
		GridNode curNode = _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY];
		GGNODESTATE curNodeState = _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._gameState;
			
		// handle items
		if (curNode._itemObj != null)
		{
			// only collect an item if we're not exactly on a hilited one (incorrect)
			bool gotItem = true;
			
			// gotItem is always true here, so pickup needs a visible item on a cell that is not
			// incorrect. Each pickup counts the moves display down, plays a numbered voice line
			// for the first five, and may reveal the finish.
			if ((curNode.GetVisibility(ref curNode._itemObj)) && (curNodeState != GGNODESTATE.eIncorrect) && (gotItem != false))
			{
				mGridManager.mUiGridScript.DecMoves();
				Debug.Log("mGridManager.mUiGridScript.DecMoves(2);");
				SnChannel.Play(mGridManager.mAudioClips[1], "SFX_Pool", false);	// item pickup
				// play VO
				if (_collCnt < 5)
				{
					AudioClip clip = null;
					switch (_collCnt)
					{
					case 0:
						clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatNumber1");
						break;
					case 1:
						clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatNumber2");
						break;
					case 2:
						clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatNumber3");
						break;
					case 3:
						clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatNumber4");
						break;
					case 4:
						clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgCJCatNumber5");
						break;
					}
					if (clip != null)
					{
						SnChannel.Play(clip, "VO_Pool", false);
					}
				}
				_collCnt++;
				HandleCollectItem(ref curNode);
				curNode.ClearItem();
			}
			else if ((curNode._itemObj.name == "PfItemGoldStar(Clone)") || (curNode._itemObj.name == "PfItemBanjo(Clone)"))
			{
				
				// Reached when the item is hidden or the cell is incorrect; only the gold star and
				// banjo clones react, with a sparkle and a random music clip.
				GameObject ObjPfPrtCometSparkle = GameObject.Find("PfPrtCometSparkle");
				ParticleEmitter emitter = (ParticleEmitter)ObjPfPrtCometSparkle.GetComponent(typeof(ParticleEmitter));
				emitter.transform.position = curNode._itemObj.transform.position; 
				emitter.Emit();
				// The int overload's upper bound is exclusive, so clips 4, 5 or 6.
				int numsong = Random.Range(4, 7); // range of 4 - 6
				SnChannel.Play( mGridManager.mAudioClips[numsong], "Music_Pool", true);
				SnChannel.Play(mGridManager.mAudioClips[1], "SFX_Pool", false);	// item pickup
			}
		}
		
		if (curNodeState == GGNODESTATE.eFinish)
		{
			if (_playing)
			{
				if (_collectingGame == false)
				{
					mGridManager.mUiGridScript.IncMoves();
					EndGame(true);
				}
				else
				{
					// In collecting mode the finish is normally blocked by CheckMoveTo while moves
					// remain; if it is reached anyway in a collecting-type game, the run restarts.
					if (mGridManager.mUiGridScript._numMoves > 0 && (_gameType == GRIDGAMETYPE.eCollecting))
					{
						RestartGame();
					}
					else
					{
						EndGame(true);
					}
				}
			}
		}
		else if (curNodeState == GGNODESTATE.eIncorrect)
		{
			// An incorrect cell whose floor is visible, or any incorrect cell while floors are not
			// shown, restarts the run; one with a hidden floor fails it.
			if ((_gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY].GetVisibility(ref _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._floorObj)) || (_showingFloor == false))
			{
				RestartGame();
				if (mGridManager.mCurrentGameType == 0)
				{
					_fallEnd = true;
				}
			}
			else
			{
				FailGame(0);
				if (mGridManager.mCurrentGameType == 0)
				{
					_fallEnd = true;
				}
			}			
		}
		else if (curNodeState == GGNODESTATE.eCorrect)
		{
			if (_playing)
			{
				if (_collectingGame == false)
				{
					// Texture 0 is the resting one; any other index means the cell was mid-shift,
					// which counts as a wrong step.
					if (_gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._currentTexture == 0)
					{
						mGridManager.mUiGridScript.IncMoves();
					}
					else // they walked on top of an incorrect node with true color shifting active... check for shifting and in bounds for bounce
					{
						RestartGame();
					}
				}
			}
		}
		
		base.NotifyEndMove(ref obj);
	}
	
	public virtual void SetAdditionHiLite()
	{
		IncAdditionHiLite();
	}
	
	public virtual void ResetAdditionHiLite()
	{
		DecAdditionHiLite();
	}

	/// <summary>
	/// Sends the avatar back to (startX, startY + 1) with the whoosh and retry voice line, and
	/// stops play. In game type 0 it also brings back every item and aux animation, adds a power-up
	/// and resets the timer to 30. In collecting mode it hides the finish floor again, undoing
	/// HandleCollectItem.
	/// </summary>
	public virtual void RestartGame()
	{
		ResetHiLitedGrids();
		_gridAvatar._curLocX = _startX;
		_gridAvatar._curLocY = _startY + 1;
        mGridManager.TeleportToWithEffect(ref _gridAvatar, _gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY]._floorObj.transform.position);
		SnChannel.Play(mGridManager.mAudioClips[2], "Music_Pool", false); // [2] is the whoosh sound
		if (_voRetry != null)
		{
			AudioClip audio = (AudioClip)mGridManager.mCurrentAssetBundle.Load(_voRetry);
			SnChannel.Play(audio, "VO_Pool", false);
		}
		
		if (mGridManager.mCurrentGameType == 0)
		{
	        for (int y = 0; y < _gridHeight; y++)
	        {
	            for (int x = 0; x < _gridWidth; x++)
	            {
					if (_gridArray[x, y] != null)
					{
						if (_gridArray[x, y]._itemObj)
						{
							_gridArray[x, y].SetVisibility(ref _gridArray[x, y]._itemObj, true);
						}
						if (_gridArray[x, y]._auxAnim)
						{
							_gridArray[x, y].SetVisibility(ref _gridArray[x, y]._auxAnim, true);		
						}
					}
				}
			}
			_powerUpCnt++;
			mGridManager.mUiGridScript.ResetTimer(30);
		}
		
		_playing = false;
		mGridManager._allowInput = true;
		// If a row below exists, the cells below, left and right of the start position are set
		// back to clear. The left and right reads are not bounds-checked.
		if ((_gridAvatar._curLocY + 1) < _gridHeight)
		{
			_gridArray[_gridAvatar._curLocX, _gridAvatar._curLocY + 1]._gameState = GGNODESTATE.eClear;
			_gridArray[_gridAvatar._curLocX - 1, _gridAvatar._curLocY]._gameState = GGNODESTATE.eClear;
			_gridArray[_gridAvatar._curLocX + 1, _gridAvatar._curLocY]._gameState = GGNODESTATE.eClear;
		}
		if (_collectingGame)
		{
			Debug.Log("if (_gameType == _collectingGame)");
			_gridArray[_gameEndGridX, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX, _gameEndGridY]._floorObj, false);
			if(_gridArray[_gameEndGridX + 1, _gameEndGridY]._floorObj)
			{
				_gridArray[_gameEndGridX + 1, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX + 1, _gameEndGridY]._floorObj, false);
			}
			if(_gridArray[_gameEndGridX - 1, _gameEndGridY]._floorObj)
			{
				_gridArray[_gameEndGridX - 1, _gameEndGridY].SetVisibility(ref _gridArray[_gameEndGridX - 1, _gameEndGridY]._floorObj, false);
			}
		}
	}
	
	/// <summary>
	/// In collecting mode the finish cannot be entered while its floor is hidden or while the moves
	/// counter is non-zero; every other move is left to the base check.
	/// </summary>
	public override bool CheckMoveTo(int destx, int desty)
	{
		if (_collectingGame)
		{
			if ((_gridArray[destx, desty].GetVisibility(ref _gridArray[destx, desty]._floorObj) == false && _gridArray[destx, desty]._gameState == GGNODESTATE.eFinish) 
				|| (_gridArray[destx, desty]._gameState == GGNODESTATE.eFinish && mGridManager.mUiGridScript._numMoves != 0)) // reached the goal, but need to collect more keys
			{
				return false;
			}
		}
		return base.CheckMoveTo(destx, desty);
	}

	/// <summary>
	/// Clears the instruction objects and sets the expected item total to the pattern length; it
	/// returns three spaces if there are entries, otherwise an empty string.
	/// </summary>
	private string CreateInstruction()
	{
		string text = "";
		mGridManager.mUiGridScript.ClearInstructionObjects();

		text = "";
		mGridManager.mUiGridScript._totalNumInstructionItems = _numPatternEntries;
        if (_numPatternEntries > 0)
        {
            text = "   ";
        }

		return text;
	}
}


/// <summary>
/// Before play, a guide figure hops along the correct cells, playing each cell's pattern audio, and
/// only then is input allowed.
/// </summary>
public class GridGameFollowPattern : GridGamePattern
{
	/// <summary>
	/// Speed value passed to MoveNPCAvatar for each guide hop.
	/// </summary>
	private int _npcSpeed;

	/// <summary>
	/// 1 while the guide is showing the pattern, else 0; Tick and NotifyEndMove branch on it.
	/// </summary>
	private int _instructMode;
	
	private int _hitTargetCnt;
	private int _itemActiveTime;
	
	private float _lastInput;
	
	public GridGameFollowPattern()
	{
		Debug.Log("GridGameFollowPattern constructor");
		_npcSpeed = 900;
		_instructMode = 0;
		_lastInput = 0;
		
		_voIntro = "DlgPierCatIntro2";
		_voHelp = "DlgPierCatHelp";
		_voFinish = "DlgPierCatPos1";
		_voFinalFinish = "DlgPierCatEnd";
		_voRetry = "DlgPierCatWrong1";
		_voFinishCnt = 3;
		// 1 means the intro is due; NotifyStartRoom sets it to 2 so it plays once.
		_doIntro = 1; // intro will fire off in NotifyStartRoom
	}

	
	private static string[] preNotes = new string[] {"SndCatacombsPierJump01",
													"SndCatacombsPierJump02",
													"SndCatacombsPierJump03",
													"SndCatacombsPierJump04"};
	private static string[] notes = new string[10];
	private static int numnotes = 0;
	private static int cnt = 0;

	
	/// <summary>
	/// Private, so it does not replace the base's private CreateInstruction for calls made inside
	/// GridGamePattern.
	/// </summary>
	private string CreateInstruction()
	{
		return "Follow Pierre's pattern.";
	}


	
	public override void SetAdditionHiLite()
	{
		IncAdditionHiLite();
	}
	
	public override void ResetAdditionHiLite()
	{
		DecAdditionHiLite();
	}
	

	/// <summary>
	/// Sets up the idle voice lines once, hides the timer, moves and instruction UI, and places the
	/// guide one grid size to the -x side of the start cell. The intro plays only on the first
	/// call.
	/// </summary>
	public override void NotifyStartRoom()
	{
		Debug.Log("GridGameFollowPattern NotifyStartRoom");
		
		base.NotifyStartRoom();
		if (mGridManager.mIdleMgr == null)
		{
			mGridManager.mIdleMgr = (CoIdleManager)mGridManager.gameObject.GetComponent("CoIdleManager");
			mGridManager.mIdleMgr._VOs = new AudioClip[2];
			mGridManager.mIdleMgr._VOs[0] = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgPierCatIdleNextColor");
			mGridManager.mIdleMgr._VOs[1] = (AudioClip)mGridManager.mCurrentAssetBundle.Load("DlgPierCatIdleNextColor2");
		
			mGridManager.mIdleMgr.ShuffleIdles();
		}

		mGridManager.mUiGridScript.ShowTimer(false);
		mGridManager.mUiGridScript.ShowMoves(false);
		mGridManager.mUiGridScript.ShowInstruction(false);


		_gridNPC = new GridPlayer();
		_gridNPC._avatar = GameObject.Find("PfPierKMF");
		SetAnimVisibility(ref _gridNPC._avatar, true);
		_gridNPC._curLocX = _startX;
		_gridNPC._curLocY = _startY;
		// Shows the floor of the cell to the right of the start.
		_gridArray[_gridNPC._curLocX + 1, _gridNPC._curLocY].SetVisibility(ref _gridArray[_gridNPC._curLocX + 1, _gridNPC._curLocY]._floorObj, true);
		_gridNPC._avatar.transform.position = _gridArray[_gridNPC._curLocX, _gridNPC._curLocY]._floorObj.transform.position - new Vector3(_gridSize, 0, 0); 
		Debug.Log("PfPierK = " + _gridNPC._avatar.name.ToString() + " position = " + _gridNPC._avatar.transform.position );
		mGridManager.TeleportToWithEffect(ref _gridNPC, _gridNPC._avatar.transform.position);
		_gridNPC._avatar.animation.CrossFade("EngageTalkNorm",0.5f);
		_gridNPC._avatar.animation.wrapMode = WrapMode.Loop;
		
		if (_doIntro == 1)
		{
			_doIntro = 2;
			DoNPCIntro();
		}
		mGridManager.mUiGridScript.ShowExitHelp(true);
	}

	/// <summary>
	/// Hit counts must be cleared before DoNPCInstruction, because the guide picks its next hop by
	/// looking for correct cells whose hit count is still 0.
	/// </summary>
	public override void StartGame()
	{
		ClearFloorHitCounts();
		
		_gridNPC._curLocX = _gridAvatar._curLocX;
		_gridNPC._curLocY = _gridAvatar._curLocY;
		
		DoNPCInstruction();
		
		base.StartGame();
	}
	
	public override void EndGame(bool win)
	{
	
	
		base.EndGame(win);		
	}
	
	/// <summary>
	/// MoveToSlice advances the guide's current hop each frame while it shows the pattern.
	/// </summary>
	public override void Tick()
	{
		// The guide's hops are moved on here while it shows the pattern.
		if (_instructMode == 1)
		{
			MoveToSlice(ref _gridNPC, true);
		}
		base.Tick();
	}
	
	public override void NotifyEndMove(ref GameObject obj)
	{
		// Moves by the player go to the base rules; only the guide's landings are handled here.
		if (obj != _gridNPC._avatar)
		{
			base.NotifyEndMove(ref obj);
			return;
		}
		
		// The guide has landed on a step of the path: its colour's note plays, and it hops on to the
		// correct neighbour it has not stood on yet (MoveNPCAvatar counts its hits).
		GridNode node = _gridArray[_gridNPC._curLocX, _gridNPC._curLocY];
		if (node._audio != null)
		{
			SnChannel.Play((AudioClip)mGridManager.mCurrentAssetBundle.Load(node._audio), "Music_Pool", false);
		}
		// Sparkles a quarter grid size from the cell centre.
		DoMusicEmitter(node._floorObj.transform.position, _gridSize * 0.25f);
		
		// Scans the four control directions in GridManager's order and takes the first one that
		// matches.
		for (int i = 0; i < 4; i++)
		{
			int dirX = GridManager._controlDirX[i];
			int dirY = GridManager._controlDirY[i];
			GridNode next = _gridArray[_gridNPC._curLocX + dirX, _gridNPC._curLocY + dirY];
			if ((next != null) && (next._gameState == GGNODESTATE.eCorrect) && (next._hitcount == 0))
			{
				mGridManager.MoveNPCAvatar(ref _gridNPC, dirX, dirY, _npcSpeed, 400, true, false);
				return;
			}
		}
		
		// The pattern has been shown: the guide goes back beside the start and the player may follow.
		_instructMode = 0;
		_gridNPC._curLocX = _startX;
		_gridNPC._curLocY = _startY;
		mGridManager.TeleportToWithEffect(ref _gridNPC, _gridArray[_startX, _startY]._floorObj.transform.position - new Vector3(_gridSize, 0, 0));
		_gridNPC._avatar.animation.CrossFade("EngageIdleNorm", 0.5f);
		mGridManager._allowInput = true;
	}
	
	/// <summary>
	/// Blocks input and starts the guide's first hop along -y, the direction SetupGameBoard takes
	/// from the start to its first correct cell. NotifyEndMove chains the later hops.
	/// </summary>
	private void DoNPCInstruction()
	{
		_instructMode = 1; // do instruction type speed movements
		
		mGridManager._allowInput = false; // animating won't let us accept input
		mGridManager.MoveNPCAvatar(ref _gridNPC, 0, -1, _npcSpeed, 400, true, false);
		if (_gridNPC._avatar.animation.IsPlaying("Hop") == false)
		{
			_gridNPC._avatar.animation.Play("Hop");
		}
	}
	
	
	/// <summary>
	/// Adds the wrong-jump sound after the base restart.
	/// </summary>
	public override void RestartGame()
	{
		base.RestartGame();
		AudioClip clip = (AudioClip)mGridManager.mCurrentAssetBundle.Load("SndCatacombsPierJumpWrong");
		SnChannel.Play( clip, "Music_Pool", false);
	}
	
	/// <summary>
	/// Spawns one magic-notes prefab and emits it at the four diagonal corners around pos, offset
	/// on x and z. Example: offset 1 gives (±1, 0, ±1) from pos.
	/// </summary>
	private void DoMusicEmitter(Vector3 pos, float offset)
	{
		GameObject PfPrtMagicNotes = mGridManager.mPfPrtMagicNotes;
		Vector3 autoStartPosition = pos;
		GameObject instance;
		ParticleEmitter emitter;
			
		instance = (GameObject)Instantiate(PfPrtMagicNotes, autoStartPosition + new Vector3(offset, 0, offset), Quaternion.identity);
		emitter = (ParticleEmitter)instance.GetComponent(typeof(ParticleEmitter));
		
		emitter.transform.position = pos + new Vector3(offset, 0, offset); 
		emitter.Emit();
		
		emitter.transform.position = pos + new Vector3(offset, 0, -offset); 
		emitter.Emit();
		
		emitter.transform.position = pos + new Vector3(-offset, 0, offset); 
		emitter.Emit();

		emitter.transform.position = pos + new Vector3(-offset, 0, -offset); 
		emitter.Emit();
	}
}
