using UnityEngine;

/// <summary>
/// Thaw asset bundle interface
/// </summary>
public interface UiIAVItem
{
	string 		pName					{ get; }
	Texture 	pIcon					{ get; }
	AvPart.State pState				{ get; }
	/// <summary>
	/// This is settable so that the loader can clear it once the assets arrive.
	/// </summary>
	bool 		pAssetsPending			{ get; set; }
		
	void 		Load();
}
