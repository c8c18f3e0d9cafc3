/// <summary>
/// What a finished task has completed
/// </summary>
public enum TaskCompletionType
{
	/// <summary>
	/// NO_COMPLETION is 0, the default.
	/// </summary>
	NO_COMPLETION,
	TASK_COMPLETED,
	QUEST_STEP_COMPLETED
}
