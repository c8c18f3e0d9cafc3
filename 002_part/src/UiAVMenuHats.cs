/*
 * Part menu for the "Hat" part type; all behavior comes from UiAVPartMenu.
 */
using UnityEngine;

public class UiAVMenuHats : UiAVPartMenu
{
    public override string GetPartType()
    {
        return "Hat";
    }
}
