/*
 * Row-wrapped strip of round icons, each showing one round as empty, in progress or finished.
 * SetNumRounds must come before Initialize, which creates one item per round named
 * RoundStatusIndicator0 onward. The setters then find an item by that name and swap its texture,
 * doing nothing if no such item exists.
 */
using UnityEngine;

[System.Serializable]
public class UiRoundIndicator : UiInterface {
  
	public Orientation               _Orientation;
	public Texture2D                 _RoundMeterEmpty;
    public Texture2D                 _RoundMeterProgress;
    public Texture2D                 _RoundMeterFinished;
	
	private int 					 mNumRounds = 0;

	public Vector2			_FirstRoundPosition; //x -position,y -position
	public int				_Padding;
	
	public int 				_MaxRoundsInRow;
    public int              _PaddingBetweenRows;
	
	public override void Start()
	{
        base.Start();
	}
	
	public override void Update()
	{
        base.Update();
	}
	
	public override void Initialize()
	{
		Show (true);
		
		// Spacing for every state uses the empty texture's size.
		int height = _RoundMeterEmpty.height;
		int width = _RoundMeterEmpty.width;
		int xpos =  (int)_FirstRoundPosition.x ;
		int ypos =  (int)_FirstRoundPosition.y;

				
		// The loop counts from 1 so that i % _MaxRoundsInRow hits zero right after a row fills,
		// and _MaxRoundsInRow must be above zero; names use i-1 to stay zero-based.
		for (int i = 1; i <= mNumRounds; i++)
		{
            UiItem u;
            u = AddItem(_RoundMeterEmpty, xpos, ypos, 0);

            u.SetName("RoundStatusIndicator" + (i-1));
            u.SetTexture(_RoundMeterEmpty);
            u.SetPosition(xpos, ypos);
            u.SetVisibility(true);
			
			if(_Orientation == Orientation.Horizontal) 
				xpos += width + _Padding ;
			else
				ypos += height + _Padding ;

			//Start a new row once this one is full
			if (i % _MaxRoundsInRow == 0)
			{
				xpos =  (int)_FirstRoundPosition.x;
				ypos =  (int)_FirstRoundPosition.y;

                if (_Orientation == Orientation.Horizontal)
                {
                    // Example, horizontal with 3 per row, 40 wide, padding 5, first position (100,
                    // 50): rounds 1 to 3 sit at x 100, 145, 190; after the third, count is 1 and
                    // the next row restarts at x 100, one icon height plus _PaddingBetweenRows
                    // lower.
                    int count = i / _MaxRoundsInRow;
                    ypos += count * (height + _PaddingBetweenRows);
                }
                else
                {
                    // Vertical layout mirrors this: full columns restart at the top and move right
                    // by width plus _PaddingBetweenRows per column.
                    int count = i / _MaxRoundsInRow;
                    xpos += count * (width + _PaddingBetweenRows);
                }
			}
		}
	}

    /// <summary>
    /// Sets the round state empty, in progress, finished.
    /// </summary>
    /// <param name="iRoundIndex">  iRoundIndex = Round 0..(mNumRounds-1) </param>
    /// <param name="roundstatus"> RoundStatus.EMPTY, RoundStatus.PROGRESS, RoundStatus.FINISHED</param>
    public  void SetRoundMeterStatus(int iRoundIndex, RoundStatus roundstatus)
	{
        UiItem u = FindItem("RoundStatusIndicator" + iRoundIndex);
        if (u == null) return;

        switch (roundstatus)
        {
            case RoundStatus.EMPTY: u.SetTexture(_RoundMeterEmpty); break;
            case RoundStatus.PROGRESS: u.SetTexture(_RoundMeterProgress); break;
            case RoundStatus.FINISHED: u.SetTexture(_RoundMeterFinished); break;
        }
	}

    public void SetNumRounds(int numRounds)
    {
        mNumRounds = numRounds;
    }

    public void SetEmpty(int roundNum)
    {
        UiItem u = FindItem("RoundStatusIndicator" + roundNum);
        if (u == null) return;
        u.SetTexture(_RoundMeterEmpty);
    }

    public void SetInProgress(int roundNum)
    {
        UiItem u = FindItem("RoundStatusIndicator" + roundNum);
        if (u == null) return;
        u.SetTexture(_RoundMeterProgress);
    }

    public void SetComplete(int roundNum)
    {
        UiItem u = FindItem("RoundStatusIndicator" + roundNum);
        if (u == null) return;
        u.SetTexture(_RoundMeterFinished);
    }

    public void ResetRounds()
    {
        // Every item in mItems gets the empty texture, not only those found by name.
        foreach (UiItem u in mItems)
        {
            u.SetTexture(_RoundMeterEmpty);
        }
    }
}
