/*
 * Door part menu; after base initialization, it sets its own tutorial table name.
 */
using UnityEngine;

public class UiMyHouseDoorMenu : UiMyHouseMenuBase
{
    public override void Initialize(UiInterface parentInt)
    {
        base.Initialize(parentInt);
		_TutorialTableName = "tnMyHouseBtnMhDoors";
	}
}
