/*
 * Declares a UiInterface subclass whose only member is an empty constructor.
 */
using UnityEngine;

public class UiKishaCanoeIntro : UiInterface 
{
	
	
	
	
    public UiKishaCanoeIntro()
    {
    }



	
}
