using UnityEngine;

/// <summary>
/// Debug checks. A failed assertion is logged as an error with the caller's message and play goes
/// on; nothing is thrown.
/// </summary>
public static class UtDebug
{
    public static void Assert(bool inCondition)
    {
        Assert(inCondition, "");
    }

    public static void Assert(bool inCondition, string inMessage)
    {
        if (!inCondition)
        {
            Debug.LogError("ASSERT FAILED: " + inMessage);
        }
    }
}
