/// <summary>
/// A list of all possible game types in the grid game
/// </summary>
public enum GRIDGAMETYPE
{
	/// <summary>
	/// eNoGame is 0, so an unset grid game means no game.
	/// </summary>
	eNoGame,
	eGridPattern,
	eCollecting,
	eFollowPattern,
	eFrogger,
	ePetFollow,
	ePetSniff,
	eNPCObstacle,
	eNPCMaze,
	eNPCMazeTimed,
	eNPCCollect,
	ePatternAudio,
}
