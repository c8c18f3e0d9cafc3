using System.Collections.Generic;

/// <summary>
/// A list of strings read from content: the clip names of one voice mode, or an item's texts.
/// </summary>
public class CmStringList : List<string>
{
}
