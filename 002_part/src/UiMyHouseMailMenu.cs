/*
 * Mailbox part menu; after base initialization, it sets its own tutorial table name.
 */
using UnityEngine;

public class UiMyHouseMailMenu : UiMyHouseMenuBase
{
	public override void Initialize(UiInterface parentInt)
	{
		base.Initialize(parentInt);
		_TutorialTableName = "tnMyHouseBtnMhMail";
	}
}
