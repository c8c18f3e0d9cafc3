/*
 * Passes sub parade buttons to SubParadeManager (camera cycle, stop) and to SubParade (gas pedal);
 * SubParadeManager sets both references.
 */
using UnityEngine;

public class UiSubParade : UiInterface
{
	[System.NonSerialized] public SubParadeManager mSubManager;
	[System.NonSerialized] public SubParade mSubParadeComponent;

	public override void ProcessClicked (UiItem item)
	{
		base.ProcessClicked(item);
		Debug.Log("item name: "+item.GetName());
		string itemName = item.GetName();

		if( itemName == "BtnSpCameras" )
		{	
			mSubManager.CycleCameras();
		}
		else if( itemName == "BtnSpStop" )
		{
			mSubManager.StopParade();
		}
	}
	public override void ProcessMouseDown(UiItem item)
	{
		base.ProcessMouseDown(item);
		string itemName = item.GetName();

		if( itemName == "BtnSpGas" )
		{
			mSubParadeComponent.GasPedalDown();	

		}
	}
	
	public override void Update()
	{
		base.Update();
		// Any left-button release lifts the gas pedal, wherever the pointer is, once SubParade has
		// been set.
		if(Input.GetMouseButtonUp(0))
		{
			if(mSubParadeComponent != null && mSubParadeComponent.IsGasPedalDown())
			{
				mSubParadeComponent.GasPedalUp();
			}
		}
	}
}
