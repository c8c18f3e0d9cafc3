/*
 * Part menu for the "Legs" part type; all behavior comes from UiAVPartMenu.
 */
using UnityEngine;

public class UiAVMenuLegs : UiAVPartMenu
{
    public override string GetPartType()
    {
        return "Legs";
    }
}
