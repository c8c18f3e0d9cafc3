/*
 * Windows menu that differs only in the tutorial table PlayTutorial uses.
 */
using UnityEngine;

public class UiMyHouseWindMenu : UiMyHouseMenuBase {
	// Use this for initialization
	public override void Initialize (UiInterface parentInt)
	{
		base.Initialize(parentInt);
        _TutorialTableName = "tnMyHouseBtnMhWindows";
    }
}
