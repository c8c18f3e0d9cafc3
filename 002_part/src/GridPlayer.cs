/*
 * Holds serializable per-player grid state: current cell, avatar, move start, target and timing,
 * fall timer and avatar state, with each new player starting idle and NORMAL.
 */
using UnityEngine;

[System.Serializable]
public class GridPlayer
{
    public int _curLocX;
    public int _curLocY;
    public GameObject _avatar;
    public GameObject _moveObject;
    public Vector3 _moveToTarget;
    public Vector3 _moveToStart;
    public float _moveStartTime;
    public uint _movePeriod;
    public int _moveState;
    public float _fallTimer;
    public AVATARSTATES _state;

    /// <summary>
    /// Values of _moveState: eIdle when no move is under way.
    /// </summary>
    public static class MOVESTATE
    {
        /// <summary>
        /// Zero is the default int value, so an unset _moveState also reads as idle.
        /// </summary>
        public const int eIdle = 0;
    }

    public GridPlayer()
    {
        _moveState = MOVESTATE.eIdle;
        _state = AVATARSTATES.NORMAL;
    }
}
