/*
 * Part menu for the "Hair" part type; all behavior comes from UiAVPartMenu.
 */
using UnityEngine;

public class UiAVMenuHair : UiAVPartMenu
{
    public override string GetPartType()
    {
        return "Hair";
    }
}
