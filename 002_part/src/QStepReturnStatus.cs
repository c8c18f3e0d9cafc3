/// <summary>
/// Return status for quest step States
/// </summary>
public enum QStepReturnStatus
{
	/// <summary>
	/// A failure to start is 0, the default value.
	/// </summary>
	QUEST_STEP_FAILED_TO_START,
	QUEST_STEP_START_PENDING,
	QUEST_STEP_STARTED_SUCCESSFULLY,
	QUEST_OVER
}
