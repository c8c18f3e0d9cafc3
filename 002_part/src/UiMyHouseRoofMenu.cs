/*
 * Roofs menu that sets its tutorial table and selects itself in the parent.
 */
using UnityEngine;

public class UiMyHouseRoofMenu : UiMyHouseMenuBase
{
	// Use this for initialization
	public override void Initialize (UiInterface parentInt)
	{
        base.Initialize(parentInt);
        _TutorialTableName = "tnMyHouseBtnMhRoofs";
        parentInt.SelectMenu(this);
	}
}
