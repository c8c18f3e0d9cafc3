/*
 * Forwards mouse presses on this object to PtMain's current voice-over, except while the intro
 * plays.
 */
using UnityEngine;

public class PtMouseBehavior : MonoBehaviour
{
    public UiPtMain PtMain;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnMouseDown()
    {
        if (PtMain.IsPlayingIntro())
        {
            return;
        }

		PtMain.PlayCurrentMouseVO();
    }
}
