/*
 * Subclass of GridManager that adds no members of its own.
 */
using UnityEngine;

public class GridGames : GridManager
{
	public GridGames ()
	{
            
	}
}
