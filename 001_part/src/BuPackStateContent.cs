using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Content of the Basic type, holding items read from an input file.
/// </summary>
public class CmBasicContent : CmContentBase
{
	public CmBasicItem[] pBasicList;	// The [set] of objects returned from input file.
	/// <summary>
	/// Set on its own and not tied to the length of pBasicList.
	/// </summary>
	public int pNumItems;				// The expected number of objects.

	////////////////////////////////////////////////
	public CmBasicContent()
	{
		pContentType = CmContentBase.ContentTypes.Basic;
	}
}

public class CmBasicItem
{
	public CmPrompt pPrompt;			// The prompt object record.
	public CmRK pRK;					// The current reward key.
	public CmBasicDictionary pParamList;		// The list of param arrays.
}

////////////////////////////////////////////////
public class CmBasicDictionary : Dictionary<string, object>
{
}
