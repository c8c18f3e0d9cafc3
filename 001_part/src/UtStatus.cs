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
}
