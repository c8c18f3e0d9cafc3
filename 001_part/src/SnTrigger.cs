/*
 * A serializable name and time pair with no behaviour of its own.
 */
using System;

[Serializable]
public class SnTrigger
{
	
	
	public SnTrigger()
	{
	}
	
	public string _Name;
	public float _Time;
}
