/// <summary>
/// tsKishTerrain.cs
/// Kish terrain structure, with references to spline points, base speed, and turning rate.
/// Used in Kish Water Ride to modify various aspects of translocation.
/// </summary>
using System.Collections;

public struct tsKishTerrain 
{
	/// <summary>
	/// The ArrayLists start as null in a default struct until they are assigned.
	/// </summary>
	public ArrayList 			tnGPMKishaRapids;
	public ArrayList			tfSpline;
	/// <summary>
	/// The speed and turn rate default to zero when the struct is not set up.
	/// </summary>
	public float				tfBaseSpeed;
	public float				tfTurnRate;
}
