/*
 * Drives a Unity UI screen. On start it finds the KishaCanoe scene object and initializes scene
 * data. It forwards back and help button clicks to that object as messages, and updates a
 * ten-segment fuel meter and a score text.
 */
using UnityEngine;

public class UiKishaCanoe : UiInterface 
{
	
	private UiItem mFuel;
	public GameObject _MessageObject;

	
    public UiKishaCanoe()
    {
    }

	public override void Start()
    {
        _MessageObject          = GameObject.Find("KishaCanoe");
        SceneData.Init("KishaCanoe");
    }
	
	/// <summary>
	/// Base handling runs first, then the item's name picks the message; DontRequireReceiver raises
	/// no error when the target has no matching method.
	/// </summary>
	public override void ProcessClicked(UiItem item)
	{
		base.ProcessClicked(item);

        if (item.GetName() == "BtnKishaBack")
		{
            if (_MessageObject != null)
            {
                _MessageObject.SendMessage("OnExit", null, SendMessageOptions.DontRequireReceiver);
            }
		}   
		
		if( item.GetName() == "BtnKishaHelp")
		{
		    if( _MessageObject != null)
		    {
		        _MessageObject.SendMessage("PlayHep",null,SendMessageOptions.DontRequireReceiver);
		    }
		}
	}
	
	public override void Update()
    {
        base.Update();
    }	
	
	/// <summary>
	/// Hides segments in steps: 1 hides 10 to 07, 2 hides 06 to 03, 3 hides 02 and 01, and 0 shows
	/// all ten. Any other value changes nothing, and a step hides only its own group.
	/// </summary>
	public void ChangeMeter(int metercount)
	{
		if(metercount == 1)
		{
			FindItem("FuelMeter10").SetVisibility(false);
			FindItem("FuelMeter09").SetVisibility(false);
			FindItem("FuelMeter08").SetVisibility(false);
			FindItem("FuelMeter07").SetVisibility(false);
		}
		if(metercount == 2)
		{
			FindItem("FuelMeter06").SetVisibility(false);
			FindItem("FuelMeter05").SetVisibility(false);
			FindItem("FuelMeter04").SetVisibility(false);
			FindItem("FuelMeter03").SetVisibility(false);
		}
		if(metercount == 3)
		{
			FindItem("FuelMeter02").SetVisibility(false);
			FindItem("FuelMeter01").SetVisibility(false);
		}
		if(metercount == 0)
		{
			FindItem("FuelMeter10").SetVisibility(true);
			FindItem("FuelMeter09").SetVisibility(true);
			FindItem("FuelMeter08").SetVisibility(true);
			FindItem("FuelMeter07").SetVisibility(true);
			FindItem("FuelMeter06").SetVisibility(true);
			FindItem("FuelMeter05").SetVisibility(true);
			FindItem("FuelMeter04").SetVisibility(true);
			FindItem("FuelMeter03").SetVisibility(true);
			FindItem("FuelMeter02").SetVisibility(true);
			FindItem("FuelMeter01").SetVisibility(true);
		}
	}
	
	
	public void TikiScoreUpdate(int score)
	{
		// The cast to UiText throws if the item under this name is another UiItem type.
		UiItem txt = (UiText)FindItem("TxtScore");
		txt.SetText(score.ToString());
	}
	
}
