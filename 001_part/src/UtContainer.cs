using System.Collections.Generic;

/// <summary>
/// A named block of records in a UtData: its field names and, per record, one value for each field
/// (of the field's UtType, as the file gives it). Callers get one from UtData.GetContainer and hand it back to the UtData
/// lookups; a null container there means the data's first one.
/// </summary>
public class UtContainer
{
    private string mName;
    private string[] mFieldNames;
    private object[][] mRecords;

    internal UtContainer(string inName, string[] inFieldNames, object[][] inRecords)
    {
        mName = inName;
        mFieldNames = inFieldNames;
        mRecords = inRecords;
    }

    internal string pName
    {
        get { return mName; }
    }

    internal int pRecordCount
    {
        get { return mRecords.Length; }
    }

    /// <summary>
    /// -1 when no field has this name.
    /// </summary>
    internal int GetFieldIndex(string inKey)
    {
        return System.Array.IndexOf(mFieldNames, inKey);
    }

    /// <summary>
    /// The stored value, as read from the file (uint, int, float, string, Vector3, UtData or an
    /// array of these); null when the field or the record does not exist.
    /// </summary>
    internal object GetRawValue(string inKey, int inRecord)
    {
        int field = GetFieldIndex(inKey);
        if (field == -1 || inRecord < 0 || inRecord >= mRecords.Length)
        {
            return null;
        }

        object value = mRecords[inRecord][field];
        UtData.Nested nested = value as UtData.Nested;
        if (nested != null)
        {
            // nested data is read from its bytes the first time it is asked for
            value = nested.GetData();
        }
        return value;
    }
}
