/// <summary>
/// Four avatar states: NORMAL, FALLING, REWARD and DONE.
/// </summary>
public enum AVATARSTATES 
{
	NORMAL,
	FALLING,
	REWARD,
	DONE
}
;
