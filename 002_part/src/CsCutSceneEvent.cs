/*
 * Pairs a cut-scene event type with the name of the actor it acts on.
 */
using UnityEngine;

public class CsCutSceneEvent
{
	public CsCutSceneEventType _Type;
	public string _ActorName;

	public CsCutSceneEvent()
	{
		// nop
	}

	public CsCutSceneEvent( CsCutSceneEventType t, string s )
	{
		_Type = t;
		_ActorName = s;
	}
}
