using UnityEngine;

/// <summary>
/// Result key: names the content record (table and record ID) that a result is given for. Every
/// item handed out for a record carries its record's key.
/// </summary>
public class CmRK
{
    public string pTableName;
    public string pRecordID;

    public CmRK(string inTableName, string inRecordID)
    {
        pTableName = inTableName;
        pRecordID = inRecordID;
    }

    public override string ToString()
    {
        return pTableName + "/" + pRecordID;
    }
}
