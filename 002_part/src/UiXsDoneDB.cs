/*
 * Bobs the AniPresent item up and down each frame while visible.
 */
using System;
using UnityEngine;

public class UiXsDoneDB : UiXsDB {

	double mAngle = 0f;
	public UiXsDoneDB() {}
	
	public override void Update () {
		base.Update();
		if (_Visible) {
			GameObject parent = GameObject.Find ("PfUiXsAppButtons");
			UiXsDoneDB doneDB = (UiXsDoneDB) parent.GetComponent(typeof(UiXsDoneDB));
			UiItem presentItem = doneDB.FindItem("AniPresent");
			Vector2 presentPos = presentItem.GetPosition();
			mAngle = (mAngle+.01)%360;
			// Sin takes radians, so with mAngle stepping 0.01 per frame y swings between 30 and
			// 50.
			float bobOffset = 10f*(float)Math.Sin(mAngle);
			presentItem.SetPosition(presentPos.x, 40f+bobOffset);
		}
	}
	
}
