/*
 * A user interface that only runs the base initialization.
 */
using UnityEngine;

public class UiDtDots : UiInterface
{
    public UiDtDots() {
    }
	
	public override void Initialize()
	{
		base.Initialize();
	}
}
