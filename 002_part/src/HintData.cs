/*
 * Serializable hint record; Init resets it to no task, hint ID -1, three empty dialog clip slots,
 * question "Help", autoplay off.
 */
using UnityEngine;
using System;

[Serializable]
public class HintData
{
    public Task mTask;
    public int mHintID;
    public AudioClip[] mDlg;
    public string mQuestionStr;
    public bool mbAutoPlay;
    public void Init()
    {
        mTask = null;
        mHintID = -1;
        mDlg = new AudioClip[3];
        for (int i = 0; i < 3; i++)
            mDlg[i] = null;
        mQuestionStr = "Help";
        mbAutoPlay = false;
    }
}
