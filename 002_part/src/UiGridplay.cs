using UnityEngine;

/// <summary>
/// The grid games' panel: moves counter, timer, instruction line, and the exit and help buttons
/// (items TxtMoves, TxtTimer, TxtInstruction, CcExit, CcHelp). GridManager drives the timer with
/// Tick each frame: counting up while _timingForward, else down to 0, where _expired is set.
/// </summary>
public class UiGridplay : UiInterface
{
    public int _numMoves;
    public bool _timing;
    public bool _timingForward = true;
    public bool _expired;
    public int _totalNumInstructionItems;

    /// <summary>The GridManager driving the panel.</summary>
    [System.NonSerialized]
    public GridManager mGridManager;

    // seconds on the timer
    private float mTime;

    public void EnableButton(string name, bool enable)
    {
        UiItem item = FindItem(name);
        if (item != null)
        {
            item.SetDisabled(!enable);
        }
    }

    private void SetItemText(string name, string text)
    {
        UiItem item = FindItem(name);
        if (item != null)
        {
            item.SetText(text);
        }
    }

    private void ShowItem(string name, bool show)
    {
        UiItem item = FindItem(name);
        if (item != null)
        {
            item.SetVisibility(show);
        }
    }

    // ---- moves ----

    public void SetMoves(int moves)
    {
        _numMoves = moves;
        SetItemText("TxtMoves", _numMoves.ToString());
    }

    public void IncMoves()
    {
        SetMoves(_numMoves + 1);
    }

    public void DecMoves()
    {
        SetMoves(_numMoves - 1);
    }

    public void ShowMoves(bool show)
    {
        ShowItem("TxtMoves", show);
    }

    // ---- timer ----

    /// <summary>Starts the timer at the given seconds.</summary>
    public void ResetTimer(int seconds)
    {
        mTime = seconds;
        _expired = false;
        _timing = true;
        SetItemText("TxtTimer", ((int)mTime).ToString());
    }

    /// <summary>Starts the timer at the given milliseconds for each cell of the current room's board.</summary>
    public void ResetTimer(uint msPerGrid)
    {
        ResetTimer(0);
        SubGrid room = mGridManager._currentGrid;
        mTime = msPerGrid * (room._gameRight - room._gameLeft + 1) * (room._gameTop - room._gameBottom + 1) / 1000f;
    }

    public void EndTimer()
    {
        _timing = false;
    }

    public void ShowTimer(bool show)
    {
        ShowItem("TxtTimer", show);
    }

    /// <summary>Moves the timer on by this frame's time.</summary>
    public void Tick()
    {
        if (!_timing)
        {
            return;
        }
        if (_timingForward)
        {
            mTime += Time.deltaTime;
        }
        else
        {
            mTime -= Time.deltaTime;
            if (mTime <= 0f)
            {
                mTime = 0f;
                _timing = false;
                _expired = true;
            }
        }
        SetItemText("TxtTimer", ((int)System.Math.Ceiling(mTime)).ToString());
    }

    // ---- instruction and buttons ----

    public void SetInstruction(string text)
    {
        SetItemText("TxtInstruction", text);
    }

    public void ShowInstruction(bool show)
    {
        ShowItem("TxtInstruction", show);
    }

    /// <summary>Removes the pictures the instruction line carries as children.</summary>
    public void ClearInstructionObjects()
    {
        UiItem item = FindItem("TxtInstruction");
        if (item != null)
        {
            item.ClearChildItems();
        }
        _totalNumInstructionItems = 0;
    }

    public void ShowExitHelp(bool show)
    {
        ShowItem("CcExit", show);
        ShowItem("CcHelp", show);
    }
}
