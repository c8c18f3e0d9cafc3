/// <summary>
/// Global enum of all status codes used in Ut framework.
/// </summary>
public enum UtStatus
{
    /// <summary>
    /// Zero means success and every error code is negative, so callers can test for failure with a
    /// sign check.
    /// </summary>
    NO_ERROR = 0,
    ERROR_UNKNOWN = -1,
    ERROR_NOT_IMPLEMENTED = -2,
    ERROR_PARAMS = -3,
    ERROR_MEMORY = -4,
    ERROR_NOT_FOUND = -5,
    ERROR_OUT_OF_RANGE = -6,
    ERROR_INVALID_OPERATION = -7,
    ERROR_TYPE_MISMATCH = -8,
    /// <summary>
    /// Data asked for before it was set up (TaskData.Init without a level).
    /// </summary>
    ERROR_NOT_INITIALIZED = -9,

    // Names the callers use for the codes above.
    NONE = NO_ERROR,
    SUCCESS = NO_ERROR,
    SUCCEEDED = NO_ERROR,
    NOT_FOUND = ERROR_NOT_FOUND,
    NOT_INITIALIZED = ERROR_NOT_INITIALIZED,
    /// <summary>
    /// The data asked for is not there (a task ID with no record): the same code as NOT_FOUND.
    /// </summary>
    INVALID_DATA = ERROR_NOT_FOUND,
}
