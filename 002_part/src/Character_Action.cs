/// <summary>
/// Character_Action.cs
/// Record of types of animation data that may be used.
/// </summary>
using UnityEngine;

public enum Character_Action {

	/// <summary>
	/// This is set to -1 so that eat starts at 0 and the actions count up from there.
	/// </summary>
	noAction = -1,
	eat,
	drink,
	talk,
	/// <summary>
	/// The generic user actions follow the three named actions in a fixed order.
	/// </summary>
	userAction1,
	userAction2,
	userAction3,
	userAction4,
	userAction5,
	userAction6,
	userAction7,
	userAction8,
}

/// <summary>
/// Character_Action_Result.cs
/// The result of performing an action
/// Done - action has finished
/// Failed - action has failed to perform
/// </summary>
public enum Character_Action_Result {
	/// <summary>
	/// This is value 0, so a default result means repeat rather than done.
	/// </summary>
	repeat,
	done,
	failed
}
