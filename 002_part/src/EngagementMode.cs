public enum EngagementMode
{
	/// <summary>
	/// Not in an engaging state
	/// </summary>
	NONE,
	
	/// <summary>
	/// Beginning an interactive experience
	/// </summary>
	STARTING,
	
	/// <summary>
	/// Engaging - normal audio
	/// </summary>
	NORMAL,
	
	/// <summary>
	/// Engaging - using custom VO audio
	/// </summary>
	CUSTOM_INTRO_VO
}
